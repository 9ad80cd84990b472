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
        public event InputEventWithInt OnAction2 = delegate { };

        private Vector2 _position;
        public int TileValue { get; private set; }
        public float VerticalOffsetTransition = 0;
        private readonly Oscillator _osc = new Oscillator(1.6f);
        private readonly float _iconScale;
        private readonly bool _drawTile;
        private Texture2D2 _backdrop;
        private Texture2D2 _backdrop2;
        private MouseTouchHandler mth;
        private SoundEffect _buttonSound;
        private SpriteFont2 font;
        private float i;

        public TileActionButton(Vector2 centerPos, int tileValue = 0, float iconScale = 1f, bool drawTile = false)
        {
            _position = new Vector2(centerPos.X, centerPos.Y);
            _iconScale = iconScale;
            _drawTile = drawTile;
            TileValue = tileValue;
            mth = new MouseTouchHandler();
            mth.Clicked += () =>
            {
                OnAction2(TileValue);
                PlaySound();
            };
        }
        public void LoadContent(ContentManager content)
        {
            _buttonSound = content.Load<SoundEffect>(SoundPaths.GenericTile);

            var c = new ContentManager2(content);
            _backdrop = c.Load<Texture2D2>("Assets/sudoku/panel_tile_semi_pressed");
            _backdrop2 = c.Load<Texture2D2>("Assets/sudoku/panel_tile_pressed");
            if (_drawTile)
            {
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
            mth.Update(_position - new Vector2(_backdrop.Width / 2f, _backdrop.Height / 2f) + new Vector2(0, VerticalOffsetTransition), _backdrop.Width, _backdrop.Height);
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

            if (mth.IsMouseDownAndIntersecting && !_drawTile)
            {
                pos = new Vector2(_position.X, _position.Y + VerticalOffsetTransition + (_backdrop.Height - _backdrop2.Height));
                backdrop = _backdrop2;
            }

            spriteBatch.Draw(backdrop, pos, null, color, i, new Vector2(_backdrop.Texture.Width / 2f, _backdrop.Texture.Height / 2f), 1, SpriteEffects.None, 0f);

            Vector2 shadow = new Vector2(5, -3);

            //now, draw tile
            Vector2 textPos = new Vector2(pos.X - font.MeasureString(TileValue.ToString()).X * .5f + 2, pos.Y - font.MeasureString(TileValue.ToString()).Y * .5f + 2) + shadow;
            Color drawColor = Color.White;
            if (_drawTile)
            {
                drawColor = new Color(136, 102, 68) * .6f;
            }
            spriteBatch.DrawString(font, TileValue.ToString(), textPos, drawColor);
        }
    }
}
