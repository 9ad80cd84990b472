/*
 * Abstract base for screen objects that expose a center and a removal flag, with static helpers to
 * draw a list and to prune it in place.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrareVik.Sudoku.Shared
{
    public abstract class DisplayableObject
    {
        public virtual bool IsOnScreen
        {
            get
            {
                int screenBoundBuffer = 100;
                // Counts the object as visible while its center lies within the screen widened by
                // 100 pixels on every side.
                return CenterPosition.X > 0 - screenBoundBuffer && CenterPosition.X < Resolution.ScreenWidth + screenBoundBuffer &&
                CenterPosition.Y > 0 - screenBoundBuffer && CenterPosition.Y < Resolution.ScreenHeight + screenBoundBuffer;
            }
        }

        public abstract Vector2 CenterPosition { get; }
        public abstract bool SafeToRemove { get; }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }
        public static void DrawObjects(SpriteBatch spriteBatch, List<DisplayableObject> objs)
        {
            foreach (DisplayableObject obj in objs)
            {
                obj.Draw(spriteBatch);
            }
        }
        public static void RemoveDestroyedObjects(List<DisplayableObject> objs)
        {
            for (int i = 0; i < objs.Count; i++)
            {
                if (objs[i].SafeToRemove)
                {
                    // Stepping i back re-checks the entry that slid into slot i, so adjacent
                    // removable entries are all removed.
                    objs.RemoveAt(i);
                    i--;
                }
            }
        }
    }
}
