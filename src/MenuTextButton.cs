/*
 * A clickable menu button that draws a panel sprite with a line of text centred on it.
 * Hit-testing, the Visible check and the pressed-sprite swap work as in MenuIconButton. Here,
 * though, OnAction is raised before the sound plays. The sound is optional: a null sound path
 * loads nothing and keeps PlaySound silent. LoadContent must run before Update or Draw.
 */
namespace DrareVik.Sudoku.Shared
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Input.Touch;

    public class MenuTextButton : DrawableGameComponent
    {
        private Vector2 _position;

        public float VerticalOffsetTransition = 0f;

        private readonly float _iconScale;

        private readonly Oscillator _osc = new Oscillator(1.6f);

        private readonly string _soundPath;
        private readonly string _text;

        private SpriteFont2 font;

        private Texture2D2 _backdrop;
        private Texture2D2 _backdropPressed;
        private MouseTouchHandler _mouseTouchHandler;
        private SoundEffect _buttonSound;

        public delegate void InputEvent();
        public event InputEvent OnAction = () => { };

        public override void Update(GameTime gameTime)
        {
            // The hit rectangle is the panel's bounds around the centre position, shifted by
            // VerticalOffsetTransition, so clicks follow the button while it slides.
            _mouseTouchHandler.Update(_position - new Vector2(_backdrop.Width / 2f, _backdrop.Height / 2f) + new Vector2(0, VerticalOffsetTransition), _backdrop.Width, _backdrop.Height);
            _osc.Update(gameTime);
        }

        public MenuTextButton(Game game, Vector2 centerPos, string text = "play", float iconScale = 1f, string soundPath = "Audio/likedsounds/drop_002") : base(game)
        {
            _position = new Vector2(centerPos.X, centerPos.Y);
            _iconScale = iconScale;
            _soundPath = soundPath;
            _text = text;
            _mouseTouchHandler = new MouseTouchHandler();
            _mouseTouchHandler.Clicked += () =>
            {
                if (!this.Visible)
                {
                    return;
                }

                OnAction();
                PlaySound();
            };
        }

        public void LoadContent(ContentManager content)
        {
            // With no sound path, _buttonSound stays null. PlaySound checks the path, not the
            // effect, before playing.
            if (_soundPath != null)
            {
                _buttonSound = content.Load<SoundEffect>(_soundPath);
            }

            var loader = new ContentManager2(content);
            _backdrop = loader.Load<Texture2D2>("Assets/sudoku/medium_panel");
            _backdropPressed = loader.Load<Texture2D2>("Assets/sudoku/medium_panel_pressed");

            var loader1 = new ContentManager3(content);
            // The size 27 is appended to the font name to form the asset name that gets loaded.
            font = loader1.Load<SpriteFont2>("Kenney Future Narrow" + (27).ToString());
        }

        public void UpdatePos(Vector2 pos)
        {
            _position = pos;
        }

        public void PlaySound()
        {
            if (Options.Sound && _soundPath != null)
            {
                _buttonSound.Play();
            }
        }

        float _rotation = 0f;
        /// <summary>
        /// The colour tints only the panel. The text is always drawn white.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Color color)
        {
            var pos = new Vector2(_position.X, _position.Y + VerticalOffsetTransition);

            var btn = _backdrop;
            if (_mouseTouchHandler.IsMouseDownAndIntersecting)
            {
                pos = new Vector2(_position.X, _position.Y + VerticalOffsetTransition + (_backdrop.Height - _backdropPressed.Height));
                btn = _backdropPressed;
            }


            spriteBatch.Draw(btn, pos, null, color, _rotation,
                new Vector2(_backdrop.Texture.Width / 2f, _backdrop.Texture.Height / 2f),
                1f, SpriteEffects.None, 0);

            var offsetText = new Vector2(5, -3);
            // Centres the text on the button by subtracting half its measured size, then nudges it
            // 5 right and 3 up. For example, a 100×30 string on a button centred at (200,150)
            // starts at (155,132). Because it uses pos, the text also shifts down with the pressed
            // sprite.
            var posText = new Vector2(pos.X - font.MeasureString(_text).X * 0.5f, pos.Y - font.MeasureString(_text).Y * 0.5f) + offsetText;
            spriteBatch.DrawString(font,
                _text,
                posText,
                Color.White,
                0f,
                new Vector2(0, 0),
                1, SpriteEffects.None, 0);

        }

    }
}
