/*
 * Produces a sine or cosine value that moves with game time, starting each instance at a random
 * phase so separate oscillators are out of step. Update must run every frame to advance the phase,
 * which wraps to zero once frequency times incrementor reaches 2π.
 */
using Microsoft.Xna.Framework;
using System;

namespace DrareVik.Sudoku.Shared
{
    public class Oscillator
    {
        float _incrementor;
        float _frequency;

        public Oscillator(float frequency = 1f)
        {
            _frequency = frequency;
            Random rand = new Random();
            _incrementor = (float) (rand.NextDouble() * MathHelper.Pi * 2);
        }

        public float GetOscillation(float amplitude)
        {
            return (float)(amplitude * Math.Sin(_frequency * _incrementor));
        }


        public float GetCosOscillation(float amplitude)
        {
            return (float)(amplitude * Math.Cos(_frequency * _incrementor));
        }

        public void Update(GameTime gameTime)
        {
            if (_frequency*_incrementor >= MathHelper.TwoPi)
                _incrementor = 0;

            // Adds 0.05 per sixtieth of a second, which is 3 per second of elapsed time at any
            // frame rate.
            _incrementor += 0.05f * (float)gameTime.ElapsedGameTime.TotalSeconds*60;
        }
    }
}
