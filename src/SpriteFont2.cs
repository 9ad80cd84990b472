/*
 * Wraps a font so it answers for the current Options.FontScale. Font goes through DensityContent
 * each time it is read, so a scale change switches to that density's cached font, and
 * MeasureString divides by the scale to give virtual pixels. ContentManager3 builds the wrapper
 * and reads Font once, so the current density is loaded at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrareVik.Sudoku.Shared
{
    /// <summary>
    /// a font built at size × density for every density of Options.FontScales, answering for the current Options.FontScale
    /// </summary>
    public class SpriteFont2
    {
        private readonly ContentManager _content;
        private readonly string _assetName;

        public SpriteFont2(ContentManager content, string assetName)
        {
            _content = content;
            _assetName = assetName;
        }

        public SpriteFont Font => DensityContent.Load(_content, Options.spriteFontCache, Options.FontScale, _assetName);

        public Vector2 MeasureString(string text)
        {
            return Font.MeasureString(text) / Options.FontScale;
        }
    }

    public class ContentManager3
    {
        private readonly ContentManager _content;

        public ContentManager3(ContentManager content)
        {
            _content = content;
        }

        public T Load<T>(string assetName) where T : SpriteFont2
        {
            var font = new SpriteFont2(_content, assetName);
            _ = font.Font;
            return (T)font;
        }
    }
}
