/*
 * Runs a ten-page tutorial overlay for the sudoku screen. Each page pairs a block of text with a
 * list of cursor markers and, on some pages, live demo widgets: two panel buttons, a hint button,
 * a 3x3 demo block and twelve extra tiles. The constructor builds the layout and wires the next,
 * previous and exit handlers. The next and previous handlers also rewrite the demo tiles for the
 * page being entered. LoadContent must run before the first Draw because it fills the per-page
 * cursor lists. Two fade values drive the look: a whole-screen fade that restarts in Show, and a
 * page fade that restarts on every page change.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DrareVik.Sudoku.Shared.ScreenManagement
{
    public class TutePopUpScreen : GameScreen
    {
        private readonly MenuIconButton _nextButton;
        private readonly MenuIconButton _prevButton;
        private readonly MenuIconButton _exitButton;
        private Texture2D2 _backdrop;
        private Texture2D _transitionOverlay;
        public delegate void InputEvent();
        /// <summary>
        /// Each event starts with an empty handler, so raising it works even when nothing has
        /// subscribed.
        /// </summary>
        public event InputEvent OnYesClick = delegate { };
        public event InputEvent OnDoneClick = delegate { };
        public event InputEvent OnNoClick = delegate { };
        /// <summary>
        /// Whole-screen fade. It is set to MAX_TRANSITION_OFFSET in Show and decays to 0 in Update;
        /// opacity is (20 - offset) / 20, so 20 is invisible and 0 is fully shown.
        /// </summary>
        private float transitionOffset;
        /// <summary>
        /// Per-page fade on the same 0–20 scale. ResetTransition sets it back to 20 on every page
        /// change, and it only starts decaying once the screen fade is nearly done.
        /// </summary>
        private float pageTransitionOffset;
        private readonly InputHandler _ih;
        private Texture2D2 _cursor;
        /// <summary>
        /// Scale for both fades. The button handlers accept input only while the screen fade is
        /// below 10% of this value, which is 2.
        /// </summary>
        private float MAX_TRANSITION_OFFSET = 20;
        private int allOffset;
        /// <summary>
        /// Current page, 0 to 9. It indexes allMessagePrompts and allAssets in parallel.
        /// </summary>
        private int _messagesIndex;
        private TileActionButton _panelButton;
        private TileActionButton _panelButtonDraw;
        private readonly MenuIconButton _buttonHint;
        private int _tilePlusGap;
        private int _tilePlusGapStart;

        private List<string> messages = new List<string>()
        {
            "use  the  left", 
            "panel  to  select",
            "the  number  you", 
            "want  to  place", 
        };
        private List<string> messages2 = new List<string>()
        {
            "use  the  right", 
            "panel  to  enter", 
            "drawing  mode"
        };
        private List<string> messages3 = new List<string>()
        {
            "place  or  draw", 
            "on  a  tile  by",
            "tapping  on  the", 
            "empty  tile  slot", 
        };
        private List<string> messages4 = new List<string>()
        {
            "Tap  on  a  tile", 
            "to  highlight  all",
            "instances  of  that", 
            "number"
        };
        private List<string> messages5 = new List<string>()
        {
            "Tap  on  a  highlighted", 
            "tile  to  toggle", 
            "between  placing ", 
            "and  drawing  mode"
        };
        private List<string>  messages6 = new List<string>()
        {
            "Fill  the  entire", 
            "block  with  numbers", 
            "from  1-9", 
        };
        private List<string> messages7 = new List<string>()
        {
            "the  same  number ",
            "must  not  appear",
            "in  the  same:",
            "- block",
            "- row", 
            "- column" 
        };
        private List<string> messages8 = new List<string>()
        {
            "If  you  get  stuck",
            "use  a  hint", 
            "",
            "you  only  have  3",
            "each  game", 
        };
        private List<string> messages9 = new List<string>()
        {
            "You  earn  10  points",
            "for  each  completed",
            "tile  and  90  points",
            "for  each  completed",
            "row,  block  and  column",
            "",
            "these  points  are",
            "multiplied  by  a",
            "multiplier  that",
            "  decreases  by  1  every ",
            "30 seconds"
        };
        private List<string> messages10 = new List<string>()
        {
            "Fill  the  entire",
            "board  to  win",
            "",
            "good   luck!"
        };
        /// <summary>
        /// The order of the Add calls in the constructor fixes the page numbers that Update, Draw
        /// and the button handlers test against.
        /// </summary>
        private List<List<string>> allMessagePrompts = new List<List<string>>();

        private float buttonsInitialX;
        private float initialY;
        private float buttonsPadding;

        private SpriteFontWithLetterSpacing spriteFont;
        private SpriteFontWithLetterSpacing spriteFont2;

        /// <summary>
        /// Cursor markers for each page, parallel to allMessagePrompts. It must hold one entry per
        /// page, because Draw indexes it with _messagesIndex.
        /// </summary>
        private List<List<DrawAsset>> allAssets = new List<List<DrawAsset>>();

        /// <summary>
        /// One marker sprite. Its x is relative to the screen centre; Draw adds ScreenWidth / 2 and
        /// draws the texture centred on the point.
        /// </summary>
        public class DrawAsset
        {
            public Texture2D2 texture;
            public Vector2 position;
        }

        /// <summary>
        /// The 3x3 demo block, indexed [x, y] with x horizontal. It is filled from the input array
        /// below.
        /// </summary>
        private TileButton[,] _board = new TileButton [3, 3];
        /// <summary>
        /// Extra tiles that extend the block's middle column and middle row across the grid. They
        /// are updated and drawn only on page 6.
        /// </summary>
        private List<TileButton> _boardList = new List<TileButton>();

        private int _tileGap;
        private int _squareGap;
        /// <summary>
        /// N is the size of the full 9x9 grid. It is used only to centre the layout, so the demo
        /// block sits where the top-left block of a centred 9x9 board would be.
        /// </summary>
        private int N;

        public TutePopUpScreen(Game game, SpriteBatch spriteBatch) : base(game, spriteBatch)
        {
            transitionOffset = MAX_TRANSITION_OFFSET;
            pageTransitionOffset = transitionOffset;

            allMessagePrompts.Add(messages);
            allMessagePrompts.Add(messages2);
            allMessagePrompts.Add(messages3);
            allMessagePrompts.Add(messages4);
            allMessagePrompts.Add(messages5);
            allMessagePrompts.Add(messages6);
            allMessagePrompts.Add(messages7);
            allMessagePrompts.Add(messages8);
            allMessagePrompts.Add(messages9);
            allMessagePrompts.Add(messages10);

            _tilePlusGap = 70;
            // Vertical inset of the panel buttons above the screen bottom: 285 *
            // VerticalOffsetScale - 105. With scale 1 this is -((-180 - 105) + 105) = 180; with
            // scale 1.2 it is 237 after the int cast.
            _tilePlusGapStart = -(int)((-180 * Resolution.VerticalOffsetScale - (_tilePlusGap * 3) / 2f * Resolution.VerticalOffsetScale) +
                                       (_tilePlusGap * 3) / 2f);
            // The left panel button sits a quarter of the virtual width left of centre, moved back
            // another 70 px (half of two tile gaps). The draw-mode button on the right mirrors it.
            var panelButtonPos = new Vector2(Resolution.ScreenWidth / 2f - Resolution.VirtualWidth / 4f - (_tilePlusGap * 2) / 2f,
                Resolution.ScreenHeight - _tilePlusGapStart);
            _panelButton = new TileActionButton(panelButtonPos + new Vector2(0, 0), 1, 1, false);
            panelButtonPos = new Vector2(Resolution.ScreenWidth / 2f + Resolution.VirtualWidth / 4f - (_tilePlusGap * 2) / 2f,
                Resolution.ScreenHeight - _tilePlusGapStart);
            _panelButtonDraw = new TileActionButton(panelButtonPos + new Vector2(0, 0), 1, 1, true);

            // Anchor for the hint button, which is placed at buttonsInitialX + 94 + 2 * padding =
            // ScreenWidth / 2 - 125.94.
            buttonsInitialX = Resolution.ScreenWidth / 2f - 231.5f;
            initialY = Resolution.ScreenHeight / 2f - 366f + 150f - 150f * Resolution.VerticalOffsetScale;
            buttonsPadding = 5.78f;

            _buttonHint = new MenuIconButton(game, new Vector2(buttonsInitialX + 94 + buttonsPadding * 2, initialY),
                "hint3", 1f, "tile", "tile_pressed", "Audio/bong_001_s");

            N = 9;
            _squareGap = 10;
            _tileGap = 50;
            // Top-left tile origin of a centred 9x9 grid: the first and last origins are 8 * 50 +
            // 2 * 10 = 420 px apart, so x = ScreenWidth / 2 - 200 - 10. With scale 1, y = 110 +
            // 200 - 200 = 110.
            var initialAllBoardTilesPos = new Vector2(Resolution.ScreenWidth / 2f - (_tileGap * (N - 1)) / 2f - _squareGap,
                110 * Resolution.VerticalOffsetScale + (_tileGap * (N - 1)) / 2f * Resolution.VerticalOffsetScale -
                (_tileGap * (N - 1)) / 2f);

            // Starting digits for the demo block, indexed [x, y]. Cell (1, 1) holds 6, (2, 0)
            // holds 8, (2, 1) holds 9 and (1, 2) holds 3; all others are empty.
            int[,] input = new int[,]
            {
                { 0, 0, 0 }, { 0, 0, 0 }, { 0, 0, 0 }
            };
            input[1, 1] = 6;
            input[2, 0] = 8;
            input[2, 1] = 9;
            input[1, 2] = 3;

             for (int x = 0; x < _board.GetLength(0); x++)
            {
                for (int y = 0; y < _board.GetLength(1); y++)
                {
                    // (x - x % 3) / 3 is the block index through integer division, so each 3x3
                    // block adds 10 px. For example, x = 3 gives 150 + 10 = 160; inside this board
                    // x stays in 0–2, so the block term is 0.
                    _board[x, y] = new TileButton(
                        initialAllBoardTilesPos + new Vector2(_tileGap * x + (x - x % 3) / 3 * _squareGap,
                            _tileGap * y + (y - y % 3) / 3 * _squareGap),
                        x, y, input[x, y]);
                }
            }

            // Column tiles. Here y is the horizontal index (fixed at 1) and x runs 3 to 8 down the
            // screen, so the constructor receives (1, x). This adds six tiles below the middle
            // column of the block.
            for (int y = 1; y <= 1; y++)
            {
                for (int x = 3; x < N; x++)
                {
                    _boardList.Add(new TileButton(
                        initialAllBoardTilesPos + new Vector2(_tileGap * y + (y - y % 3) / 3 * _squareGap,
                            _tileGap * x + (x - x % 3) / 3 * _squareGap),
                        y, x, 0));

                }
            }
            // Row tiles at row 1, columns 3 to 8, adding six more for 12 in total. UpdatePos
            // repositions these by list index in this same loop order, so both loop pairs must
            // stay in step.
            for (int x = 3; x < N; x++)
            {
                for (int y = 1; y <= 1; y++)
                {
                    _boardList.Add(new TileButton(
                        initialAllBoardTilesPos + new Vector2(_tileGap * x + (x - x % 3) / 3 * _squareGap,
                            _tileGap * y + (y - y % 3) / 3 * _squareGap),
                        x, y, 0));

                }
            }

            _exitButton = new MenuIconButton(game, new Vector2(Resolution.ScreenWidth / 2f + 235, 30 + 90 * Resolution.VerticalOffsetScale - 90), "soundOn", 0f, "button_exit", "button_exit",
                SoundPaths.ButtonTutorialNextPrev);
            _exitButton.OnAction += () =>
            {
                // Presses are ignored while the screen is hidden or while the screen fade is 2 or
                // more. At 60 fps the fade falls 20 → 14 → 9.8 … and passes below 2 after 7
                // frames. ResetTransition touches only the page fade, so later page changes are
                // accepted at once.
                if (!Visible || !(Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)) return;
                OnDoneClick?.Invoke();
                ResetTransition();
            };

            var offset = 180;
            var yOffset = Resolution.ScreenHeight + 10 - 40 * Resolution.VerticalOffsetScale - 60 * Resolution.VerticalOffsetScale + 60;

            _nextButton = new MenuIconButton(game, new Vector2(Resolution.ScreenWidth / 2f + offset, yOffset), "soundOn", 0f, "button_next", "button_next", SoundPaths.ButtonTutorialNextPrev);
            // The handler advances the page first, then sets up the demo tiles for the page just
            // entered. Pages can be re-entered after going back, so tile state is set here on each
            // arrival.
            _nextButton.OnAction += () =>
            {
                if (!Visible || !(Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)) return;
                _messagesIndex++;
                // Arriving on page 2 places the four starting digits and redraws 2, 4 and 8 on
                // tile (0, 1). Each number is removed before it is drawn again.
                if (_messagesIndex == 2)
                {
                    _board[2, 0].PlaceTile(8, 0);
                    _board[1, 1].PlaceTile(6, 0);
                    _board[2, 1].PlaceTile(9, 0);
                    _board[1, 2].PlaceTile(3, 0);

                    _board[0, 1].RemoveDrawNumberIfExists(2, 8);
                    _board[0, 1].RemoveDrawNumberIfExists(4, 8);
                    _board[0, 1].RemoveDrawNumberIfExists(8, 8);
                    _board[0, 1].DrawNumber(2, 0);
                    _board[0, 1].DrawNumber(4, 0);
                    _board[0, 1].DrawNumber(8, 0);

                }

                // Page 3 changes the second argument for tile (2, 0) and for the drawn 8 on tile
                // (0, 1).
                if (_messagesIndex == 3)
                {
                    _board[2, 0].PlaceTile(8, 8);

                    _board[0, 1].RemoveDrawNumberIfExists(8, 8);
                    _board[0, 1].DrawNumber(8, 8);
                }

                // Page 5 clears the drawn numbers on (0, 1) and fills the rest of the block with
                // placed digits.
                if (_messagesIndex == 5)
                {
                    _board[0, 1].RemoveDrawNumberIfExists(2, 8);
                    _board[0, 1].RemoveDrawNumberIfExists(4, 8);
                    _board[0, 1].RemoveDrawNumberIfExists(8, 8);

                    _board[0, 0].PlaceTile(7, 0);
                    _board[1, 0].PlaceTile(2, 0);
                    _board[0, 1].PlaceTile(4, 0);
                    _board[0, 2].PlaceTile(1, 0);
                    _board[2, 2].PlaceTile(5, 0);

                    _board[2, 0].PlaceTile(8, 0);
                }

                // Page 6 places 0 in every tile except the centre, which gets 6 with second
                // argument 6.
                if (_messagesIndex == 6)
                {
                    _board[0, 0].PlaceTile(0, 3);
                    _board[1, 0].PlaceTile(0, 3);
                    _board[2, 0].PlaceTile(0, 3);

                    _board[0, 1].PlaceTile(0, 3);
                    _board[1, 1].PlaceTile(6, 6);
                    _board[2, 1].PlaceTile(0, 3);

                    _board[0, 2].PlaceTile(0, 3);
                    _board[1, 2].PlaceTile(0, 3);
                    _board[2, 2].PlaceTile(0, 3);
                }
                // Page 7 puts the centre tile back to 6 with second argument 0.
                if(_messagesIndex == 7)
                {
                    _board[1, 1].PlaceTile(6, 0);
                }
                // Stepping past page 9 makes the index equal Count (10), and OnDoneClick is
                // raised.
                if (_messagesIndex >= allMessagePrompts.Count)
                {
                    OnDoneClick?.Invoke();
                }
                // Replays the page fade for the new page.
                ResetTransition();
            };

            _prevButton = new MenuIconButton(game, new Vector2(Resolution.ScreenWidth / 2f - offset, yOffset), "soundOn", 0f, "button_prev", "button_prev",
                SoundPaths.ButtonTutorialNextPrev);
            _prevButton.OnAction += () =>
            {
                if (!Visible || !(Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)) return;
                // Going back from page 0 wraps to Count - 1, which is page 9.
                _messagesIndex--;
                if (_messagesIndex < 0)
                {
                    _messagesIndex = allMessagePrompts.Count - 1;
                }

                // Going back onto page 5 places all nine block digits with second argument 0.
                if (_messagesIndex == 5)
                {
                    _board[0, 0].PlaceTile(7, 0);
                    _board[1, 0].PlaceTile(2, 0);
                    _board[2, 0].PlaceTile(8, 0);
                    _board[0, 1].PlaceTile(4, 0);
                    _board[1, 1].PlaceTile(6, 0);
                    _board[2, 1].PlaceTile(9, 0);
                    _board[0, 2].PlaceTile(1, 0);
                    _board[1, 2].PlaceTile(3, 0);
                    _board[2, 2].PlaceTile(5, 0);
                }

                // Going back onto page 4 resets every block tile and redraws 2 and 4 with 0, and 8
                // with 8, on tile (0, 1).
                if (_messagesIndex == 4)
                {
                    _board[0, 0].PlaceTile(0, 3);
                    _board[1, 0].PlaceTile(0, 3);
                    _board[2, 0].PlaceTile(8, 8);

                    _board[0, 1].PlaceTile(0, 3);
                    _board[1, 1].PlaceTile(6, 3);
                    _board[2, 1].PlaceTile(9, 3);

                    _board[0, 2].PlaceTile(0, 3);
                    _board[1, 2].PlaceTile(3, 0);
                    _board[2, 2].PlaceTile(0, 3);

                    _board[0, 1].RemoveDrawNumberIfExists(2, 8);
                    _board[0, 1].RemoveDrawNumberIfExists(4, 8);
                    _board[0, 1].RemoveDrawNumberIfExists(8, 8);
                    _board[0, 1].DrawNumber(2, 0);
                    _board[0, 1].DrawNumber(4, 0);
                    _board[0, 1].DrawNumber(8, 8);
                }
                // Going back onto page 2 resets tile (2, 0) and the drawn 8 on tile (0, 1) to
                // second argument 0.
                if (_messagesIndex == 2)
                {
                    _board[2, 0].PlaceTile(8, 0);

                    _board[0, 1].RemoveDrawNumberIfExists(8, 0);
                    _board[0, 1].DrawNumber(8, 0);
                }
                ResetTransition();
            };

            _ih = new InputHandler();
        }

        /// <summary>
        /// Loads textures, fonts and widget content, then builds the per-page cursor lists. Draw
        /// needs these lists, so this must run before the first Draw.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            var contentManager = new ContentManager2(content);
            _backdrop = contentManager.Load<Texture2D2>("Assets/sudoku/panel_dark");
            _transitionOverlay = content.Load<Texture2D>("Assets/pixel8-black");
            _nextButton.LoadContent(content);
            _prevButton.LoadContent(content);
            _exitButton.LoadContent(content);
            spriteFont = new SpriteFontWithLetterSpacing("Kenney Future Narrow", 45, 400, 0.85f);
            spriteFont.LoadContent(content);

            spriteFont2 = new SpriteFontWithLetterSpacing("Kenney Future Narrow", 32, 400, 0.85f);
            spriteFont2.LoadContent(content);

            _panelButton.LoadContent(content);
            _panelButtonDraw.LoadContent(content);
            _buttonHint.LoadContent(content);
            for (int x = 0; x < _board.GetLength(0); x++)
            {
                for (int y0 = 0; y0 < _board.GetLength(1); y0++)
                {
                    _board[x, y0].LoadContent(content);
                }
            }

            foreach (var tile in _boardList)
            {
                tile.LoadContent(content);
            }

            _cursor = contentManager.Load<Texture2D2>("Assets/sudoku/cursor");

            // Every marker below uses a position relative to the screen centre plus 25 px on each
            // axis. Draw adds the half screen width and centres the sprite on that point.
            var assets1 = new List<DrawAsset>
            {
                new DrawAsset()
                {
                    texture = _cursor,
                    position = new Vector2(-Resolution.VirtualWidth / 4f - (_tilePlusGap * 2) / 2f,
                        
                                   Resolution.ScreenHeight - _tilePlusGapStart) + Vector2.One * 50 / 2f
                }
                };

            var assets2 = new List<DrawAsset>()
            {
                new DrawAsset()
                {
                    texture = _cursor,
                    position =  new Vector2(Resolution.VirtualWidth / 4f - (_tilePlusGap * 2) / 2f,
                        
                                   Resolution.ScreenHeight - _tilePlusGapStart) + Vector2.One * 50 / 2f
                }
            };

            // x1 and y pick the tile a marker points at, using the same block-offset formula as
            // the tiles. For example, x1 = 2, y = 0 gives an offset of (100, 0).
            int x1 = 0, y = 0;

            var assets3 = new List<DrawAsset>()
            {
                new DrawAsset()
                {
                    texture = _cursor,
                    position = new Vector2((-_tileGap * (N - 1)) / 2f - _squareGap,
                        110f * Resolution.VerticalOffsetScale +
                        (_tileGap * (N - 1)) / 2f * Resolution.VerticalOffsetScale -
                        (_tileGap * (N - 1)) / 2f) + new Vector2(_tileGap * x1 + (x1 - x1 % 3) / 3 * _squareGap,
                        _tileGap * y + (y - y % 3) / 3 * _squareGap) + Vector2.One * 50 / 2f
                }
            };

            x1 = 2;
            y = 0;
            var assets4 = new List<DrawAsset>()
            {
                new DrawAsset()
                {
                    texture = _cursor,
                    position = new Vector2((-_tileGap * (N - 1)) / 2f - _squareGap,
                                   110f * Resolution.VerticalOffsetScale +
                                   (_tileGap * (N - 1)) / 2f * Resolution.VerticalOffsetScale -
                                   (_tileGap * (N - 1)) / 2f) + new Vector2(_tileGap * x1 + (x1 - x1 % 3) / 3 * _squareGap,
                                   _tileGap * y + (y - y % 3) / 3 * _squareGap) + Vector2.One * 50 / 2f
                }
            };

            x1 = 2;
            y = 0;
            // Page 4's markers cover the left panel button, the right panel button and tile (2, 0)
            // at the same time.
            var assets5 = new List<DrawAsset>()
            {
                new DrawAsset()
                {
                    texture = _cursor,
                    position = new Vector2(-Resolution.VirtualWidth / 4f - (_tilePlusGap * 2) / 2f,
                        
                                   Resolution.ScreenHeight - _tilePlusGapStart) + Vector2.One * 50 / 2f
                },
                new DrawAsset()
                {
                    texture = _cursor,
                    position =  new Vector2(Resolution.VirtualWidth / 4f - (_tilePlusGap * 2) / 2f,
                        
                                   Resolution.ScreenHeight - _tilePlusGapStart) + Vector2.One * 50 / 2f
                },
                new DrawAsset()
                {
                    texture = _cursor,
                    position = new Vector2((-_tileGap * (N - 1)) / 2f - _squareGap,
                                   110f * Resolution.VerticalOffsetScale +
                                   (_tileGap * (N - 1)) / 2f * Resolution.VerticalOffsetScale -
                                   (_tileGap * (N - 1)) / 2f) + new Vector2(_tileGap * x1 + (x1 - x1 % 3) / 3 * _squareGap,
                                   _tileGap * y + (y - y % 3) / 3 * _squareGap) + Vector2.One * 50 / 2f
                }
            };

            // One empty list shared by pages 5, 6, 8 and 9, so adding to it would show markers on
            // all four pages.
            var noAssets = new List<DrawAsset>();
            // -231.5 is buttonsInitialX without the ScreenWidth / 2 term. Once Draw adds the half
            // width back, the marker lines up with the hint button, moved 25 px in from its
            // top-left.
            var x3 = -231.5f;

            var assets8 = new List<DrawAsset>()
            {
                new DrawAsset()
                {
                    texture = _cursor,
                    position = new Vector2(x3 + 94 + buttonsPadding * 2, initialY) + Vector2.One * 25
                }
            };

            // The add order must match the page order of allMessagePrompts: ten entries, with page
            // 7 holding the hint marker.
            allAssets.Add(assets1);
            allAssets.Add(assets2);
            allAssets.Add(assets3);
            allAssets.Add(assets4);
            allAssets.Add(assets5);
            allAssets.Add(noAssets);
            allAssets.Add(noAssets);
            allAssets.Add(assets8);
            allAssets.Add(noAssets);
            allAssets.Add(noAssets);

        }

        /// <summary>
        /// Recomputes the constructor's layout from the current Resolution values and moves the
        /// existing widgets and tiles. It also recolours the block from the saved glow colour. Show
        /// calls it, so each showing uses the current screen size.
        /// </summary>
        public void UpdatePos()
        {
            _tilePlusGap = 70;
            _tilePlusGapStart = -(int)((-180 * Resolution.VerticalOffsetScale - (_tilePlusGap * 3) / 2f * Resolution.VerticalOffsetScale) +
                                       (_tilePlusGap * 3) / 2f);
            var panelButtonPos = new Vector2(Resolution.ScreenWidth / 2f - Resolution.VirtualWidth / 4f - (_tilePlusGap * 2) / 2f,
                Resolution.ScreenHeight - _tilePlusGapStart);
            _panelButton.UpdatePos(panelButtonPos + new Vector2(0, 0));
            panelButtonPos = new Vector2(Resolution.ScreenWidth / 2f + Resolution.VirtualWidth / 4f - (_tilePlusGap * 2) / 2f,
                Resolution.ScreenHeight - _tilePlusGapStart);
            _panelButtonDraw.UpdatePos(panelButtonPos + new Vector2(0, 0));

            buttonsInitialX = Resolution.ScreenWidth / 2f - 231.5f;
            initialY = Resolution.ScreenHeight / 2f - 366f + 150f - 150f * Resolution.VerticalOffsetScale;
            buttonsPadding = 5.78f;

            _buttonHint.UpdatePos( new Vector2(buttonsInitialX + 94 + buttonsPadding * 2, initialY));

            var offset = 180;
            var yOffset = Resolution.ScreenHeight + 10 - 40 * Resolution.VerticalOffsetScale - 60 * Resolution.VerticalOffsetScale + 60;


            _nextButton.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f + offset, yOffset));
            _prevButton.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f - offset, yOffset));
            _exitButton.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f + 235, 30 + 90 * Resolution.VerticalOffsetScale - 90));

            N = 9;
            _squareGap = 10;
            _tileGap = 50;
            var initialAllBoardTilesPos = new Vector2(Resolution.ScreenWidth / 2f - (_tileGap * (N - 1)) / 2f - _squareGap,
                110 * Resolution.VerticalOffsetScale + (_tileGap * (N - 1)) / 2f * Resolution.VerticalOffsetScale -
                (_tileGap * (N - 1)) / 2f);

            int[,] input = new int[,]
            {
                { 0, 0, 0 }, { 0, 0, 0 }, { 0, 0, 0 }
            };
            input[1, 1] = 6;
            input[2, 0] = 8;
            input[2, 1] = 9;
            input[1, 2] = 3;

            for (int x = 0; x < _board.GetLength(0); x++)
            {
                for (int y = 0; y < _board.GetLength(1); y++)
                {
                    _board[x, y].Position = initialAllBoardTilesPos + new Vector2(_tileGap * x + (x - x % 3) / 3 * _squareGap,
                            _tileGap * y + (y - y % 3) / 3 * _squareGap);
                    // Applies the glow colour stored in the save file to each block tile.
                    _board[x, y].ColoriseIndex((int)GameSaveFileInstance.GameSave.GlowColour);
                }
            }

            // i walks _boardList in the same order the constructor filled it: six column tiles,
            // then six row tiles.
            int i = 0;
            for (int y = 1; y <= 1; y++)
            {
                for (int x = 3; x < N; x++)
                {
                    _boardList[i].Position = initialAllBoardTilesPos+ new Vector2(_tileGap * y + (y - y % 3) / 3 * _squareGap,
                        _tileGap * x + (x - x % 3) / 3 * _squareGap);
                    i++;
                }
            }
            for (int x = 3; x < N; x++)
            {
                for (int y = 1; y <= 1; y++)
                {
                    _boardList[i].Position = initialAllBoardTilesPos + new Vector2(_tileGap * x + (x - x % 3) / 3 * _squareGap,
                        _tileGap * y + (y - y % 3) / 3 * _squareGap);
                    i++;
                }
            }
        }
        
        public override void Show()
        {
            // Layout is refreshed before the fades and page reset, so the first frame after
            // showing draws at current positions.
            UpdatePos();
            transitionOffset = MAX_TRANSITION_OFFSET;
            pageTransitionOffset = MAX_TRANSITION_OFFSET;
            // Show returns to page 0 and resets both fades. The demo tiles keep whatever state the
            // handlers last gave them.
            _messagesIndex = 0;
            base.Show();
        }

        /// <summary>
        /// Restarts only the page fade. The screen fade and the input guard are left as they are.
        /// </summary>
        public void ResetTransition()
        {

            pageTransitionOffset = MAX_TRANSITION_OFFSET;
        }
        public override void Update(GameTime gameTime)
        {
            _ih.Update();
            // Elapsed time in 60 fps frames, so one frame at 60 fps is 1.0.
            var deltaSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds * 60f;

            // Each frame subtracts 6 * offset / 20, so the offset is multiplied by 0.7 per 60 fps
            // frame. A step of about 3.33 frames (around 55 ms) or longer would overshoot, and
            // Math.Max clamps the result to 0.
            transitionOffset = Math.Max(transitionOffset - (6 * deltaSeconds) * (transitionOffset / MAX_TRANSITION_OFFSET), 0);
            // The page fade waits until the screen fade is at most 1. That takes 9 frames at 60
            // fps (20 * 0.7^9 ≈ 0.81).
            if (transitionOffset <= 1)
            {
                pageTransitionOffset = Math.Max(pageTransitionOffset - (6 * deltaSeconds) * (pageTransitionOffset / MAX_TRANSITION_OFFSET), 0);
            }
            _nextButton.Update(gameTime);
            _exitButton.Update(gameTime);

            // The previous button is neither updated nor drawn on page 0.
            if(_messagesIndex != 0) _prevButton.Update(gameTime);

            // The panel buttons are live on pages 0 and 1 respectively, and both on page 4. The
            // hint button is live only on page 7.
            if (_messagesIndex == 0 || _messagesIndex == 4) _panelButton.Update(gameTime);
            if (_messagesIndex == 1 || _messagesIndex == 4) _panelButtonDraw.Update(gameTime);

            if(_messagesIndex == 7) _buttonHint.Update(gameTime);

            // The demo block updates on pages 2 to 7, and the extra row and column tiles only on
            // page 6.
            if (_messagesIndex == 2 || _messagesIndex == 3 || _messagesIndex == 4 || _messagesIndex == 5 || _messagesIndex == 6 || _messagesIndex == 7)
            {
                for (int x = 0; x < _board.GetLength(0); x++)
                {
                    for (int y = 0; y < _board.GetLength(1); y++)
                    {
                        _board[x, y].Update(gameTime);
                    }
                }
            }

            if (_messagesIndex == 6)
            {
                foreach (var tile in _boardList)
                {
                    tile.Update(gameTime);
                }
            }

            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            // Opacity rises from 0 at offset 20 to 1 at offset 0; for example, offset 5 gives
            // 0.75.
            var transitionColor = Color.White * ((MAX_TRANSITION_OFFSET - transitionOffset) / MAX_TRANSITION_OFFSET);
            var pageTransitionColor = Color.White * ((MAX_TRANSITION_OFFSET - pageTransitionOffset) / MAX_TRANSITION_OFFSET);

            // A single source pixel is scaled to cover the whole screen plus one pixel. It dims
            // the screen behind to at most 75% black.
            spriteBatch.Draw(_transitionOverlay, new Vector2(0, 0), new Rectangle(0, 0, 1, 1), transitionColor * 0.75f, 0f,
                            Vector2.Zero,
                            new Vector2(Resolution.ScreenWidth, Resolution.ScreenHeight) + Vector2.One, SpriteEffects.None, 0);

            // The navigation buttons sit up to 10 px off (half the screen fade) and settle as it
            // reaches 0.
            _nextButton.VerticalOffsetTransition = transitionOffset * 0.5f;
            _prevButton.VerticalOffsetTransition = transitionOffset * 0.5f;
            _exitButton.VerticalOffsetTransition = transitionOffset * 0.5f;

            // The navigation buttons and the text use the page fade; the demo widgets and markers
            // use the screen fade.
            _nextButton.Draw(spriteBatch, pageTransitionColor);
            _exitButton.Draw(spriteBatch, pageTransitionColor);

            if (_messagesIndex != 0) _prevButton.Draw(spriteBatch, pageTransitionColor);
            // The text block starts 10 px lower and slides into place as the page fade reaches 0.
            var textPos = new Vector2(Resolution.ScreenWidth / 2f + 5, Resolution.ScreenHeight / 2f - allOffset + pageTransitionOffset * 0.5f);
            DrawText(spriteBatch, textPos, allMessagePrompts[_messagesIndex], pageTransitionColor);

            if (_messagesIndex == 0 || _messagesIndex == 4) _panelButton.Draw(spriteBatch, transitionColor);
            if (_messagesIndex == 1 || _messagesIndex == 4) _panelButtonDraw.Draw(spriteBatch, transitionColor);

            if (_messagesIndex == 7) _buttonHint.Draw(spriteBatch, transitionColor);


            // The demo block is drawn on pages 2 to 6.
            if (_messagesIndex == 2 || _messagesIndex == 3 || _messagesIndex == 4 || _messagesIndex == 5 || _messagesIndex == 6)
            {
                for (int x = 0; x < _board.GetLength(0); x++)
                {
                    for (int y = 0; y < _board.GetLength(1); y++)
                    {
                        _board[x, y].Draw(spriteBatch, transitionColor);
                    }
                }
            }

            if (_messagesIndex == 6)
            {
                foreach (var tile in _boardList)
                {
                    tile.Draw(spriteBatch, transitionColor);
                }
            }

            // Markers are offset by half the screen width and drawn with the texture centre as
            // origin.
            foreach (var asset in allAssets[_messagesIndex])
            {
                spriteBatch.Draw(asset.texture, asset.position + new Vector2(Resolution.ScreenWidth / 2f, 0),
                            null,
                            transitionColor,
                            0f, new Vector2(asset.texture.Texture.Width/2f, asset.texture.Texture.Height/2f), 1f,
                            SpriteEffects.None, depth: 0);
            }

            var col = new Color(233, 224, 199) * ((MAX_TRANSITION_OFFSET - transitionOffset) / MAX_TRANSITION_OFFSET);
            // 1-based page label, for example "3/10" on index 2, centred horizontally near the
            // top.
            var str = (_messagesIndex + 1) + "/" + allMessagePrompts.Count;
            spriteFont.DrawString(spriteBatch, str,
                    new Vector2(Resolution.ScreenWidth / 2f - spriteFont.MeasureString(str).X/2f, 
                        -spriteFont.MeasureString(str).Y + 60 * Resolution.VerticalOffsetScale + 60 * Resolution.VerticalOffsetScale - 60), 
                    col, 0f, new Vector2(0, 0), 1f,
                    SpriteEffects.None, depth: 0);


            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws a backdrop panel sized to the page's lines, then the lines centred inside it. The
        /// panel uses the colour passed in; the text uses a cream colour faded by the page fade.
        /// </summary>
        private void DrawText(SpriteBatch spriteBatch, Vector2 textPos, List<string> messages, Color color)
        {
            var offset = 40;
            Color col = new Color(233, 224, 199) * ((MAX_TRANSITION_OFFSET - pageTransitionOffset) / MAX_TRANSITION_OFFSET);
            var panelSliceSize = 70;
            // The longest line is the one with the most characters, not the widest when measured.
            // The strict > keeps the first line on a tie.
            var longestString = "";
            foreach (var line in messages)
            {
                if (line.Length > longestString.Length)
                {
                    longestString = line;
                }
            }

            // Panel width is the measured width of that line plus 40 px.
            var width = spriteFont2.MeasureString(longestString).X + 40;
            // Empty strings still count as lines. For example, the 11-line scoring page gives 40 *
            // 12 = 480 px.
            var height = offset * (messages.Count + 1);

            int panelShiftX = 0;

            // Page 6 moves both the panel and its text 65 px right.
            if (_messagesIndex == 6) panelShiftX = 65;

            // textPos becomes the panel's top edge, so the panel is centred vertically on the
            // given point.
            textPos = new Vector2(textPos.X, textPos.Y - height / 2f);
            var panelPos = new Vector2(Resolution.ScreenWidth / 2f - width / 2f + panelShiftX, textPos.Y);
            PanelDrawer.DrawPanel(spriteBatch, panelSliceSize, _backdrop, panelPos, width, height, color);

            var j = 0;
            foreach (var line in messages)
            {
                // Each line is centred horizontally on textPos.X and vertically on its own row.
                // Rows are 40 px apart, starting one row (40 px) below the panel's top.
                var v = new Vector2(-spriteFont2.MeasureString(line).X / 2f, -spriteFont2.MeasureString(line).Y / 2f + (offset * j));
                spriteFont2.DrawString(spriteBatch, line,
                    textPos + v + new Vector2(panelShiftX, offset),
                    col, 0f, new Vector2(0, 0), 1f,
                    SpriteEffects.None, depth: 0);
                j++;
            }
        }
    }
}
