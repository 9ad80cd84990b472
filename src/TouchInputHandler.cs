using System;
using Microsoft.Xna.Framework.Input.Touch;

namespace DrareVik.Sudoku.Shared {
    public class TouchInputHandler {
        public delegate void InputEvent();

        private readonly int _tolerance;
        private bool _isLeftMouseButtonDownPrev;
        private bool _isLeftMouseButtonDown;
        private Microsoft.Xna.Framework.Vector2 _mouseDownPos;
        private Microsoft.Xna.Framework.Vector2 _mouseUpPos;

        public event InputEvent MoveLeftTrigger = delegate {};
        public event InputEvent MoveRightTrigger = delegate {};
        public event InputEvent MoveUpTrigger = delegate {};
        public event InputEvent MoveDownTrigger = delegate {};

        public TouchInputHandler(int tolerance = 30) {
            _tolerance = tolerance;
        }

        public void Update() {
            TouchCollection state = TouchPanel2.GetState();
            if (state.Count == 0) return;

            TouchLocation firstTouch = state[0];
            if (firstTouch.State == TouchLocationState.Moved) return;

            _isLeftMouseButtonDownPrev = _isLeftMouseButtonDown;

            Microsoft.Xna.Framework.Vector2 pos = new Microsoft.Xna.Framework.Vector2(firstTouch.Position.X, firstTouch.Position.Y) / Resolution.Scale;

            _isLeftMouseButtonDown = firstTouch.State == TouchLocationState.Pressed;

            if (_isLeftMouseButtonDownPrev && !_isLeftMouseButtonDown) {
                // Catch mouseUpPos
                _mouseUpPos = pos;
                float diffx = _mouseUpPos.X - _mouseDownPos.X;
                float diffy = _mouseUpPos.Y - _mouseDownPos.Y;
                if (Math.Abs(diffx) > Math.Abs(diffy)) {
                    if (Math.Abs(diffx) > _tolerance) {
                        if (diffx > 0) MoveRightTrigger();
                        else MoveLeftTrigger();
                    }
                }
                else {
                    if (Math.Abs(diffy) > _tolerance) {
                        if (diffy > 0) MoveDownTrigger();
                        else MoveUpTrigger();
                    }
                }
            }

            if (!_isLeftMouseButtonDownPrev && _isLeftMouseButtonDown) // Mouse 'down'.
                _mouseDownPos = pos;

        }
    }
}
