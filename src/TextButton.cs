/*
 * A square button drawn as a sliced panel with a text label. The constructor turns the given
 * center into a top-left corner and wires a click handler that raises OnAction and plays a sound
 * only once ToggleOn has set the active state. Update feeds the offset hit square to the touch
 * handler each frame, and Draw picks one of four backdrops from the active state and whether the
 * pointer is held on the button. LoadContent has to run before Draw or a click, since the
 * textures, sound and font are assigned only there.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrareVik.Sudoku.Shared
{
    public class TextButton : DrawableGameComponent
    {
        public delegate void InputEvent();
        public event InputEvent OnAction = delegate { };

        private Vector2 _position;
        /// <summary>
        /// Both transition offsets are added to the stored corner for hit testing, culling and
        /// drawing, so the button can slide without its base position changing.
        /// </summary>
        public float VerticalOffsetTransition = 0;
        public float HorizontalOffsetTransition = 0;
        private float _width;
        private readonly Oscillator _osc = new Oscillator(1.6f);
        private int _fontSize;
        public readonly string Text;
        private Texture2D2 _backdrop;
        private Texture2D2 _backdropPressed;
        private Texture2D2 _backdropActive;
        private Texture2D2 _backdropPressedActive;
        private MouseTouchHandler _mouseTouchHandler;
        private SoundEffect _buttonSound;
        private SpriteFont2 _font;
        private bool _active;
        public float Width => _width;

        public void ToggleOn()
        {
            _active = true;
        }

        public TextButton(Game game, Vector2 centerPos, string text = "1", int width = 40, int fontSize = 20) : base(game)
        {
            // Both axes subtract half the width, so the button is a square of side width centered
            // on centerPos; e.g. center (100,100) with width 40 gives the corner (80,80).
            _position = new Vector2(centerPos.X - width / 2f, centerPos.Y - width / 2f);
            _width = width;
            _fontSize = fontSize;
            Text = text;
            _mouseTouchHandler = new MouseTouchHandler();
            _mouseTouchHandler.Clicked += () =>
            {
                if (_active)
                {
                    OnAction();
                    if (Options.Sound)
                    {
                        _buttonSound.Play();
                    }
                }
            };
        }
        public void LoadContent(ContentManager content)
        {
            _buttonSound = content.Load<SoundEffect>(SoundPaths.GenericButton);

            var c = new ContentManager2(content);
            _backdrop = c.Load<Texture2D2>("Assets/ui/buttonSquare_blue");
            _backdropActive = c.Load<Texture2D2>("Assets/ui/buttonSquare_grey");
            _backdropPressed = c.Load<Texture2D2>("Assets/ui/buttonSquare_blue_pressed");
            _backdropPressedActive = c.Load<Texture2D2>("Assets/ui/buttonSquare_grey_pressed");
            // The font asset name has the size appended, so each font size needs its own loaded
            // asset.
            _font = new ContentManager3(content).Load<SpriteFont2>("Kenney Future Narrow" + _fontSize);
        }

        public override void Update(GameTime gameTime)
        {
            _mouseTouchHandler.Update(_position + new Vector2(HorizontalOffsetTransition, VerticalOffsetTransition), _width, _width);
            _osc.Update(gameTime);
        }

        public void Draw(SpriteBatch spriteBatch, Color color)
        {
            if (ObjectNotInView())
            {
                return;
            }


            Vector2 pos = new Vector2(_position.X + HorizontalOffsetTransition, _position.Y + VerticalOffsetTransition);
            var backdrop = _active ? _backdropActive : _backdrop;

            float height = _width + 4;
            // When pressed, the panel moves down 4 px and loses 4 px of height, so its bottom edge
            // stays put: top y plus height width+4 ends where top y+4 plus height width ends.
            if (_mouseTouchHandler.IsMouseDownAndIntersecting)
            {
                pos = new Vector2(_position.X + HorizontalOffsetTransition, _position.Y + VerticalOffsetTransition + 4);
                backdrop = _active ? _backdropPressedActive : _backdropPressed;
                height = _width;
            }

            int PanelSlice = 10;

            PanelDrawer.DrawPanel(spriteBatch, PanelSlice, backdrop, pos, _width, height, color);
            var defaultColor = new Color(229, 229, 229); //default white - dark grey for active phase
            var activeColor = new Color(131, 135, 150); //default white - dark grey for active phase
            var textColor = _active ? activeColor : defaultColor;

            // Rough half-width of the label at 8 px per character; e.g. "12" gives 16, which
            // together with the later +width/2 places the text near the horizontal center.
            int textHalfWidth = Text.Length * 8;

            Vector2 textPos = new Vector2(pos.X - textHalfWidth, pos.Y - _font.MeasureString(Text).Y / 2f - 4);
            spriteBatch.DrawString(_font, Text, textPos + Vector2.One * _width / 2, textColor);
        }

        private bool ObjectNotInView()
        {
            Vector2 newPos = new Vector2(_position.X + HorizontalOffsetTransition, _position.Y + VerticalOffsetTransition);
            // Culls only once the top-left corner is more than one width beyond any screen edge.
            return newPos.Y >= Resolution.ScreenHeight + Width || newPos.Y <= 0 - Width || newPos.X <= 0 - Width || newPos.X >= Resolution.ScreenWidth + Width;
        }
    }
}
