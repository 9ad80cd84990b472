/*
 * Draws lines, rectangle outlines and circles by rotating and stretching one texture loaded in
 * SetContent, which must be called before any drawing. Each segment runs from a start point toward
 * an end point. Rectangles and circles become a closed list of points that is drawn segment by
 * segment.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace DrareVik.Sudoku.Shared
{
    public static class PrimitiveLine
    {
        static Texture2D _pixel;

        public static void SetContent(ContentManager content)
        {
            _pixel = content.Load<Texture2D>("pixel");
        }

        /// <summary>
        /// Stretching the texture by (distance, width) gives a line of that length and thickness
        /// when the texture is one texel square. Because the origin is zero, the thickness extends
        /// to one side of p1→p2 rather than being centred on it.
        /// </summary>
        public static void DrawLine(SpriteBatch spriteBatch, Vector2 p1, Vector2 p2, Color color, int width = 1, float depth = 0)
        {
            float distance = Vector2.Distance(p2, p1);
            float angle = (float)Math.Atan2(p2.Y - p1.Y, p2.X - p1.X);
            spriteBatch.Draw(_pixel, p1, null, color, angle, Vector2.Zero, new Vector2(distance, width), SpriteEffects.None, depth);
        }

        public static void DrawRectangle(SpriteBatch spriteBatch, Rectangle rectangle, Color color, int width = 1, float depth = 0)
        {
            var points = new List<Vector2>();
            points.Add(new Vector2(rectangle.Left, rectangle.Top));
            points.Add(new Vector2(rectangle.Right, rectangle.Top));
            points.Add(new Vector2(rectangle.Right, rectangle.Bottom));
            points.Add(new Vector2(rectangle.Left, rectangle.Bottom));
            // Repeating the first corner closes the outline, so four segments are drawn.
            points.Add(new Vector2(rectangle.Left, rectangle.Top));

            for (int i = 1; i < points.Count; i++)
            {
                Vector2 p1 = points[i - 1];
                Vector2 p2 = points[i];

                float distance = Vector2.Distance(p2, p1);
                float angle = (float)Math.Atan2(p2.Y - p1.Y, p2.X - p1.X);
                spriteBatch.Draw(_pixel, p1, null, color, angle, Vector2.Zero, new Vector2(distance, width), SpriteEffects.None, depth);
            }
            points.Clear();
        }

        public static void DrawCircle(SpriteBatch spriteBatch, Vector2 position, float radius, int sides, Color color, int width = 1, float depth = 0)
        {
            var points = new List<Vector2>();

            float max = MathHelper.TwoPi;
            // Points are offsets from the centre and are added to position only when drawn.
            // sides=8 gives a 45-degree step. With sides of 0 the step is infinite, so the loop
            // adds only the start point and a single zero-length segment is drawn.
            float step = max / sides;
            for (float theta = 0; theta < max; theta += step)
                points.Add(new Vector2(radius * (float)Math.Cos(theta), radius * (float)Math.Sin(theta)));
            points.Add(new Vector2(radius * (float)Math.Cos(0), radius * (float)Math.Sin(0)));

            for (int i = 1; i < points.Count; i++)
            {
                Vector2 p1 = points[i - 1];
                Vector2 p2 = points[i];

                float distance = Vector2.Distance(p2, p1);
                float angle = (float)Math.Atan2(p2.Y - p1.Y, p2.X - p1.X);

                spriteBatch.Draw(_pixel, position + p1, null, color, angle, Vector2.Zero, new Vector2(distance, width), SpriteEffects.None, depth);
            }
        }
    }
}
