using System;
using Microsoft.Xna.Framework;

namespace DrareVik.Sudoku.Shared
{
    public static class MathHelperExt
    {
        /// <summary>
        /// the angle a, in degrees, for which (sin a, cos a) points from one position to the other
        /// </summary>
        public static float CalculateVectorAngle(Vector2 from, Vector2 to)
        {
            // Atan2 takes (dx, dy) rather than (dy, dx), so 0 degrees points along +Y and angles
            // grow towards +X.
            return MathHelper.ToDegrees((float)Math.Atan2(to.X - from.X, to.Y - from.Y));
        }
    }
}
