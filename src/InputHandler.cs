/*
 * Turns keyboard polling into game actions through a table that maps each action to a key and can
 * be rebound. Each poll compares the current keyboard snapshot with the previous one, so a press
 * counts only on the frame a key goes from up to down. Update raises a press event for every bound
 * action, plus hold and release events for MovementJump. Alternatively, UpdateBefore,
 * PollActionPressed and UpdateAfter let a caller query actions between taking a snapshot and
 * storing it. Update already stores the snapshot as previous, so a PollActionPressed call made
 * after it in the same frame returns false.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace DrareVik.Sudoku.Shared
{
    public class InputHandler
    {
        private KeyboardState _keyboardStateCurrent;
        private KeyboardState _keyboardStatePrevious;

        public enum InputActions
        {
            Back,
            Escape,
            Enter,
            Space,
            ToggleFullScreen,
            MovementJump,
            Left,
            Right,
            Up,
            Down

        }

        /// <summary>
        /// Each action maps to one key. Several actions may share a key, and then a single press
        /// fires each of them.
        /// </summary>
        private Dictionary<InputActions, Keys> _keyboardBindings;

        public delegate void InputEvent();
        /// <summary>
        /// Every event starts with an empty handler, so raising it needs no null check even when
        /// nothing has subscribed.
        /// </summary>
        public event InputEvent OnJumpHold = () => { };
        public event InputEvent OnJumpRelease = () => { };
        public event InputEvent OnJumpPress = () => { };
        public event InputEvent OnLeftPress = () => { };
        public event InputEvent OnRightPress = () => { };
        public event InputEvent OnUpPress = () => { };
        public event InputEvent OnDownPress = () => { };
        public event InputEvent OnEnterPress = () => { };
        public event InputEvent OnSpacePress = () => { };
        public event InputEvent OnBackPress = () => { };
        public event InputEvent OnEscapePress = () => { };

        public event InputEvent OnToggleFullScreen = () => { };
        public InputHandler()
        {
            // Seeding the previous state means keys already held when the handler is built are not
            // reported as presses on the first poll.
            _keyboardStatePrevious = Keyboard.GetState();
            ResetBindings();
        }

        private void PollKeyboard()
        {
            _keyboardStateCurrent = Keyboard.GetState();

            foreach (KeyValuePair<InputActions, Keys> kvp in _keyboardBindings)
            {
                // Each binding is tested for three transitions. Up to down raises that action's
                // press event. Held and released raise events only for MovementJump, and other
                // actions ignore them.
                if (_keyboardStateCurrent.IsKeyDown(kvp.Value) && _keyboardStatePrevious.IsKeyUp(kvp.Value))
                {
                    switch (kvp.Key)
                    {
                        case InputActions.ToggleFullScreen:
                            OnToggleFullScreen();
                            break;

                        case InputActions.MovementJump:
                            OnJumpPress();
                            break;
                        case InputActions.Left:
                            OnLeftPress();
                            break;
                        case InputActions.Right:
                            OnRightPress();
                            break;
                        case InputActions.Up:
                            OnUpPress();
                            break;
                        case InputActions.Down:
                            OnDownPress();
                            break;
                        case InputActions.Enter:
                            OnEnterPress();
                            break;
                        case InputActions.Space:
                            OnSpacePress();
                            break;
                        case InputActions.Back:
                            OnBackPress();
                            break;
                        case InputActions.Escape:
                            OnEscapePress();
                            break;
                        default:
                            break;
                    }
                }
                else if (_keyboardStateCurrent.IsKeyDown(kvp.Value) && _keyboardStatePrevious.IsKeyDown(kvp.Value))
                {
                    if (kvp.Key == InputActions.MovementJump)
                    {
                        OnJumpHold();
                    }

                }
                else if (_keyboardStateCurrent.IsKeyUp(kvp.Value) && _keyboardStatePrevious.IsKeyDown(kvp.Value))
                {
                    if (kvp.Key == InputActions.MovementJump)
                    {
                        OnJumpRelease();
                    }
                }
            }

            // Must run after the loop so the next call treats this frame as previous. Without it,
            // a held key would count as pressed on every frame.
            _keyboardStatePrevious = _keyboardStateCurrent;
        }

        public bool PollActionPressed(InputActions action)
        {

            return PollActionPressedKeyboard(action);
        }

        /// <summary>
        /// Returns false for an action with no binding. The table is only replaced by
        /// ResetBindings, which binds all ten actions, or edited in place by ChangeBinding, so
        /// every action stays bound.
        /// </summary>
        private bool PollActionPressedKeyboard(InputActions action)
        {
            if (!_keyboardBindings.ContainsKey(action))
            {
                return false;
            }
            if (_keyboardStateCurrent.IsKeyDown(_keyboardBindings[action]) && _keyboardStatePrevious.IsKeyUp(_keyboardBindings[action]))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Call this before PollActionPressed each frame, and call UpdateAfter once all queries are
        /// done. Without UpdateAfter the previous state never moves on, so a held key keeps
        /// reporting as pressed.
        /// </summary>
        public void UpdateBefore()
        {
            _keyboardStateCurrent = Keyboard.GetState();
        }

        public void UpdateAfter()
        {
            _keyboardStatePrevious = _keyboardStateCurrent;
        }

        public void Update()
        {
            PollKeyboard();
        }

        public void ResetBindings()
        {
            // Replaces the whole table and throws away every change made through ChangeBinding. F1
            // toggles full screen and P drives the jump events.
            _keyboardBindings = new Dictionary<InputActions, Keys>
            {
                {InputActions.Back, Keys.Back},
                {InputActions.Escape, Keys.Escape},
                {InputActions.Enter, Keys.Enter},
                {InputActions.Space, Keys.Space},
                {InputActions.ToggleFullScreen, Keys.F1},
                {InputActions.MovementJump, Keys.P},
                {InputActions.Left, Keys.Left},
                {InputActions.Right, Keys.Right},
                {InputActions.Up, Keys.Up},
                {InputActions.Down, Keys.Down}
            };
        }

        /// <summary>
        /// An action that is absent from the table is ignored rather than added.
        /// </summary>
        public void ChangeBinding(InputActions inputAction, Keys key)
        {

            if (_keyboardBindings.ContainsKey(inputAction))
            {
                _keyboardBindings[inputAction] = key;
            }

        }

        /// <summary>
        /// Entries are applied in order, so if the list names the same action twice, the later key
        /// wins.
        /// </summary>
        public void ChangeBinding(List<KeyValuePair<InputActions, Keys>> list)
        {
            foreach (var action in list)
            {
                if (_keyboardBindings.ContainsKey(action.Key))
                {
                    _keyboardBindings[action.Key] = action.Value;
                }
            }
        }

        /// <summary>
        /// Static and independent of the stored snapshots: it reads the keyboard afresh and reports
        /// a held key on every call, not only on its first frame. Keys are scanned in
        /// Enum.GetValues order, which sorts by value, so when several keys are held the
        /// lowest-valued one is returned. Keys.None means nothing is down.
        /// </summary>
        public static Keys IsAnyKeyPressed()
        {
            var state = Keyboard.GetState();
            var values = Enum.GetValues(typeof(Keys));
            Keys retKey = Keys.None;
            foreach (var keyObj in values)
            {
                Keys key = (Keys)keyObj;
                if (key != Keys.None)
                {
                    if (state.IsKeyDown(key))
                    {
                        retKey = key;
                        break;
                    }
                }
            }
            return retKey;
        }
    }
}
