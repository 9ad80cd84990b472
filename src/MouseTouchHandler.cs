/*
 * Turns mouse and touch input into click events for one rectangle supplied on each Update. Mouse
 * and touch are tracked separately, each with current and previous states. A click fires on
 * release only if the press began inside the rectangle and the pointer is still inside when
 * released. Sliding onto a button that is already held, or releasing outside it, does nothing.
 * Dragging out while held and coming back in before releasing still counts.
 * IsMouseDownAndIntersecting reports the same condition while the button is held, for drawing a
 * pressed look.
 */
namespace DrareVik.Sudoku.Shared
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Input.Touch;

    public class MouseTouchHandler
    {
        public bool IsMouseDownAndIntersecting
        {
            get
            {
                return (_intersectingMouse && _isMouseInitiallyClickInBounds && _isLeftMouseButtonDown) || (_intersectingTouch && _isTouchInitiallyClickInBounds && _isTouchDown);
            }
        }

        private bool _intersectingMouse;
        private bool _intersectingMousePrev;
        private bool _isLeftMouseButtonDown;
        private bool _isLeftMouseButtonDownPrev;
        private bool _isMouseInitiallyClickInBounds;

        private bool _intersectingTouch;
        private bool _intersectingTouchPrev;
        private bool _isTouchDown;
        private bool _isTouchDownPrev;
        private bool _isTouchInitiallyClickInBounds;

        private Vector2 _position;
        private float _width;
        private float _height;

        public delegate void InputEvent();
        public event InputEvent Clicked = () => { };

        /// <summary>
        /// pos is the rectangle's top-left corner in scaled coordinates. It is taken afresh on each
        /// call, so the owner can move the rectangle.
        /// </summary>
        public void Update(Vector2 pos, float width, float height)
        {

            _position = pos;
            _width = width;
            _height = height;

            UpdateMouseState();
            UpdateTouchState();

            if (_intersectingMouse && _isLeftMouseButtonDownPrev && !_isLeftMouseButtonDown && _isMouseInitiallyClickInBounds)
            {
                Clicked();
                // Clearing the flag means one release gives one click, and a new press inside is
                // needed to set it again.
                _isMouseInitiallyClickInBounds = false;
            }
            if (_intersectingTouch && _isTouchDownPrev && !_isTouchDown && _isTouchInitiallyClickInBounds)
            {
                Clicked();
                _isTouchInitiallyClickInBounds = false;
            }
        }

        private void UpdateTouchState()
        {
            _isTouchDownPrev = _isTouchDown;

            var touchCollection = TouchPanel2.GetState();

            // Only the first touch is examined, because of the break below, and a Moved touch
            // leaves the down state unchanged. When there are no touches, _isTouchDown keeps its
            // last value and the intersection is not recomputed.
            foreach (var touch in touchCollection)
            {
                switch (touch.State)
                {
                    case TouchLocationState.Pressed:
                        _isTouchDown = true;
                        break;

                    case TouchLocationState.Released:
                        _isTouchDown = false;
                        break;

                    case TouchLocationState.Moved:
                        break;
                }

                CheckTouchIntersect(touch);
                break;
            }


        }

        private void CheckTouchIntersect(TouchLocation touch)
        {
            var posRect = _position;
            var touchPos = new Vector2(touch.Position.X, touch.Position.Y) / Resolution.Scale;

            _intersectingTouchPrev = _intersectingTouch;
            // Half-open bounds: a point at X + width falls outside, so two buttons placed edge to
            // edge never both claim the same point.
            _intersectingTouch = (touchPos.X >= posRect.X &&
                     touchPos.X < posRect.X + _width &&
                     touchPos.Y >= posRect.Y &&
                     touchPos.Y < posRect.Y + _height);

            if (!_intersectingTouchPrev && _intersectingTouch)
            {
                if (_isTouchDown && !_isTouchInitiallyClickInBounds)
                {
                    // if the left button it pressed down already when the mouse enters then don't set the initial click to true, leave it like that
                    _isTouchInitiallyClickInBounds = false;
                }
            }

            // Letting go outside the rectangle cancels a pending press. While the press is still
            // held outside, the flag survives, so coming back before release keeps the click.
            if (!_intersectingTouch && !_isTouchDown)
            {
                _isTouchInitiallyClickInBounds = false;
            }

            // set initial click at the beginning
            if (_intersectingTouch && !_isTouchDownPrev && _isTouchDown)
            {
                _isTouchInitiallyClickInBounds = true;
            }
        }

        private void UpdateMouseState()
        {
            // Saved before the new state is read, because the click test in Update compares the
            // two.
            _isLeftMouseButtonDownPrev = _isLeftMouseButtonDown;

            var posRect = _position;
            var mouseState = Mouse.GetState();
            // Dividing by Resolution.Scale maps window pixels into the same layout space as the
            // rectangle.
            var mousePos = new Vector2(mouseState.Position.X, mouseState.Position.Y) / Resolution.Scale;


            _intersectingMousePrev = _intersectingMouse;
            _intersectingMouse = (mousePos.X >= posRect.X &&
                                         mousePos.X < posRect.X + _width &&
                                         mousePos.Y >= posRect.Y &&
                                         mousePos.Y < posRect.Y + _height);
            _isLeftMouseButtonDown = mouseState.LeftButton == ButtonState.Pressed;

            if (!_intersectingMousePrev && _intersectingMouse)
            {
                if (_isLeftMouseButtonDown && !_isMouseInitiallyClickInBounds)
                {
                    // if the left button it pressed down already when the mouse enters then don't set the initial click to true, leave it like that
                    _isMouseInitiallyClickInBounds = false;
                }
            }

            if (!_intersectingMouse && !_isLeftMouseButtonDown)
            {
                _isMouseInitiallyClickInBounds = false;
            }

            // set initial click at the beginning
            if (_intersectingMouse && !_isLeftMouseButtonDownPrev && _isLeftMouseButtonDown)
            {
                _isMouseInitiallyClickInBounds = true;
            }

        }
    }
}
