/*
 * Draws the credits screen: the shared floating-block background, a title, centred headings with
 * smaller lines under them, the version in the bottom-right corner, and a back button. A click on
 * that button is passed on through OnBackClick. LoadContent must run before the first Draw,
 * because every font is created there. Text positions are worked out from Resolution on each draw,
 * and the button is moved on each Show, so the layout follows the current screen size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrareVik.Sudoku.Shared.ScreenManagement {
    public class CreditsScreen : GameScreen {
        private readonly MenuTextButton _button;
        private readonly InputHandler _ih;
        public delegate void InputEvent();
        /// <summary>
        /// Starts with an empty delegate, so OnBackClick can be raised without a null check when
        /// nothing is subscribed.
        /// </summary>
        public event InputEvent OnBackClick = delegate {};
        #region Resources
        private SpriteFontWithLetterSpacing font;
        private SpriteFontWithLetterSpacing versionFont;
        private SpriteFontWithLetterSpacing spriteFont20;
        private SpriteFontWithLetterSpacing spriteFont32;

        #endregion
        public CreditsScreen(Game game, SpriteBatch spriteBatch, ContentManager content) : base(game, spriteBatch) {
            // The button is centred horizontally, 200 px below the middle of the screen, and
            // UpdatePos repeats this calculation.
            _button = new MenuTextButton(game, new Vector2(Resolution.ScreenWidth / 2f, Resolution.ScreenHeight / 2f + 200), "back", 1.0f, SoundPaths.ButtonBack);
            _button.OnAction += () => {
                // Button actions are ignored while the screen is not visible, so a hidden credits
                // screen never raises OnBackClick.
                if (!Visible) return;
                OnBackClick();
            };
            _ih = new InputHandler();
        }

        public void LoadContent(ContentManager content) {
            _button.LoadContent(content);

            font = new SpriteFontWithLetterSpacing("Kenney Future Narrow", 62, 400, 1f);
            font.LoadContent(content);

            versionFont = new SpriteFontWithLetterSpacing("Kenney Future Narrow", 20, 400, .8f);
            versionFont.LoadContent(content);

            spriteFont20 = new SpriteFontWithLetterSpacing("Kenney Future Narrow", 20, 400, .87f);
            spriteFont20.LoadContent(content);

            spriteFont32 = new SpriteFontWithLetterSpacing("Kenney Future Narrow", 32, 400, .87f);
            spriteFont32.LoadContent(content);
        }

        public void UpdatePos() {
            _button.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f, Resolution.ScreenHeight / 2f + 200));
        }

        public override void Show() {
            // Moves the button before showing, so a resolution change since the last visit is
            // picked up.
            UpdatePos();
            base.Show();
        }

        public override void Update(GameTime gameTime) {
            _ih.Update();

            _button.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime) {
            // Drawn first, so the button and text are layered over the background.
            StaticBackgroundFloatingBlocks.Draw(spriteBatch);
            _button.Draw(spriteBatch, Color.White);

            DrawTitle();
            DrawCredits();
            base.Draw(gameTime);
        }

        private void DrawTitle() {
            float titleOffset = Resolution.ScreenHeight / 2f - 175;

            int titleShadowOffsetx = 10;
            Color titleShadowColor = new Color(109, 84, 58);
            string text = "sudoku";
            // The text is centred horizontally and then shifted 10 px right. Subtracting the text
            // height puts its bottom edge on titleOffset, which is 175 px above the screen centre.
            Vector2 titlePos = new Vector2(Resolution.ScreenWidth / 2f - font.MeasureString(text).X * .5f + titleShadowOffsetx, -(font.MeasureString(text).Y) + titleOffset);

            Color titleColor = new Color(255, 255, 255);
            float titleShadowShift = 2f;
            // A white copy shifted 2 px left and down is drawn first, and the brown text goes on
            // top of it, so only a white edge shows.
            font.DrawString(spriteBatch, text, titlePos + new Vector2(-titleShadowShift, titleShadowShift), titleColor, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0);
            font.DrawString(spriteBatch, text, titlePos, titleShadowColor, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0);
        }

        private void DrawCredits() {
            // Each block is a heading in the size-32 font, followed 36 px lower by a line in the
            // size-20 font at 0.9 scale. On a 720 px high screen the headings land at 216, 299 and
            // 385. The third block's extra lines then step down 23 px each, to 421, 444 and 467.
            float currentValue = (Resolution.ScreenHeight / 2f) - 134 - 10;
            Color color1 = new Color(109, 84, 58);
            float fontScale = .9f;
            string text = "Developer";

            Vector2 creditPos = new Vector2(Resolution.ScreenWidth / 2f - spriteFont32.MeasureString(text).X * .5f, currentValue);
            DrawShadowedString(spriteFont32, text, creditPos, color1);

            currentValue += 36;
            text = "www.drarevik.com";
            // The width is scaled by fontScale before halving because the line is drawn at that
            // scale; halving the unscaled width would push the line left of centre.
            creditPos = new Vector2(Resolution.ScreenWidth / 2f - spriteFont20.MeasureString(text).X * fontScale / 2, currentValue);
            DrawShadowedString(spriteFont20, text, creditPos, color1, fontScale);

            currentValue = (Resolution.ScreenHeight / 2f) - 51 - 10;
            text = "Graphics & Sound";
            creditPos = new Vector2(Resolution.ScreenWidth / 2f - spriteFont32.MeasureString(text).X * .5f, currentValue);
            DrawShadowedString(spriteFont32, text, creditPos, color1);

            currentValue += 36;
            text = "www.kenney.nl";
            creditPos = new Vector2(Resolution.ScreenWidth / 2f - spriteFont20.MeasureString(text).X * fontScale / 2, currentValue);
            DrawShadowedString(spriteFont20, text, creditPos, color1, fontScale);

            currentValue = (Resolution.ScreenHeight / 2f) + 35 - 10;
            text = "Other Sound";
            creditPos = new Vector2(Resolution.ScreenWidth / 2f - spriteFont32.MeasureString(text).X * .5f, currentValue);
            DrawShadowedString(spriteFont32, text, creditPos, color1);

            currentValue += 36;
            text = "www.gamemasteraudio.com";
            creditPos = new Vector2(Resolution.ScreenWidth / 2f - spriteFont20.MeasureString(text).X * fontScale / 2, currentValue);
            DrawShadowedString(spriteFont20, text, creditPos, color1, fontScale);

            currentValue += 23;
            text = "www.sound-artist-one.example";
            creditPos = new Vector2(Resolution.ScreenWidth / 2f - spriteFont20.MeasureString(text).X * fontScale / 2, currentValue);
            DrawShadowedString(spriteFont20, text, creditPos, color1, fontScale);

            currentValue += 23;
            text = "www.sound-artist-two.example";
            creditPos = new Vector2(Resolution.ScreenWidth / 2f - spriteFont20.MeasureString(text).X * fontScale / 2, currentValue);
            DrawShadowedString(spriteFont20, text, creditPos, color1, fontScale);

            text = Options.Version;
            // The right edge sits 10 px in from the screen edge. The top sits 1.5 text heights
            // plus 5 px above the bottom of the screen.
            creditPos = new Vector2(Resolution.ScreenWidth - versionFont.MeasureString(text).X - 10, Resolution.ScreenHeight - versionFont.MeasureString(text).Y * 1.5f - 5);
            versionFont.DrawString(spriteBatch, text, creditPos, color1, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws a white copy offset one pixel right and down, then the coloured text over it,
        /// which gives a one-pixel white shadow. This overload draws through the sprite batch
        /// itself.
        /// </summary>
        private void DrawShadowedString(SpriteFont2 font, string value, Vector2 position, Color color, float scale = 1) {
            spriteBatch.DrawString(font, value, position + new Vector2(1, 1), Color.White, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, value, position, color, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Same shadow for the letter-spaced font, which does its own drawing.
        /// </summary>
        private void DrawShadowedString(SpriteFontWithLetterSpacing font, string value, Vector2 position, Color color, float scale = 1) {
            font.DrawString(spriteBatch, value, position + new Vector2(1, 1), Color.White, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
            font.DrawString(spriteBatch, value, position, color, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
        }
    }
}
