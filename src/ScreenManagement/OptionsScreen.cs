/*
 * Runs the options menu, where the player picks a glow colour and toggles animation, sound and
 * (off mobile) fullscreen. The constructor builds one glow button and three pairs of icon buttons,
 * each pair sharing a row, and hooks their click handlers; LoadContent must run before the first
 * Draw because it loads the glow textures and fonts. Show copies the saved settings into
 * colorIndex and Options, the buttons change those values while the screen is open, and the back
 * button writes them to the save before raising OnBackClick. Update and Draw use the current
 * Options flags to choose which button of each pair is live and visible.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DrareVik.Sudoku.Shared.Generator;

namespace DrareVik.Sudoku.Shared.ScreenManagement
{
    public class OptionsScreen : GameScreen
    {
        public delegate void InputEvent();

        private readonly MenuTextButton _button;
        private readonly InputHandler _ih;
        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event InputEvent OnBackClick = () => { };
        public event InputEvent OnFullScreenToggle = () => { };
        /// <summary>
        /// Holds nine glow textures indexed directly by colorIndex; it is filled in LoadContent.
        /// </summary>
        List<Texture2D2> glowColours;
        /// <summary>
        /// Y of the first option row; the constructor shifts it for mobile, and Draw recomputes and
        /// overwrites it every frame.
        /// </summary>
        private int buttonOffsetY = (int)(Resolution.ScreenHeight / 2f - 120);
        private int buttonSeparator = 75;
        MenuIconButton _buttonGlowToggle;
        MenuIconButton _buttonSoundOn;
        MenuIconButton _buttonSoundOff;
        MenuIconButton _buttonRainbowOn;
        MenuIconButton _buttonRainbowOff;
        MenuIconButton _buttonFullScreenOn;
        MenuIconButton _buttonFullScreenOff;
        /// <summary>
        /// Selected glow colour, kept within 0 to 8 by the toggle handler so that it is always a
        /// valid index into glowColours; it is cast to GlowColour when saved.
        /// </summary>
        int colorIndex;
        SpriteFontWithLetterSpacing spriteFont;
        SpriteFontWithLetterSpacing font;
        public OptionsScreen(Game game, SpriteBatch spriteBatch, ContentManager content) : base(game, spriteBatch)
        {
            if (Options.IsMobile)
            {
                // Integer division gives 37, so on mobile every row moves 37 pixels down; with a
                // screen height of 720 the first row sits at 277 instead of 240.
                buttonOffsetY += buttonSeparator / 2;
            }

            // The pre-increment ++i starts a new row only for the first button of each pair, so On
            // and Off share a position: rows at offsets 0, 75, 150 and 225 hold glow, rainbow,
            // sound and fullscreen.
            int i = 0;
            int offset = 90;
            _buttonGlowToggle = new MenuIconButton(game, new Vector2(Resolution.ScreenWidth / 2f + offset, buttonOffsetY + buttonSeparator * i), "three", 1f, "tile", "tile_pressed", SoundPaths.OptionsToggle);
            _buttonRainbowOn = new MenuIconButton(game, new Vector2(Resolution.ScreenWidth / 2f + offset, buttonOffsetY + buttonSeparator * ++i), "rainbow-grey", 1f, "tile", "tile_pressed", SoundPaths.OptionsToggle);
            _buttonRainbowOff = new MenuIconButton(game, new Vector2(Resolution.ScreenWidth / 2f + offset, buttonOffsetY + buttonSeparator * i), "rainbow", 1f, "tile", "tile_pressed", SoundPaths.OptionsToggle);
            _buttonSoundOn = new MenuIconButton(game, new Vector2(Resolution.ScreenWidth / 2f + offset, buttonOffsetY + buttonSeparator * ++i), "soundOn", 1f, "tile", "tile_pressed", SoundPaths.OptionsToggle);
            _buttonSoundOff = new MenuIconButton(game, new Vector2(Resolution.ScreenWidth / 2f + offset, buttonOffsetY + buttonSeparator * i), "soundOff", 1f, "tile", "tile_pressed", SoundPaths.OptionsToggle);
            _buttonFullScreenOn = new MenuIconButton(game, new Vector2(Resolution.ScreenWidth / 2f + offset, buttonOffsetY + buttonSeparator * ++i), "larger", 1f, "tile", "tile_pressed", SoundPaths.OptionsToggle);
            _buttonFullScreenOff = new MenuIconButton(game, new Vector2(Resolution.ScreenWidth / 2f + offset, buttonOffsetY + buttonSeparator * i), "smaller", 1f, "tile", "tile_pressed", SoundPaths.OptionsToggle);

            _button = new MenuTextButton(game, new Vector2(Resolution.ScreenWidth / 2f, Resolution.ScreenHeight / 2f + 200), "back", 1f, SoundPaths.ButtonBack);
            // Saves the values currently in colorIndex and Options into the save data before the
            // listener runs, so whatever OnBackClick does next already sees the chosen settings.
            _button.OnAction += () =>
            {
                // The same guard appears in every handler, so a click routed to the screen while
                // it is hidden does nothing.
                if (!Visible)
                    return;

                GameSaveFileInstance.GameSave.GlowColour = (GlowColour)colorIndex;
                GameSaveFileInstance.GameSave.Sound = Options.Sound;
                GameSaveFileInstance.GameSave.Rainbow = Options.Rainbow;
                GameSaveFileInstance.GameSave.FullScreen = Options.IsFullScreen;
                OnBackClick();
            };

            _buttonGlowToggle.OnAction += () =>
                {
                    if (!Visible)
                        return;

                    // Cycles through 0 to 8: after 8 the next click wraps back to 0, which matches
                    // the nine textures loaded in LoadContent.
                    colorIndex++;
                    if (colorIndex > 8)
                    {
                        colorIndex = 0;
                    }
                };
            // Both rainbow buttons flip the same flag; only one of them is updated at a time, so a
            // click always switches to the other button of the pair.
            _buttonRainbowOn.OnAction += () =>
            {
                if (!Visible)
                    return;

                Options.Rainbow = !Options.Rainbow;
            };
            _buttonRainbowOff.OnAction += () =>
            {
                if (!Visible)
                    return;

                Options.Rainbow = !Options.Rainbow;
            };
            // Same pattern as the rainbow pair: either button flips Options.Sound, and the flag
            // decides which button is live.
            _buttonSoundOn.OnAction += () =>
            {
                if (!Visible)
                    return;

                Options.Sound = !Options.Sound;
            };
            _buttonSoundOff.OnAction += () =>
            {
                if (!Visible)
                    return;

                Options.Sound = !Options.Sound;
            };
            _buttonFullScreenOn.OnAction += () =>
            {
                if (!Visible)
                    return;

                // These handlers change no option themselves; they raise the event and then rerun
                // UpdatePos so the layout is rebuilt from the current Resolution values once the
                // subscriber has run.
                OnFullScreenToggle();
                UpdatePos();
            };
            _buttonFullScreenOff.OnAction += () =>
            {
                if (!Visible)
                    return;

                OnFullScreenToggle();
                UpdatePos();
            };


            _ih = new InputHandler();
        }

        /// <summary>
        /// Repeats the constructor's layout using the current screen size; the local buttonOffsetY
        /// hides the field of the same name, so the field is left as it is.
        /// </summary>
        public void UpdatePos()
        {
            int buttonOffsetY = (int)(Resolution.ScreenHeight / 2f - 120);
            if (Options.IsMobile)
            {
                buttonOffsetY += buttonSeparator / 2;
            }

            int i = 0;
            int offset = 90;
            _buttonGlowToggle.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f + offset, buttonOffsetY + buttonSeparator * i));
            _buttonRainbowOn.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f + offset, buttonOffsetY + buttonSeparator * ++i));
            _buttonRainbowOff.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f + offset, buttonOffsetY + buttonSeparator * i));
            _buttonSoundOn.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f + offset, buttonOffsetY + buttonSeparator * ++i));
            _buttonSoundOff.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f + offset, buttonOffsetY + buttonSeparator * i));
            _buttonFullScreenOn.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f + offset, buttonOffsetY + buttonSeparator * ++i));
            _buttonFullScreenOff.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f + offset, buttonOffsetY + buttonSeparator * i));

            _button.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f, Resolution.ScreenHeight / 2f + 200));
        }

        public override void Show()
        {
            // Layout is refreshed before the settings are loaded, so a resolution change made
            // while the screen was hidden still gives correct button positions.
            UpdatePos();

            // Without a save, the values already in colorIndex and Options are kept.
            if (GameSaveFileInstance.GameSave != null)
            {
                colorIndex = (int)GameSaveFileInstance.GameSave.GlowColour;
                Options.Sound = GameSaveFileInstance.GameSave.Sound;
                Options.Rainbow = GameSaveFileInstance.GameSave.Rainbow;
                Options.IsFullScreen = GameSaveFileInstance.GameSave.FullScreen;
            }

            base.Show();
        }

        public void LoadContent(ContentManager content)
        {
            _button.LoadContent(content);
            _buttonGlowToggle.LoadContent(content);
            _buttonRainbowOn.LoadContent(content);
            _buttonRainbowOff.LoadContent(content);
            _buttonSoundOn.LoadContent(content);
            _buttonSoundOff.LoadContent(content);
            _buttonFullScreenOn.LoadContent(content);
            _buttonFullScreenOff.LoadContent(content);

            glowColours = new List<Texture2D2>();
            var contentManager = new ContentManager2(content);
            // The loop bound is inclusive, so it loads nine textures, numbered 0 to 8.
            for (int i = 0; i <= 8; i++)
            {
                glowColours.Add(contentManager.Load<Texture2D2>($"Assets/sudoku/tile_glow_shadow{i}"));
            }

            // The 32-size font is used for the row labels and the 62-size font for the title.
            spriteFont = new SpriteFontWithLetterSpacing("Kenney Future Narrow", 32, 400, 0.85f);
            spriteFont.LoadContent(content);
            font = new SpriteFontWithLetterSpacing("Kenney Future Narrow", 62, 400, 1f);
            font.LoadContent(content);
        }

        public override void Update(GameTime gameTime)
        {
            _ih.Update();
            _button.Update(gameTime);

            _buttonGlowToggle.Update(gameTime);
            // Only the button that matches the current flag receives input; Draw uses the same
            // test, so the button that is shown is the one that can be clicked.
            if (Options.Rainbow)
            {
                _buttonRainbowOff.Update(gameTime);
            }
            else
            {
                _buttonRainbowOn.Update(gameTime);
            }

            if (Options.Sound)
            {
                _buttonSoundOff.Update(gameTime);
            }
            else
            {
                _buttonSoundOn.Update(gameTime);
            }

            // On mobile neither fullscreen button is updated, so fullscreen cannot be toggled
            // there, and Draw and DrawLabels also skip that row.
            if (!Options.IsMobile)
            {
                if (Options.IsFullScreen)
                {
                    _buttonFullScreenOff.Update(gameTime);
                }
                else
                {
                    _buttonFullScreenOn.Update(gameTime);
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            StaticBackgroundFloatingBlocks.Draw(spriteBatch);
            _button.Draw(spriteBatch, Color.White);

            _buttonGlowToggle.Draw(spriteBatch, Color.White);

            // Recomputes the first-row Y from the current height, because the glow preview below
            // is placed without calling UpdatePos.
            buttonOffsetY = (int)(Resolution.ScreenHeight / 2f - 120);
            if (Options.IsMobile)
            {
                buttonOffsetY += buttonSeparator / 2;
            }

            int i = 0;
            int offset = 90;
            // Draws the selected glow texture centred on the glow button (its origin is half the
            // texture size) and after that button, so the colour preview sits on top of the tile.
            spriteBatch.Draw(
                glowColours[colorIndex],
                new Vector2(Resolution.ScreenWidth / 2f + offset, buttonOffsetY + buttonSeparator * i),
                null,
                Color.White,
                0,
                new Vector2(glowColours[colorIndex].Texture.Width / 2f, glowColours[colorIndex].Texture.Height / 2f),
                1,
                SpriteEffects.None,
                0
            );

            if (Options.Rainbow)
            {
                _buttonRainbowOff.Draw(spriteBatch, Color.White);
            }
            else
            {
                _buttonRainbowOn.Draw(spriteBatch, Color.White);
            }

            if (Options.Sound)
            {
                _buttonSoundOff.Draw(spriteBatch, Color.White);
            }
            else
            {
                _buttonSoundOn.Draw(spriteBatch, Color.White);
            }

            if (!Options.IsMobile)
            {
                if (Options.IsFullScreen)
                {
                    _buttonFullScreenOff.Draw(spriteBatch, Color.White);
                }
                else
                {
                    _buttonFullScreenOn.Draw(spriteBatch, Color.White);
                }
            }

            // Text is drawn last so it lies above the buttons and the background.
            DrawTitle();
            DrawLabels();

            base.Draw(gameTime);
        }

        private void DrawTitle()
        {
            float offsetY = Resolution.ScreenHeight / 2f - 175;
            int offsetX = 10;
            Color outlineColor = new Color(109, 84, 58);
            string message = "sudoku";
            // Centres the title horizontally, then shifts it 10 pixels right; subtracting its
            // measured height from offsetY puts the bottom of the text at 175 pixels above screen
            // centre.
            Vector2 position = new Vector2(Resolution.ScreenWidth / 2f - font.MeasureString(message).X * 0.5f + offsetX, -font.MeasureString(message).Y + offsetY);

            Color color = new Color(255, 255, 255);
            float outline = 2;
            // The white copy is drawn first, 2 pixels left and 2 down, and the brown text goes on
            // top, leaving a white edge below and to the left of each letter.
            font.DrawString(spriteBatch, message, position + new Vector2(-outline, outline), color);

            font.DrawString(spriteBatch, message, position, outlineColor);
        }

        private void DrawLabels()
        {
            var color = new Color(109, 84, 58);
            int offsetX = 60;
            // The extra 18 pixels lower each label relative to its button row; labels end at 60
            // pixels right of centre, 30 pixels short of the button column at 90.
            Vector2 position = new Vector2(Resolution.ScreenWidth / 2f + offsetX, 18 + (int)(Resolution.ScreenHeight / 2f - 120));
            if (Options.IsMobile)
            {
                position.Y += buttonSeparator / 2;
            }

            string item = "Glow  Color";
            // Subtracting the full measured width and height makes each label's bottom-right
            // corner land on position, so labels are right-aligned against the buttons.
            Vector2 itemOffset = new Vector2(-spriteFont.MeasureString(item).X, -spriteFont.MeasureString(item).Y);
            spriteFont.DrawString(spriteBatch, item, position + itemOffset, color);
            position += new Vector2(0, buttonSeparator);

            item = "Animation";
            itemOffset = new Vector2(-spriteFont.MeasureString(item).X, -spriteFont.MeasureString(item).Y);
            spriteFont.DrawString(spriteBatch, item, position + itemOffset, color);
            position += new Vector2(0, buttonSeparator);

            item = "Sound";
            itemOffset = new Vector2(-spriteFont.MeasureString(item).X, -spriteFont.MeasureString(item).Y);
            spriteFont.DrawString(spriteBatch, item, position + itemOffset, color);

            // The fullscreen label is drawn only where its buttons are active, so the label rows
            // always match the button rows.
            if (!Options.IsMobile)
            {
                position += new Vector2(0, buttonSeparator);

                item = "Fullscreen";
                itemOffset = new Vector2(-spriteFont.MeasureString(item).X, -spriteFont.MeasureString(item).Y);
                spriteFont.DrawString(spriteBatch, item, position + itemOffset, color);
            }
        }

        /// <summary>
        /// Draws the text in white one pixel right and down, then in the given colour on top,
        /// giving a light drop shadow.
        /// </summary>
        void DrawShadowedString(SpriteFont font, string value, Vector2 position, Color color)
        {
            spriteBatch.DrawString(font, value, position + new Vector2(1, 1), Color.White);
            spriteBatch.DrawString(font, value, position, color);
        }
    }
}
