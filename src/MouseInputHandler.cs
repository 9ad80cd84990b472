/*
 * Detects swipe gestures made with the left mouse button and raises one directional event for each
 * completed drag. The position is recorded when the button goes down and compared with the
 * position where it comes up. Both positions are scaled by Resolution.Scale into layout
 * coordinates. Update must be called every frame, because a press and release that both fall
 * between two calls are never seen.
 */
namespace DrareVik.Sudoku.Shared
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Input.Touch;

    public class MouseInputHandler
    {
        /// <summary>
        /// Minimum travel along the dominant axis, in scaled units, before a drag counts as a
        /// swipe.
        /// </summary>
        private readonly int _tolerance;

        private bool _isLeftMouseButtonDownPrev;
        private bool _isLeftMouseButtonDown;

        private Vector2 _mouseDownPos;
        private Vector2 _mouseUpPos;

        public MouseInputHandler(int tolerance = 30)
        {
            _tolerance = tolerance;
        }

        public delegate void InputEvent();
        public event InputEvent MoveLeftTrigger = () => { };
        public event InputEvent MoveRightTrigger = () => { };
        public event InputEvent MoveUpTrigger = () => { };
        public event InputEvent MoveDownTrigger = () => { };

        public void Update()
        {

            // The previous button state is copied before the new one is read, so the comparisons
            // below see this frame's transition.
            _isLeftMouseButtonDownPrev = _isLeftMouseButtonDown;
            var mouseState = Mouse.GetState();

            var mousePos = new Vector2(mouseState.Position.X, mouseState.Position.Y) / Resolution.Scale;
            _isLeftMouseButtonDown = mouseState.LeftButton == ButtonState.Pressed;
            if (_isLeftMouseButtonDownPrev && !_isLeftMouseButtonDown)
            {
                // mouse up
                _mouseUpPos = mousePos;
                var deltaX = _mouseUpPos.X - _mouseDownPos.X;
                var deltaY = _mouseUpPos.Y - _mouseDownPos.Y;
                // The axis with more travel decides the direction, and equal travel falls to the
                // vertical branch. For example, pressing at (100,100) and releasing at (150,120)
                // gives 50 against 20. Since 50 also exceeds 30, MoveRightTrigger fires.
                if (Math.Abs(deltaX) > Math.Abs(deltaY))
                {
                    // left/right movement 
                    if (Math.Abs(deltaX) > _tolerance)
                    {
                        if (deltaX > 0)
                        {
                            // right
                            MoveRightTrigger();
                        }
                        else
                        {
                            // left
                            MoveLeftTrigger();
                        }
                    }
                }
                else
                {
                    // up/down movement
                    if (Math.Abs(deltaY) > _tolerance)
                    {
                        // Screen Y grows downward, so a positive deltaY is a downward swipe.
                        if (deltaY > 0)
                        {
                            // down
                            MoveDownTrigger();
                        }
                        else
                        {
                            // up
                            MoveUpTrigger();
                        }
                    }
                }
            }

            if (!_isLeftMouseButtonDownPrev && _isLeftMouseButtonDown)
            {
                // mouse down
                _mouseDownPos = mousePos;
            }

        }
    }
}
