/*
 * A tile-shaped button centered on its position that shows a number, reports its TileValue through
 * OnActionWithTileValue when clicked, and plays a tile sound while sound is enabled. LoadContent
 * loads the textures and font that Update and Draw use, so it has to run first. With drawTile set,
 * the button shows an empty-panel backdrop and a faded brown number, and it has no pressed look.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrareVik.Sudoku.Shared
{
    public class TileActionButton
    {
        public delegate void InputEvent();
        public delegate void InputEventWithInt(int tileNumber);
        public event InputEvent OnAction = delegate { };
        public event InputEventWithInt OnActionWithTileValue = delegate { };

        private Vector2 _position;
        public int TileValue { get; private set; }
        public float VerticalOffsetTransition = 0;
        private readonly Oscillator _osc = new Oscillator(1.6f);
        private readonly float _iconScale;
        private readonly bool _drawTile;
        private Texture2D2 _backdrop;
        private Texture2D2 _backdropPressed;
        private MouseTouchHandler _mouseTouchHandler;
        private SoundEffect _buttonSound;
        private SpriteFont2 font;
        private float _rotation;

        public TileActionButton(Vector2 centerPos, int tileValue = 0, float iconScale = 1f, bool drawTile = false)
        {
            // Unlike TextButton, the stored position is the center; Update and Draw derive the
            // corner from the backdrop size.
            _position = new Vector2(centerPos.X, centerPos.Y);
            _iconScale = iconScale;
            _drawTile = drawTile;
            TileValue = tileValue;
            _mouseTouchHandler = new MouseTouchHandler();
            _mouseTouchHandler.Clicked += () =>
            {
                OnActionWithTileValue(TileValue);
                PlaySound();
            };
        }
        public void LoadContent(ContentManager content)
        {
            _buttonSound = content.Load<SoundEffect>(SoundPaths.GenericTile);

            var c = new ContentManager2(content);
            _backdrop = c.Load<Texture2D2>("Assets/sudoku/panel_tile_semi_pressed");
            _backdropPressed = c.Load<Texture2D2>("Assets/sudoku/panel_tile_pressed");
            if (_drawTile)
            {
                // Replaces the semi-pressed backdrop, so drawTile buttons use the empty panel.
                _backdrop = c.Load<Texture2D2>("Assets/sudoku/panel_tile_empty");
            }

            var c2 = new ContentManager3(content);
            font = c2.Load<SpriteFont2>("Kenney Future Narrow" + 45);
        }
        public void UpdatePos(Vector2 pos)
        {
            _position = pos;
        }
        public void Update(GameTime gameTime)
        {
            // The hit rectangle's top-left is the center minus half the backdrop size, shifted by
            // the vertical transition.
            _mouseTouchHandler.Update(_position - new Vector2(_backdrop.Width / 2f, _backdrop.Height / 2f) + new Vector2(0, VerticalOffsetTransition), _backdrop.Width, _backdrop.Height);
            _osc.Update(gameTime);
        }
        public void PlaySound()
        {
            if (Options.Sound)
            {
                _buttonSound.Play();
            }
        }

        public void Draw(SpriteBatch spriteBatch, Color color)
        {
            Vector2 pos = new Vector2(_position.X, _position.Y + VerticalOffsetTransition);
            var backdrop = _backdrop;

            if (_mouseTouchHandler.IsMouseDownAndIntersecting && !_drawTile)
            {
                // The pressed texture is shifted down by the height difference between the two
                // textures, so both share a bottom edge.
                pos = new Vector2(_position.X, _position.Y + VerticalOffsetTransition + (_backdrop.Height - _backdropPressed.Height));
                backdrop = _backdropPressed;
            }

            // The origin is the center of the normal backdrop texture, even when the pressed one
            // is drawn.
            spriteBatch.Draw(backdrop, pos, null, color, _rotation, new Vector2(_backdrop.Texture.Width / 2f, _backdrop.Texture.Height / 2f), 1, SpriteEffects.None, 0f);

            // The number is centered on pos, then moved by +2 on each axis and by this (5,-3)
            // shadow offset, a net (7,-1).
            Vector2 shadow = new Vector2(5, -3);

            //now, draw tile
            Vector2 textPos = new Vector2(pos.X - font.MeasureString(TileValue.ToString()).X * .5f + 2, pos.Y - font.MeasureString(TileValue.ToString()).Y * .5f + 2) + shadow;
            Color drawColor = Color.White;
            if (_drawTile)
            {
                // Empty-panel tiles draw the number in brown at 60% opacity instead of white.
                drawColor = new Color(136, 102, 68) * .6f;
            }
            spriteBatch.DrawString(font, TileValue.ToString(), textPos, drawColor);
        }
    }
}
