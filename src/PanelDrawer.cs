/*
 * Draws a resizable panel from one backdrop texture as nine slices: corners are copied at a fixed
 * size, edges are stretched along one axis and the centre along both, so the border keeps its look
 * at any panel size. Two DrawPanel overloads lay out the same nine draws, one for a plain
 * Texture2D with its own texture scale and one for a Texture2D2 backdrop that uses
 * Options.TextureScale. The private helpers write each slice's coordinates as shadowed text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrareVik.Sudoku.Shared
{
    public static class PanelDrawer
    {
        /// <summary>
        /// sq is the on-screen corner and border size in pixels, and width and height are the
        /// panel's outer size, so both should be at least 2*sq; at exactly 2*sq the edges and
        /// middle get zero scale and the corners meet. Corner tiles are read from the texture's
        /// true corners through its Width and Height. Each edge and the middle sample only the
        /// tile-sized block at offset unscaledSq, so texels between that block and the far corner
        /// are never drawn.
        /// </summary>
        public static void DrawPanel(SpriteBatch spriteBatch, int sq, Texture2D backdrop, Vector2 position, float width, float height, Color color, decimal textureScale=1m)
        {
            // Tile size in texels: sq=32 with textureScale 2 gives 16. The cast truncates, so
            // sq=25 at scale 2 gives 12 texels, making the corners only 24 pixels wide, and the
            // edges then start at X+24.
            int unscaledSq = (int)((decimal)sq/textureScale);
            // Every draw multiplies by this value, so a corner covers unscaledSq*scale pixels and
            // an edge factor of (width-2*sq)/sq times scale fills the span between corners. For
            // sq=32, scale 2 and width 200, the 16-texel top tile is stretched 8.5 times to 136
            // pixels, and the top-right corner starts at X+32+136 = X+168, which is X+width-sq.
            float scale = (float)textureScale;

            // top left
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X, position.Y),
                new Rectangle(0,0,unscaledSq,unscaledSq),
                color, 0, new Vector2(0, 0),
                scale,
                SpriteEffects.None, 0);

            // top
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X+unscaledSq*scale, position.Y),
                new Rectangle(unscaledSq, 0, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                new Vector2((width-sq*2)/sq, 1)*scale,
                SpriteEffects.None, 0);

            // top right
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X + unscaledSq * scale + unscaledSq* (width - sq * 2) / sq * scale, position.Y),
                new Rectangle(backdrop.Width-unscaledSq, 0, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                scale,
                SpriteEffects.None, 0);

            // left
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X, position.Y+unscaledSq*scale),
                new Rectangle(0, unscaledSq, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                new Vector2(1, (height-sq*2)/sq)*scale,
                SpriteEffects.None, 0);

            // middle
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X + unscaledSq * scale, position.Y + unscaledSq * scale),
                new Rectangle(unscaledSq, unscaledSq, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                new Vector2((width - sq * 2) / sq, (height - sq * 2) / sq)*scale,
                SpriteEffects.None, 0);

            // middle right
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X + unscaledSq * scale + unscaledSq * (width - sq * 2) / sq * scale, position.Y + unscaledSq * scale),
                new Rectangle(backdrop.Width - unscaledSq, unscaledSq, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                new Vector2(1, (height - sq * 2) / sq)*scale,
                SpriteEffects.None, 0);

            // bottom left
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X, position.Y+unscaledSq*scale + unscaledSq*(height-sq*2)/sq*scale),
                new Rectangle(0, backdrop.Height-unscaledSq, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                scale,
                SpriteEffects.None, 0);

            // bottom
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X + unscaledSq*scale, position.Y+unscaledSq*scale + unscaledSq*(height-sq*2)/sq*scale),
                new Rectangle(unscaledSq, backdrop.Height-unscaledSq, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                new Vector2((width-sq*2)/sq, 1)*scale,
                SpriteEffects.None, 0);

            // bottom right
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X + unscaledSq * scale + unscaledSq * (width - sq * 2) / sq * scale, position.Y + unscaledSq * scale + unscaledSq * (height - sq * 2) / sq * scale),
                new Rectangle(backdrop.Width - unscaledSq, backdrop.Height - unscaledSq, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                scale,
                SpriteEffects.None, 0);
        }

        /// <summary>
        /// Same layout, but destinations step by sq directly and corners are drawn at scale 1,
        /// while the source tiles are sq multiplied by Options.TextureScale texels; the Draw
        /// overload chosen for this backdrop type decides how those texels map to pixels. Source
        /// rectangles take the texture size from backdrop.Texture.
        /// </summary>
        public static void DrawPanel(SpriteBatch spriteBatch, int sq, Texture2D2 backdrop, Vector2 position, float width, float height, Color color)
        {
            // Multiplies rather than divides, so sq=16 with Options.TextureScale 2 reads 32-texel
            // tiles. The top-right corner lands at X+sq+(width-2*sq), which is X+width-sq.
            int unscaledSq = sq * Options.TextureScale;

            // top left
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X, position.Y),
                new Rectangle(0, 0, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                1,
                SpriteEffects.None, 0);

            // top
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X + sq, position.Y),
                new Rectangle(unscaledSq, 0, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                new Vector2((width - sq * 2) / sq, 1),
                SpriteEffects.None, 0);

            // top right
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X + sq + sq * (width - sq * 2) / sq, position.Y),
                new Rectangle(backdrop.Texture.Width - unscaledSq, 0, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                1,
                SpriteEffects.None, 0);

            // left
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X, position.Y + sq),
                new Rectangle(0, unscaledSq, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                new Vector2(1, (height - sq * 2) / sq),
                SpriteEffects.None, 0);

            // middle
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X + sq, position.Y + sq),
                new Rectangle(unscaledSq, unscaledSq, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                new Vector2((width - sq * 2) / sq, (height - sq * 2) / sq),
                SpriteEffects.None, 0);

            // middle right
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X + sq + sq * (width - sq * 2) / sq, position.Y + sq),
                new Rectangle(backdrop.Texture.Width - unscaledSq, unscaledSq, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                new Vector2(1, (height - sq * 2) / sq),
                SpriteEffects.None, 0);

            // bottom left
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X, position.Y + sq + sq * (height - sq * 2) / sq),
                new Rectangle(0, backdrop.Texture.Height - unscaledSq, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                1,
                SpriteEffects.None, 0);

            // bottom
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X + sq, position.Y + sq + sq * (height - sq * 2) / sq),
                new Rectangle(unscaledSq, backdrop.Texture.Height - unscaledSq, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                new Vector2((width - sq * 2) / sq, 1),
                SpriteEffects.None, 0);

            // bottom right
            spriteBatch.Draw(
                backdrop,
                new Vector2(position.X + sq + sq * (width - sq * 2) / sq, position.Y + sq + sq * (height - sq * 2) / sq),
                new Rectangle(backdrop.Texture.Width - unscaledSq, backdrop.Texture.Height - unscaledSq, unscaledSq, unscaledSq),
                color, 0, new Vector2(0, 0),
                1,
                SpriteEffects.None, 0);
        }

        /// <summary>
        /// Writes the position of each of the nine regions as text at that region's top-left
        /// corner, in three rows that match the panel. The three centre-column labels also carry
        /// the stretched size.
        /// </summary>
        static void DrawCoordinates(SpriteBatch spriteBatch, int sq, Vector2 position, float width, float height)
        {
            SpriteFont font = null;
            // oy is the 10-pixel step by which index++ pushes later labels in a row downward so
            // that neighbouring labels do not overlap. The first row uses offsets 0 and 10, and
            // its right-hand label has no offset.
            int oy = 10;
            int index = 0;

            DrawShadowedString(spriteBatch, font, string.Format("x:{0}, y:{1}", position.X, position.Y), new Vector2(position.X, position.Y + oy * index++), Color.White);
            DrawShadowedString(spriteBatch, font, string.Format("x:{0}, y:{1}, w: {2}", position.X + sq, position.Y, width - sq * 2), new Vector2(position.X + sq, position.Y + oy * index++), Color.White);
            DrawShadowedString(spriteBatch, font, string.Format("x:{0}, y:{1}", position.X + width - sq, position.Y), new Vector2(position.X + width - sq, position.Y), Color.White);

            // The middle row restarts at 1, so its labels sit 10 and 20 pixels below the row's top
            // edge, and the right-hand label sits 10 pixels below it.
            index = 1;
            DrawShadowedString(spriteBatch, font, string.Format("x:{0}, y:{1}", position.X, position.Y + sq), new Vector2(position.X, position.Y + sq + oy * index++), Color.White);
            DrawShadowedString(spriteBatch, font, string.Format("x:{0}, y:{1}, w:{2}, h:{3}", position.X + sq, position.Y + sq, height - sq * 2, height - sq * 2), new Vector2(position.X + sq, position.Y + sq + oy * index++), Color.White);
            DrawShadowedString(spriteBatch, font, string.Format("x:{0}, y:{1}", position.X + width - sq, position.Y + sq), new Vector2(position.X + width - sq, position.Y + sq + oy), Color.White);

            // The bottom row goes back to offsets 0 and 10, as in the top row.
            index = 0;
            DrawShadowedString(spriteBatch, font, string.Format("x:{0}, y:{1}", position.X, position.Y + height-sq), new Vector2(position.X, position.Y + height-sq + oy * index++), Color.White);
            DrawShadowedString(spriteBatch, font, string.Format("x:{0}, y:{1}, w: {2}", position.X + sq, position.Y + height-sq, width - sq * 2), new Vector2(position.X + sq, position.Y + height-sq + oy * index++), Color.White);
            DrawShadowedString(spriteBatch, font, string.Format("x:{0}, y:{1}", position.X + width - sq, position.Y + height-sq), new Vector2(position.X + width - sq, position.Y + height-sq), Color.White);
        }

        /// <summary>
        /// Draws value with a one-pixel drop shadow, at scale 1 and with no rotation.
        /// </summary>
        static void DrawShadowedString(SpriteBatch spriteBatch, SpriteFont font, string value, Vector2 position, Color color)
        {
            // The black copy is offset by (1,1) and drawn first. Both copies use depth 0, so when
            // sprites draw in submission order, the coloured text submitted next covers the
            // shadow.
            spriteBatch.DrawString(font, value, position + new Vector2(1, 1), Color.Black, 0,
                new Vector2(0, 0), 1,
                SpriteEffects.None, 0);

            spriteBatch.DrawString(font, value, position, color, 0,
                    new Vector2(0, 0), 1,
                    SpriteEffects.None, 0);
        }
    }
}
