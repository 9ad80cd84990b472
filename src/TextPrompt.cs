/*
 * A floating text message that drifts up or down, briefly changes size, slows and expires, with
 * its lifetime counted in frames of a 60-per-second clock. The owner calls LoadContent, then
 * Update and Draw each frame, and SafeToRemove turns true when the lifetime reaches zero so the
 * base class list helper drops it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrareVik.Sudoku.Shared
{
    /// <summary>
    /// a message prompt that floats up or down until it expires
    /// </summary>
    public class TextPrompt : DisplayableObject
    {
        private float TTL_MAX = 1.5f;
        private float _ttl;
        private string _message;
        private Vector2 _position;
        private Color _color;
        SpriteFontWithLetterSpacing _font;
        private float _scale = 1f;
        private int _verticalDirection;
        private readonly bool _fade;
        private readonly bool _centered;
        private readonly float _maxScale = 1f;
        private Color _underLayColor;
        private float speed = 2f;
        public override Vector2 CenterPosition => _position;
        private bool IsExpired => _ttl <= 0;
        public override bool SafeToRemove => IsExpired;

        public TextPrompt(string message, Vector2 position, Color color, int verticalDirection = 1, float maxTTL = 2, float scale = 1f, bool fade = false, bool centered = false)
        {
            _maxScale = scale;
            _fade = fade;
            _centered = centered;
            _scale = _maxScale;
            TTL_MAX = maxTTL;
            // Lifetime is the maximum in frames plus one sixth more; e.g. maxTTL 2 gives 120 + 20
            // = 140 frames.
            _ttl = TTL_MAX * 60 + TTL_MAX * 60 / 6;
            _message = message;
            _position = position;
            _color = color;
            _verticalDirection = verticalDirection; //1 goes up
            _underLayColor = Color.Lerp(_color, Color.Black, .5f);
        }
        public void LoadContent(ContentManager Content)
        {
            _font = new SpriteFontWithLetterSpacing("Kenney Future Narrow", 27, 400, 0.8f);
            _font.LoadContent(Content);
        }
        public void Update(GameTime gameTime)
        {
            _ttl -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            // Clamped at zero and truncated to whole frames.
            _ttl = (int)MathHelper.Max(_ttl, 0);

            //scale
            if (_ttl > (TTL_MAX * 60 + TTL_MAX * 60 / 6) * 97 / 100)
            {
                // For the first 3% of the lifetime (above 135.8 of 140 frames) scale changes by
                // 0.1 per frame times the direction, growing for upward prompts; afterwards it
                // moves back at 0.03 per frame and is clamped so it cannot pass the starting
                // scale.
                _scale += .1f * (float)gameTime.ElapsedGameTime.TotalSeconds * 60 * _verticalDirection;
            }
            else
            {
                _scale -= .03f * (float)gameTime.ElapsedGameTime.TotalSeconds * 60 * _verticalDirection;
                if (_verticalDirection == 1)
                {
                    _scale = MathHelper.Max(_scale, _maxScale);
                }
                else
                {
                    _scale = MathHelper.Min(_scale, _maxScale);
                }
            }

            // Speed starts at 2 and drops by 0.09 per frame, reaching zero after about 22 frames;
            // centered prompts override it with a constant 0.4.
            speed -= .09f * (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            speed = MathHelper.Max(0, speed);

            if (_centered)
            {
                speed = .4f;
            }

            if (_verticalDirection == 1)
            {
                _position.Y -= speed * (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            }
            else
            {
                // Downward prompts move at twice the speed, since positive Y points down.
                _position.Y -= -2f * speed * (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            }

        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            // Non-centered text is right-aligned to the position and centered vertically; centered
            // text is offset by half its size on both axes. The measurements ignore _scale.
            Vector2 messageDimensions = new Vector2(-_font.MeasureString(_message).X, -_font.MeasureString(_message).Y / 2);
            if (_centered)
            {
                messageDimensions = new Vector2(-_font.MeasureString(_message).X, -_font.MeasureString(_message).Y) / 2f;
            }
            Color c = _color;
            if (_fade)
            {
                // The fade divides by the base lifetime without the extra sixth, so the factor
                // starts above 1 and falls linearly to 0.
                c = _color * (_ttl / (TTL_MAX * 60));
            }
            _font.DrawString(spriteBatch, _message, _position + messageDimensions, c, 0, new Vector2(0, 0), _scale);
        }
    }
}
