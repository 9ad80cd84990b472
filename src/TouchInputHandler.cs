/*
 * Turns single-finger swipes into four direction events. Update must run every frame: it follows
 * only the first touch, records where it was pressed, and when it is released raises at most one
 * event.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace DrareVik.Sudoku.Shared {
    public class TouchInputHandler {
        public delegate void InputEvent();

        private readonly int _tolerance;
        private bool _isTouchDownPrev;
        private bool _isTouchDown;
        private Vector2 _touchDownPos;
        private Vector2 _touchUpPos;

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
            // Moved frames are skipped completely, so _isTouchDown stays true from the press frame
            // until the release frame.
            if (firstTouch.State == TouchLocationState.Moved) return;

            _isTouchDownPrev = _isTouchDown;

            // Divided by Resolution.Scale, so both positions and the tolerance are in the game's
            // scaled coordinates.
            Vector2 pos = new Vector2(firstTouch.Position.X, firstTouch.Position.Y) / Resolution.Scale;

            _isTouchDown = firstTouch.State == TouchLocationState.Pressed;

            if (_isTouchDownPrev && !_isTouchDown) {
                // Catch touchUpPos
                _touchUpPos = pos;
                float diffx = _touchUpPos.X - _touchDownPos.X;
                float diffy = _touchUpPos.Y - _touchDownPos.Y;
                // The larger axis wins, and ties go to the vertical branch. For example, a press
                // at (100,100) and release at (160,120) gives 60 against 20; 60 is above the
                // tolerance of 30, so it is a right swipe.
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

            if (!_isTouchDownPrev && _isTouchDown) // Touch 'down'.
                _touchDownPos = pos;

        }
    }
}
