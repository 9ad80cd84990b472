/*
 * Holds the current screen and runs a two-phase fade between screens. A brown overlay fades in
 * over the old screen, the screen is swapped once it is fully covered, and then the overlay fades
 * out over the new one. TransitionTo only arms the fade: UpdateTransition moves the timer on and
 * does the swap, and Draw reads the same timer. PrevActiveScreen keeps the screen that sits under
 * a popup.
 */
using System;
using DrareVik.Sudoku.Shared.ScreenManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrareVik.Sudoku.Shared.ScreenManagement {
    class ActiveScreenHandler {
        /// <summary>
        /// Length of each fade phase in 60-per-second ticks. UpdateTransition subtracts elapsed
        /// seconds times 60, so 15 is about 0.25 s per phase.
        /// </summary>
        private readonly float TTLMAX = 15;
        private Texture2D _transitionOverlay;
        public bool isTransitioning;
        private float TTL;
        private GameScreen transitionScreen;
        private bool secondTransitionPhase;
        private BackgroundFloatingBlocks _backgroundFloatingBlocks;
        public GameScreen ActiveScreen { get; set; }
        private bool _alsoHidePrevScreen;

        public GameScreen PrevActiveScreen { get; set; }

        /// <summary>
        /// Starts in the second phase with a full timer, so the first screen appears as the overlay
        /// fades out instead of cutting straight in.
        /// </summary>
        public ActiveScreenHandler(ContentManager content, GameScreen activeScreen) {
            TTL = TTLMAX;
            isTransitioning = true;
            secondTransitionPhase = true;

            _backgroundFloatingBlocks = new BackgroundFloatingBlocks();
            _backgroundFloatingBlocks.LoadContent(content);

            _transitionOverlay = content.Load<Texture2D>("Assets/pixel8-brown");
            this.ActiveScreen = activeScreen;
            ActiveScreen.Show();
        }

        public void UpdateTransition(GameTime gameTime) {
            _backgroundFloatingBlocks.Update(gameTime);
            if (!isTransitioning) return;

            // When the second phase ends, the transition stops. When the first phase ends, the
            // screen is covered, so the swap happens here and the timer restarts for the fade-out.
            if (TTL <= 0 && secondTransitionPhase) {
                secondTransitionPhase = false;
                isTransitioning = false;
            } else if (TTL <= 0) {
                secondTransitionPhase = true;
                TTL = TTLMAX;
                ToggleScreen(transitionScreen);
            }

            TTL -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
        }

        private void ToggleScreen(GameScreen screen) {
            // Set when leaving a popup: the popup is hidden and the screen under it is restored,
            // so that screen is hidden as well before the new one is shown.
            if (_alsoHidePrevScreen) {
                ActiveScreen.Hide();
                ActiveScreen = PrevActiveScreen;
            }
            ActiveScreen.Hide();
            ActiveScreen = screen;
            ActiveScreen.Show();
        }

        public void ToggleTo(GameScreen screen) {
            ToggleScreen(screen);
        }

        public void TransitionTo(GameScreen screen, bool alsoHidePrevScreen = false) {
            // A request made while a fade is running is dropped, not queued.
            if (isTransitioning) return;
            _alsoHidePrevScreen = alsoHidePrevScreen;
            TTL = TTLMAX;
            isTransitioning = true;
            transitionScreen = screen;
        }

        public void Draw(SpriteBatch _spriteBatch) {
            float val;
            // In the second phase the alpha is TTL/TTLMAX and falls from 1 to 0. In the first
            // phase it is (TTLMAX-TTL)/TTLMAX and rises from 0 to 1. For example, at TTL 5 the
            // opacity is 10/15 in the first phase and 5/15 in the second.
            if (isTransitioning && secondTransitionPhase) {
                val = TTLMAX - (TTLMAX - TTL);
            } else {
                val = TTLMAX - TTL;
            }
            if (isTransitioning) {
                // A 1x1 source pixel is stretched to the screen size plus one, so the overlay
                // covers the whole screen.
                _spriteBatch.Draw(_transitionOverlay, new Vector2(0, 0), new Rectangle(0, 0, 1, 1), Color.White * (val / TTLMAX), 0, Vector2.Zero, new Vector2(Resolution.ScreenWidth, Resolution.ScreenHeight) + Vector2.One, SpriteEffects.None, 0);
            }
        }

        public void TransitionToPopup(GameScreen popupScreen) {
            // The screen underneath is disabled but not hidden, and is kept in PrevActiveScreen so
            // TransitionFromPopup can return to it.
            PrevActiveScreen = ActiveScreen;
            ActiveScreen.Enabled = false;
            ActiveScreen = popupScreen;
            ActiveScreen.Show();
        }

        public void TransitionFromPopup(GameScreen gameScreen) {
            TransitionTo(gameScreen, true);
        }

        /// <summary>
        /// Switches back at once with no fade, and relies on PrevActiveScreen having been set by
        /// TransitionToPopup.
        /// </summary>
        public void TransitionFromPopup(Boolean showAfterPopup = false) {
            ActiveScreen.Hide();
            ActiveScreen = PrevActiveScreen;
            if (showAfterPopup)
                ActiveScreen.ShowAfterPopup();
            else
                ActiveScreen.Show();
        }
    }
}
