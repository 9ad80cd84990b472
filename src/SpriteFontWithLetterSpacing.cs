/*
 * Draws text with adjustable spacing by placing each character separately, advancing by the
 * previous character's measured width times a spacing factor. The font asset is looked up by the
 * family name followed by the size. LoadContent must run before any measuring or drawing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrareVik.Sudoku.Shared
{
    public class SpriteFontWithLetterSpacing
    {
        private readonly string _fontFamily;
        private readonly int _fontSize;
        private readonly float _letterSpacing;
        private SpriteFont2 _spriteFont;

        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            ContentManager3 fontContent = new ContentManager3(content);
            _spriteFont = fontContent.Load<SpriteFont2>(_fontFamily + _fontSize.ToString());
        }
        public SpriteFontWithLetterSpacing(string fontFamily, int fontSize, int fontWeight =400, float letterSpacing=1)
        {
            _fontFamily = fontFamily;
            _fontSize = fontSize;
            _letterSpacing = letterSpacing;
        }

        public Vector2 MeasureString(string str)
        {
            // Spacing applies only between characters, so the last character's extra share is
            // removed: two 10-wide characters at spacing 1.2 give 24 - 2 = 22. Height is scaled
            // and then reduced in the same way, so it comes back unchanged when the line heights
            // are equal.
            if (str.Length > 1)
                return (_spriteFont.MeasureString(str) * _letterSpacing) - (_spriteFont.MeasureString(str[str.Length - 1].ToString()) * (_letterSpacing - 1));

            return _spriteFont.MeasureString(str);
        }

        public void DrawString(SpriteBatch spriteBatch, string text, Vector2 position, Color color, float rotation = 0, Vector2 origin = default, float scale = 1, SpriteEffects effects = SpriteEffects.None, float depth = 0)
        {
            float xOffset = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char currentChar = text[i];
                if (i > 0)
                {
                    char previousChar = text[i-1];
                    xOffset += MeasureString(string.Format("{0}",previousChar)).X * _letterSpacing;
                }

                // The offset runs along the rotation direction and is multiplied by scale, so
                // rotated or scaled text keeps its spacing.
                spriteBatch.DrawString(_spriteFont, string.Format("{0}", currentChar), position + new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * xOffset * scale, color, rotation, origin, scale, effects, depth);
            }
        }
    }
}
