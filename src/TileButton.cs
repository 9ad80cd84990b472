/*
 * One cell of the sudoku grid, holding either a placed value (0 for blank) or a list of
 * pencil-mark candidates, and reporting each click with its value and grid coordinates.
 * DrawNumber, RemoveDrawNumberIfExists, Pressed and PlaceTile recompute the highlight from the
 * value the caller currently highlights, and Update turns that highlight into a glow that fades in
 * or out. The AnimationN and ColoriseN methods only arm delay counters; Update starts a scale
 * pulse or a colour flash when each counter expires, and IsAnimating reports whether any is still
 * pending or running. LoadContent must run before Update or Draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrareVik.Sudoku.Shared
{
    public class TileButton
    {
        public delegate void InputEvent();
        public delegate void InputEventWithInt(int tileNumber, int x, int y);
        public event InputEvent OnAction = delegate { };
        public event InputEventWithInt OnActionWithParams = delegate { };

        public Vector2 Position { get; set; }
        public int TileValue { get; private set; }
        public float VerticalOffsetTransition = 0;
        /// <summary>
        /// Grid coordinates, passed back unchanged with each click.
        /// </summary>
        private readonly int _x;
        private readonly int _y;
        private readonly Oscillator _osc = new Oscillator(1.6f);
        private readonly float _iconScale;
        private Texture2D2 _backdrop;
        private Texture2D2 _backdropGlow;
        private Texture2D2 _backdropBlankGlow;
        private Texture2D2 _backdropBlank;
        private Texture2D2 _backdropPressed;
        private List<Texture2D2> _backdropGlows;
        private List<Texture2D2> _backdropBlankGlows;
        private MouseTouchHandler _mouseTouchHandler;
        private SoundEffect _buttonSound;
        private bool _active;
        private float _glowPercent;
        private float _scale = 1;
        /// <summary>
        /// Five independent delay counters for the scale pulse, so pulses queued with different
        /// delays do not overwrite each other.
        /// </summary>
        private float _scaleCd;
        private float _scaleCd2;
        private float _scaleCd3;
        private float _scaleCd4;
        private float _scaleCd5;
        /// <summary>
        /// _colorCd1 to _colorCd3 start one flash (_colorTTL and _colorTTL2, drawn with
        /// _colorIndex), while _colorCd4 drives a separate flash (_colorTTL4 and _colorTTL42, drawn
        /// with _colorIndex4).
        /// </summary>
        private float _colorCd1;
        private float _colorCd2;
        private float _colorCd3;
        private float _colorCd4;
        private float _colorTTL;
        private float _colorTTL2;
        private float _colorTTL4;
        private float _colorTTL42;
        private int _colorIndex;
        private int _colorIndex4;
        private int _colorIndexOrig;
        private SpriteFont2 font;
        private SpriteFont2 font2;
        private float _rotation;

        public TileButton(Vector2 centerPos, int x, int y, int tileValue = 0, float iconScale = 1f)
        {
            Position = new Vector2(centerPos.X, centerPos.Y);
            _x = x;
            _y = y;
            _iconScale = iconScale;
            TileValue = tileValue;
            _mouseTouchHandler = new MouseTouchHandler();
            _mouseTouchHandler.Clicked += () =>
            {
                OnActionWithParams(TileValue, _x, _y);
                PlaySound();
            };
            // The saved glow colour is the default glow texture index, and both flash indices
            // start from it.
            _colorIndexOrig = (int)GameSaveFileInstance.GameSave.GlowColour;
            _colorIndex = _colorIndexOrig;
            _colorIndex4 = _colorIndexOrig;
        }
        public void LoadContent(ContentManager content)
        {
            _buttonSound = content.Load<SoundEffect>(SoundPaths.GenericTile);
            
            var c = new ContentManager2(content);
            _backdrop = c.Load<Texture2D2>("Assets/sudoku/tile_semi_pressed");  
            _backdropPressed = c.Load<Texture2D2>("Assets/sudoku/tile_pressed");
            _backdropBlank = c.Load<Texture2D2>("Assets/sudoku/tile_empty");
            // These two single glow textures are used only for their sizes as draw origins; the
            // glow actually drawn comes from the lists below.
            _backdropBlankGlow = c.Load<Texture2D2>("Assets/sudoku/tile_glow" + ((int)GameSaveFileInstance.GameSave.GlowColour));
            _backdropGlow = c.Load<Texture2D2>("Assets/sudoku/tile_glow_shadow" + ((int)GameSaveFileInstance.GameSave.GlowColour));

            _backdropBlankGlows = new List<Texture2D2>();
            _backdropGlows = new List<Texture2D2>();
            // Loads glow variants 0 to 8, so every colour index that Draw uses must lie in that
            // range or the list indexer throws.
            for (int x = 0; x <= 8; x++)
            {
                _backdropBlankGlows.Add(c.Load<Texture2D2>("Assets/sudoku/tile_glow" + x));
                _backdropGlows.Add(c.Load<Texture2D2>("Assets/sudoku/tile_glow_shadow" + x));
            }

            var c2 = new ContentManager3(content);
            font = c2.Load<SpriteFont2>("Kenney Future Narrow" + 36);
            font2 = c2.Load<SpriteFont2>("Kenney Future Narrow" + 16);
        }

        /// <summary>
        /// Pencil-mark candidates of a blank cell; PlaceTile replaces this with an empty list.
        /// </summary>
        public List<int> numbers = new List<int>();

        /// <summary>
        /// Toggles the candidate, adding it if absent and removing it if present; e.g. two calls
        /// with 5 leave the list as it was. The highlight then follows whether the highlighted
        /// value is a candidate.
        /// </summary>
        public void DrawNumber(int tileValue, int highlightedValue)
        {
            if (numbers.Contains(tileValue))
            {
                numbers.Remove(tileValue);
            }
            else
            {
                numbers.Add(tileValue);
            }
            _active = numbers.Contains(highlightedValue);
        }
        public void RemoveDrawNumberIfExists(int tileValue, int highlightedValue)
        {
            if (numbers.Contains(tileValue))
            {
                numbers.Remove(tileValue);
            }
            // Highlighted when the placed value matches (a blank never matches by value) or when
            // the candidates include it.
            _active = (TileValue == highlightedValue && TileValue != 0) || numbers.Contains(highlightedValue);
        }
        public void Disable()
        {
            _active = false;
        }
        public void Pressed(int tileValue)
        {
            // Pressed(0) on a blank cell matches here and highlights it, since TileValue is also
            // 0.
            if (TileValue == tileValue)
            {
                _active = true;
            }
            else
            {
                if (TileValue == 0)
                {
                    _active = numbers.Contains(tileValue);
                }
                else
                {
                    _active = false;
                }
            }
        }
        /// <summary>
        /// True while any delay or flash timer is running or a pulse has not yet shrunk back to 1.
        /// </summary>
        public bool IsAnimating => _scale > 1 || _scaleCd > 0 || _scaleCd2 > 0 || _scaleCd3 > 0 || _scaleCd4 > 0 || _scaleCd5 > 0 || _colorCd1 > 0 || _colorCd2 > 0 || _colorCd3 > 0 || _colorCd4 > 0 || _colorTTL > 0 || _colorTTL2 > 0 || _colorTTL4 > 0 || _colorTTL42 > 0;

        public void Animation(float cd = 1)
        {
            // Blank cells ignore pulse requests; the same check guards Animation2 to Animation5.
            if (TileValue == 0)
            {
                return;
            }
            _scaleCd = cd;
        }
        public void Animation2(float cd = 1)
        {
            if (TileValue == 0)
            {
                return;
            }
            _scaleCd2 = cd;
        }
        public void Animation3(float cd = 1)
        {
            if (TileValue == 0)
            {
                return;
            }
            _scaleCd3 = cd;
        }
        public void Animation4(float cd = 1)
        {
            if (TileValue == 0)
            {
                return;
            }
            _scaleCd4 = cd;
        }
        public void Animation5(float cd = 1)
        {
            if (TileValue == 0)
            {
                return;
            }
            _scaleCd5 = cd;
        }

        public void ColoriseIndex(int colorIndex = 0)
        {
            _colorIndex = colorIndex;
        }
        public void ColoriseIndex4(int colorIndex = 0)
        {
            _colorIndex4 = colorIndex;
        }
        public void Colorise(float cd = 1)
        {
            _colorCd1 = cd;
        }
        public void Colorise2(float cd = 1)
        {
            _colorCd2 = cd;
        }
        public void Colorise3(float cd = 1)
        {
            _colorCd3 = cd;
        }
        public void Colorise4(float cd = 1)
        {
            _colorCd4 = cd;
        }
        public void PlaceTile(int tileValue, int highlightedValue)
        {
            TileValue = tileValue;
            numbers = new List<int>();
            _active = tileValue == highlightedValue;
        }

        public void Update(GameTime gameTime)
        {
            // Elapsed time in frames of a 60 Hz clock: 1 per update at 60 fps, 2 at 30 fps.
            float timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds * 60;

            if (_scale > 1)
            {
                // A pulse starts at 1.3 and shrinks by 0.005 per frame, taking 60 frames (0.3 /
                // 0.005) to return to 1.
                _scale -= timeDelta * .005f;
            }
            if (_scaleCd > 0)
            {
                _scaleCd -= timeDelta;
                if (_scaleCd <= 0)
                {
                    // When any counter expires, the pulse restarts at 1.3, even in the middle of a
                    // running pulse.
                    _scale = 1.3f;
                }
            }  
            if (_scaleCd2 > 0)
            {
                _scaleCd2 -= timeDelta;
                if (_scaleCd2 <= 0)
                {
                    _scale = 1.3f;
                }
            }
            if (_scaleCd3 > 0)
            {
                _scaleCd3 -= timeDelta;
                if (_scaleCd3 <= 0)
                {
                    _scale = 1.3f;
                }
            }
            if (_scaleCd4 > 0)
            {
                _scaleCd4 -= timeDelta;
                if (_scaleCd4 <= 0)
                {
                    _scale = 1.3f;
                }
            }
            if (_scaleCd5 > 0)
            {
                _scaleCd5 -= timeDelta;
                if (_scaleCd5 <= 0)
                {
                    _scale = 1.3f;
                }
            }



            if (_colorCd1 > 0)
            {
                _colorCd1 -= timeDelta;
                if (_colorCd1 <= 0)
                {
                    // The flash colour is used in Draw for 35 frames, and the glow is held at full
                    // strength for the first 30.
                    _colorTTL = 30;
                    _colorTTL2 = 35;
                }
            }
            if (_colorCd2 > 0)
            {
                _colorCd2 -= timeDelta;
                if (_colorCd2 <= 0)
                {
                    _colorTTL = 30;
                    _colorTTL2 = 35;
                }
            }
            if (_colorCd3 > 0)
            {
                _colorCd3 -= timeDelta;
                if (_colorCd3 <= 0)
                {
                    _colorTTL = 30;
                    _colorTTL2 = 35;
                }
            }

            if (_colorCd4 > 0)
            {
                _colorCd4 -= timeDelta;
                if (_colorCd4 <= 0)
                {
                    // Separate timers let this flash run alongside the others with its own colour
                    // index.
                    _colorTTL4 = 30;
                    _colorTTL42 = 35;
                }
            }


            _colorTTL -= timeDelta;
            _colorTTL = Math.Max(0, _colorTTL);
            _colorTTL2 -= timeDelta;
            _colorTTL2 = Math.Max(0, _colorTTL2);

            _colorTTL4 -= timeDelta;
            _colorTTL4 = Math.Max(0, _colorTTL4);
            _colorTTL42 -= timeDelta;
            _colorTTL42 = Math.Max(0, _colorTTL42);


            // The glow moves 0.25 per frame toward 1 while highlighted or flashing, so a full fade
            // in or out takes 4 frames; the first flash holds it at 1, while the fourth only lets
            // it rise.
            if (_active || _colorTTL > 0 || _colorTTL4 > 0)
            {
                if (_colorTTL > 0)
                {
                    _glowPercent = 1;
                }
                _glowPercent += timeDelta * .25f;
                _glowPercent = MathHelper.Min(1, _glowPercent);
            }
            else
            {
                _glowPercent -= timeDelta * .25f;
                _glowPercent = MathHelper.Max(0, _glowPercent);
            }
            // The hit rectangle is the backdrop-sized box around Position, shifted by the vertical
            // transition; it ignores _scale.
            _mouseTouchHandler.Update(Position - new Vector2(_backdrop.Width / 2f, _backdrop.Height / 2f) + new Vector2(0, VerticalOffsetTransition), _backdrop.Width, _backdrop.Height);
            _osc.Update(gameTime);
        }
        public void PlaySound()
        {
            if (Options.Sound)
            {
                _buttonSound.Play();
            }
        }

        public void Draw(SpriteBatch spriteBatch, Color color)
        {
            Vector2 pos = new Vector2(Position.X, Position.Y + VerticalOffsetTransition);
            var backdrop = _backdrop;

            if (_mouseTouchHandler.IsMouseDownAndIntersecting)
            {
                // The pressed look shifts down by the texture height difference so bottom edges
                // align; the shift still applies to blank cells, which then switch to the blank
                // texture below.
                pos = new Vector2(Position.X, Position.Y + VerticalOffsetTransition + (_backdrop.Height - _backdropPressed.Height));
                backdrop = _backdropPressed;
            }
            
            if (TileValue == 0)
            {
                backdrop = _backdropBlank;
            }

            // The origin is the center of the normal backdrop, so scale pulses grow around the
            // cell center.
            spriteBatch.Draw(backdrop, pos, null, color, _rotation, new Vector2(_backdrop.Texture.Width / 2f, _backdrop.Texture.Height / 2f), _scale, SpriteEffects.None, 0f);

            if (TileValue != 0)
            {
                // The saved colour is used by default, the first flash colour while its timers
                // run, and the fourth flash colour, checked last, wins when both run.
                int colorIndex = _colorIndexOrig;
                if (_colorTTL > 0 || _colorTTL2 > 0)
                {
                    colorIndex = _colorIndex;
                }

                if (_colorTTL4 > 0 || _colorTTL42 > 0)
                {
                    colorIndex = _colorIndex4;
                }

                // The glow's alpha follows _glowPercent, and it shares the tile's pulse scale.
                spriteBatch.Draw(_backdropGlows[colorIndex], pos, null, color * _glowPercent, _rotation, new Vector2(_backdropGlow.Texture.Width / 2f, _backdropGlow.Texture.Height / 2f), _scale, SpriteEffects.None, 0f);

                // The number is centered using its scaled size, then lowered by 2 and moved by
                // this (5,-3) shadow offset.
                Vector2 shadow = new Vector2(5, -3);

                //now, draw tile
                Vector2 textPos = new Vector2(pos.X - font.MeasureString(TileValue.ToString()).X * .5f * _scale, pos.Y - font.MeasureString(TileValue.ToString()).Y * .5f * _scale + 2) + shadow;
                spriteBatch.DrawString(font, TileValue.ToString(), textPos, Color.White, 0, new Vector2(0, 0), _scale);
            }
            else
            {
                // Blank cells draw their glow at half strength and unscaled, using _colorIndex
                // directly, so they keep the last colour set by ColoriseIndex rather than the
                // saved one.
                spriteBatch.Draw(_backdropBlankGlows[_colorIndex], pos, null, color * .5f * _glowPercent, _rotation, new Vector2(_backdropBlankGlow.Texture.Width / 2f, _backdropBlankGlow.Texture.Height / 2f), 1, SpriteEffects.None, 0f);
                DrawDrawnNumbers(spriteBatch, pos);
            }
        }

        /// <summary>
        /// Lays candidates out in a centered grid, two per row for up to four candidates and three
        /// per row for more.
        /// </summary>
        private void DrawDrawnNumbers(SpriteBatch spriteBatch, Vector2 pos)
        {
            Vector2 offset = new Vector2(3, 0);
            // The cell width is measured from TileValue, which is "0" for a blank cell drawing
            // marks, so every candidate uses that digit's width; row height is a fixed 11 plus 2
            // spacing.
            float letterWidth = font2.MeasureString(TileValue.ToString()).X;
            float letterHeight = 11;
            var output = new Vector2(pos.X - letterWidth * .5f, pos.Y - letterHeight * .5f) + offset;
            int index = 0;
            // After both offsets the base point sits (9,4) from the cell center, minus half a
            // letter on each axis.
            output += new Vector2(6, 4);


            var color = new Color(136, 102, 68) * .6f;


            if (numbers.Count <= 4)
            {
                foreach (int num in numbers)
                {
                    // Each row is centered by the number of marks it holds (at most 2), and the
                    // block by its row count; e.g. with 3 marks, indices 0 and 1 shift left one
                    // letter width, index 2 shifts left half a width so it sits centered below
                    // them, and all shift up 2 rows × 13 / 2 = 13 px.
                    var posR = output - new Vector2((MathHelper.Min(2, numbers.Count - ((index / 2) * (2f))) * letterWidth * .5f), (int)(Math.Ceiling(numbers.Count / (2f))) * (letterHeight + 2) * .5f);

                    posR += new Vector2((index % 2) * letterWidth, (index / 2) * (letterHeight + 2));

                    if (num == 1)
                    {
                        posR += new Vector2(2, 0);
                    }
                    spriteBatch.DrawString(font2, num.ToString(), posR, color);
                    index++;
                }
            }
            else
            {
                foreach (int num in numbers)
                {
                    // The same layout with three columns; e.g. 7 marks give 3 rows, and the single
                    // mark in the last row is centered.
                    var posR = output - new Vector2((MathHelper.Min(3, numbers.Count - ((index / 3) * (3f))) * letterWidth * .5f), (int)(Math.Ceiling(numbers.Count / (3f))) * (letterHeight + 2) * .5f);

                    posR += new Vector2((index % 3) * letterWidth, (index / 3) * (letterHeight + 2));

                    if (num == 1)
                    {
                        posR += new Vector2(2, 0);
                    }
                    spriteBatch.DrawString(font2, num.ToString(), posR, color);
                    index++;
                }

            }
        }
    }
}
