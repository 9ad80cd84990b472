/*
 * A clickable menu button that draws a backdrop sprite with a centred icon on top and plays a
 * sound when activated. A MouseTouchHandler hit-tests a rectangle derived from the centre position
 * and the backdrop's size. Its click plays the sound and then raises OnAction, but only while the
 * component is Visible. LoadContent must run before Update or Draw, since both read the loaded
 * backdrop.
 */
namespace DrareVik.Sudoku.Shared
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Input.Touch;

    public class MenuIconButton : DrawableGameComponent
    {
        private Vector2 _position;

        /// <summary>
        /// Extra vertical shift applied to both drawing and hit-testing, so a button that slides in
        /// or out still responds where it appears on screen.
        /// </summary>
        public float VerticalOffsetTransition = 0f;

        private readonly float _iconScale;

        private readonly Oscillator _osc = new Oscillator(1.6f);

        private readonly string backdropStr;
        private readonly string backdropStrPressed;

        private readonly string _soundPath;
        private readonly string _iconName;

        private Texture2D2 _backdrop;
        private Texture2D2 _backdropPressed;
        private Texture2D2 _icon;
        private MouseTouchHandler _mouseTouchHandler;
        private SoundEffect _buttonSound;

        public delegate void InputEvent();
        public event InputEvent OnAction = () => { };

        /// <summary>
        /// centerPos is the button's centre, not its top-left corner. Update converts it into a
        /// rectangle for hit-testing.
        /// </summary>
        public MenuIconButton(Game game, Vector2 centerPos, string iconName = "soundOn", float iconScale = 1f, string backdropStr = "tile", string backdropStrPressed = "tile_pressed", string soundPath = "Audio/bong_001_s") : base(game)
        {
            _position = new Vector2(centerPos.X, centerPos.Y);
            _iconScale = iconScale;
            this.backdropStr = backdropStr;
            this.backdropStrPressed = backdropStrPressed;
            _soundPath = soundPath;
            _iconName = iconName;
            _mouseTouchHandler = new MouseTouchHandler();
            _mouseTouchHandler.Clicked += () =>
            {
                if (!this.Visible)
                {
                    return;
                }
                PlaySound();
                OnAction();
            };
        }

        public void LoadContent(ContentManager content)
        {
            _buttonSound = content.Load<SoundEffect>(_soundPath);
            var loader = new ContentManager2(content);
            _backdrop = loader.Load<Texture2D2>("Assets/sudoku/" + backdropStr);
            _backdropPressed = loader.Load<Texture2D2>("Assets/sudoku/" + backdropStrPressed);
            _icon = loader.Load<Texture2D2>("Assets/icons/" + _iconName);
        }

        public void UpdatePos(Vector2 pos)
        {
            _position = pos;
        }

        public override void Update(GameTime gameTime)
        {
            // The hit rectangle's top-left is the centre minus half the backdrop size. For
            // example, a 64×64 backdrop centred at (200,100) covers x from 168 to 232 and y from
            // 68 to 132, before the vertical offset is added.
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

        float _rotation = 0f;

        /// <summary>
        /// The owner calls this between the SpriteBatch's Begin and End. It overloads the
        /// component's Draw rather than overriding it.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Color color, Texture2D2 customIcon = null)
        {
            var pos = new Vector2(_position.X, _position.Y + VerticalOffsetTransition);

            var btn = _backdrop;
            if (_mouseTouchHandler.IsMouseDownAndIntersecting)
            {
                // While pressed, the sprite moves down by the height difference between the two
                // backdrops, so heights of 64 and 60 move it 4 pixels. The origin still comes from
                // the normal backdrop's texture.
                pos = new Vector2(_position.X, _position.Y + VerticalOffsetTransition + (_backdrop.Height - _backdropPressed.Height));
                btn = _backdropPressed;
            }
            // The custom icon is stored, so it stays on later draws that pass none.
            if (customIcon != null)
            {
                _icon = customIcon;
            }

            spriteBatch.Draw(btn, pos, null, color, _rotation,
                new Vector2(_backdrop.Texture.Width / 2f, _backdrop.Texture.Height / 2f),
                1f, SpriteEffects.None, 0);

            spriteBatch.Draw(_icon, pos, null, color, 0f,
                new Vector2(_icon.Texture.Width / 2f, _icon.Texture.Height / 2f),
                _iconScale, SpriteEffects.None, 0);
        }

    }
}
