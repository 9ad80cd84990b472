/*
 * Serves each image from the folder of the current Options.TextureScale while callers work in
 * virtual pixels. Texture2D2 fetches its texture through DensityContent on every read, so a scale
 * change takes effect at once. Width, Height and the SpriteBatch extensions divide by the scale,
 * so a texture made at twice the density draws at the same virtual size. ContentManager2 wraps an
 * asset and loads it at the current density straight away, and DensityContent keeps one loaded
 * asset per density and name in the dictionary it is given.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrareVik.Sudoku.Shared
{
    /// <summary>
    /// an image shipped at every density of Options.TextureScales, answering for the current Options.TextureScale
    /// </summary>
    public class Texture2D2
    {
        private readonly ContentManager _content;
        private readonly string _assetName;

        public Texture2D2(ContentManager content, string assetName)
        {
            _content = content;
            _assetName = assetName;
        }

        public Texture2D Texture => DensityContent.Load(_content, Options.textureCache, Options.TextureScale, _assetName);

        /// <summary>
        /// Integer division: a 94-pixel texture at density 2 gives 47.
        /// </summary>
        public int Width => Texture.Width / Options.TextureScale;

        public int Height => Texture.Height / Options.TextureScale;

        public void Draw(SpriteBatch spriteBatch, Vector2 position, Color color, float rotation, Vector2 origin)
        {
            // This resolves to the extension below, drawing the whole texture at scale 1.
            spriteBatch.Draw(this, position, null, color, rotation, origin, 1f, SpriteEffects.None, 0);
        }
    }

    public static class DensityContent
    {
        /// <summary>
        /// loads an asset at one density from the content folder of that density ("2x/..."), once
        /// </summary>
        public static T Load<T>(ContentManager content, Dictionary<string, T> cache, int density, string assetName)
        {
            // Density 2 and "Assets/sudoku/tile" give the key and path "2x/Assets/sudoku/tile".
            string densityAssetName = density + "x/" + assetName;
            if (!cache.TryGetValue(densityAssetName, out T asset))
            {
                asset = content.Load<T>(densityAssetName);
                cache[densityAssetName] = asset;
            }
            return asset;
        }
    }

    public class ContentManager2
    {
        private readonly ContentManager _content;

        public ContentManager2(ContentManager content)
        {
            _content = content;
        }

        public T Load<T>(string assetName) where T : Texture2D2
        {
            var texture = new Texture2D2(_content, assetName);
            _ = texture.Texture;
            return (T)texture;
        }
    }

    public static class SpriteBatchExtensions
    {
        public static void Draw(this SpriteBatch spriteBatch, Texture2D2 texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float depth)
        {
            // The source rectangle is passed on unchanged, in pixels of the density-specific
            // texture; only the scale is divided, so 94 pixels at density 2 and scale 1 cover 47.
            spriteBatch.Draw(texture.Texture, position, sourceRectangle, color, rotation, origin, scale / Options.TextureScale, effects, depth);
        }

        public static void Draw(this SpriteBatch spriteBatch, Texture2D2 texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float depth)
        {
            spriteBatch.Draw(texture.Texture, position, sourceRectangle, color, rotation, origin, scale / Options.TextureScale, effects, depth);
        }

        public static void DrawString(this SpriteBatch spriteBatch, SpriteFont2 spriteFont, string text, Vector2 position, Color color, float rotation = 0, Vector2 origin = default, float scale = 1, SpriteEffects effects = SpriteEffects.None, float depth = 0)
        {
            spriteBatch.DrawString(spriteFont.Font, text, position, color, rotation, origin, scale / Options.FontScale, effects, depth);
        }
    }
}
