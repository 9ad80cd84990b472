using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrareVik.Sudoku.Shared
{
    /// <summary>
    /// counts the frames drawn; Fps is the count of the last whole second
    /// </summary>
    public class FpsCounter
    {
        private int _frames;
        private double _elapsedSeconds;

        public float Fps { get; private set; }

        public void Update(GameTime gameTime)
        {
            _elapsedSeconds += gameTime.ElapsedGameTime.TotalSeconds;
            if (_elapsedSeconds >= 1)
            {
                // Divides by the real elapsed time, which can pass one second: 61 frames over 1.02
                // s gives about 59.8.
                Fps = (float)(_frames / _elapsedSeconds);
                _frames = 0;
                _elapsedSeconds = 0;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Only counts; it must run once per drawn frame for Fps to be right.
            _frames++;
        }
    }
}
