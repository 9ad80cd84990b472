/*
 * Shows a modal yes/no prompt with three lines of text that fade and slide into place, first the
 * dimming overlay, panel and text, then the two buttons. Show resets both animation offsets and
 * plays a sound; Update shrinks the offsets each frame, and Draw turns them into transparency and
 * a vertical shift. Clicks reach OnYesClick or OnNoClick only once the panel animation has nearly
 * finished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrareVik.Sudoku.Shared.ScreenManagement
{
    public class PopUpScreen : GameScreen
    {
        public delegate void InputEvent();

        private readonly MenuIconButton _yesButton;
        private readonly MenuIconButton _noButton;
        /// <summary>
        /// Initialised with empty handlers, so raising them never needs a null check.
        /// </summary>
        public event InputEvent OnYesClick = () => { };
        public event InputEvent OnNoClick = () => { };
        private Texture2D2 _backdrop;
        private Texture2D _transitionOverlay;
        /// <summary>
        /// Panel animation progress, falling from MAX_TRANSITION_OFFSET (20) to 0; 20 means fully
        /// transparent and shifted 10 pixels down, 0 means settled.
        /// </summary>
        private float transitionOffset;
        /// <summary>
        /// The buttons' own progress; it only starts shrinking once transitionOffset has reached 1
        /// or less, so the buttons appear after the panel.
        /// </summary>
        private float buttonsTransitionOffset;
        private float MAX_TRANSITION_OFFSET = 20;
        private readonly InputHandler _ih;
        private readonly List<string> _messages;
        private SoundEffect _popupAppearSound;

        /// <summary>
        /// Fixed when the screen is constructed, so UpdatePos only moves the buttons horizontally
        /// if the resolution changes later.
        /// </summary>
        private readonly float _verticalPos = Resolution.ScreenHeight / 2f;

        SpriteFontWithLetterSpacing spriteFont;

        int allOffset = 40;

        public PopUpScreen(Game game, SpriteBatch spriteBatch, List<string> messages) : base(game, spriteBatch)
        {
            this.transitionOffset = MAX_TRANSITION_OFFSET;
            this.buttonsTransitionOffset = transitionOffset;

            int offsetMessage = 65;
            // The buttons sit 105 pixels below screen centre, 65 pixels either side of it.
            int vertical = 145 - allOffset;

            _yesButton = new MenuIconButton(game, new Vector2(Resolution.ScreenWidth / 2f - offsetMessage, _verticalPos + vertical), "soundOn", 0f, "button_yes", "button_yes_pressed", SoundPaths.ButtonYes);
            _yesButton.OnAction += () =>
            {
                if (!Visible)
                    return;

                // Clicks count only when the panel offset is below 2 (10% of 20), so the buttons
                // cannot be used while the popup is still sliding in.
                if (Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)
                {
                    OnYesClick();
                }
            };

            _noButton = new MenuIconButton(game, new Vector2(Resolution.ScreenWidth / 2f + offsetMessage, _verticalPos + vertical), "soundOn", 0f, "button_no", "button_no_pressed", SoundPaths.ButtonNo);
            _noButton.OnAction += () =>
            {
                if (!Visible)
                    return;

                if (Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)
                {
                    OnNoClick();
                }
            };

            _ih = new InputHandler();

            _messages = messages;
        }

        public void LoadContent(ContentManager content)
        {
            // Show plays this sound, so LoadContent must run before the first Show.
            _popupAppearSound = content.Load<SoundEffect>(SoundPaths.PopupAppear);

            var contentManager = new ContentManager2(content);

            _backdrop = contentManager.Load<Texture2D2>("Assets/sudoku/panel_light");
            _transitionOverlay = content.Load<Texture2D>("Assets/pixel8-grey");

            _yesButton.LoadContent(content);
            _noButton.LoadContent(content);

            spriteFont = new SpriteFontWithLetterSpacing("Kenney Future Narrow", 32, 400, 0.85f);
            spriteFont.LoadContent(content);
        }

        public void UpdatePos()
        {
            int offsetMessage = 65;
            int vertical = 145 - allOffset;
            _yesButton.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f - offsetMessage, _verticalPos + vertical));
            _noButton.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f + offsetMessage, _verticalPos + vertical));
        }

        public override void Show()
        {
            UpdatePos();

            if (Options.Sound)
            {
                _popupAppearSound.Play();
            }

            // Both offsets are reset on every Show, so the popup animates in each time it appears.
            this.transitionOffset = MAX_TRANSITION_OFFSET;
            this.buttonsTransitionOffset = MAX_TRANSITION_OFFSET;

            base.Show();
        }

        public override void Update(GameTime gameTime)
        {
            _ih.Update();

            // Scales elapsed time to 60 fps frames: 1.0 at 60 fps and 2.0 at 30 fps.
            float timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            // The step is proportional to the current value, so at 60 fps each frame keeps 70%:
            // 20, 14, 9.8, 6.86 and so on, passing below 2 after 7 frames and below 1 after 9. If
            // one frame is long enough for timeDelta to exceed about 3.33, the step overshoots and
            // Math.Max clamps it to 0.
            transitionOffset = Math.Max(transitionOffset - 6 * timeDelta * (transitionOffset / MAX_TRANSITION_OFFSET), 0);
            if (transitionOffset <= 1)
            {
                buttonsTransitionOffset = Math.Max(buttonsTransitionOffset - 6 * timeDelta * (buttonsTransitionOffset / MAX_TRANSITION_OFFSET), 0);
            }

            _yesButton.Update(gameTime);
            _noButton.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Opacity rises linearly as the offset falls: 0 at offset 20, 0.5 at 10, 1 at 0.
            Color transitionColor = Color.White * ((MAX_TRANSITION_OFFSET - transitionOffset) / MAX_TRANSITION_OFFSET);
            Color buttonsTransitionColor = Color.White * ((MAX_TRANSITION_OFFSET - buttonsTransitionOffset) / MAX_TRANSITION_OFFSET);

            // Stretches one pixel of the grey texture over the whole screen, plus one extra pixel
            // in each direction so the edges are covered.
            spriteBatch.Draw(_transitionOverlay, new Vector2(0, 0), new Rectangle(0, 0, 1, 1), transitionColor, 0, Vector2.Zero, new Vector2(Resolution.ScreenWidth, Resolution.ScreenHeight) + Vector2.One, SpriteEffects.None, 0);

            int lineSpacing = 70;

            int numCharacters = 0;

            // Finds the longest message so the panel can be sized for it.
            foreach (string message in _messages)
            {
                if (message.Length > numCharacters)
                {
                    numCharacters = message.Length;
                }
            }

            // Estimates text width by measuring a string of 'a' characters as long as the longest
            // message, then adds 70 pixels of margin.
            var width = lineSpacing + spriteFont.MeasureString(new string('a', numCharacters)).X;
            var height = 160;
            // Centres the 160-pixel-tall panel, raises it by 40 pixels, and adds half the
            // remaining offset so it slides up into place.
            Vector2 position = new Vector2(Resolution.ScreenWidth / 2f - width / 2f, (Resolution.ScreenHeight / 2f - height / 2f) - allOffset + transitionOffset * .5f);

            PanelDrawer.DrawPanel(spriteBatch, lineSpacing, _backdrop, position, width, height, transitionColor);

            _yesButton.VerticalOffsetTransition = buttonsTransitionOffset * .5f;
            _noButton.VerticalOffsetTransition = buttonsTransitionOffset * .5f;

            _yesButton.Draw(spriteBatch, buttonsTransitionColor);
            _noButton.Draw(spriteBatch, buttonsTransitionColor);

            DrawText(spriteBatch);
            base.Draw(gameTime);
        }

        /// <summary>
        /// Reads _messages[0] to [2], so the list needs at least three entries; any further lines
        /// still widen the panel but are not drawn.
        /// </summary>
        private void DrawText(SpriteBatch spriteBatch)
        {
            var lineHeight = 40;
            Color color = new Color(96, 96, 96) * ((MAX_TRANSITION_OFFSET - transitionOffset) / MAX_TRANSITION_OFFSET);
            // Each line is centred on a point 5 pixels right of screen centre, and lines are 40
            // pixels apart; the text moves with the panel's slide offset.
            Vector2 position = new Vector2(Resolution.ScreenWidth / 2f + 5, Resolution.ScreenHeight / 2f - 40 - allOffset + transitionOffset * .5f);

            string item = _messages[0];
            Vector2 itemOffset = new Vector2(-spriteFont.MeasureString(item).X / 2, -spriteFont.MeasureString(item).Y / 2);
            spriteFont.DrawString(spriteBatch, item, position + itemOffset, color);

            item = _messages[1];
            itemOffset = new Vector2(-spriteFont.MeasureString(item).X / 2, -spriteFont.MeasureString(item).Y / 2 + lineHeight);
            spriteFont.DrawString(spriteBatch, item, position + itemOffset, color);

            item = _messages[2];
            itemOffset = new Vector2(-spriteFont.MeasureString(item).X / 2, -spriteFont.MeasureString(item).Y / 2 + lineHeight * 2);
            spriteFont.DrawString(spriteBatch, item, position + itemOffset, color);
        }
    }
}
