/*
 * Runs one Sudoku play screen. It builds a 9x9 grid of tile buttons from a puzzle's board, plus
 * two 3x3 keypads: the left one places numbers and the right one writes notes. It also tracks
 * time, score, mistakes and hints. The call order matters: the constructor builds the keypads,
 * SetBoard resets state, LoadContent builds the grid and loads assets, and only then may Update,
 * Draw or any selection method run. A placement goes TilePressed → StartPlaceAnimation → Update,
 * which moves a flying tile until it arrives → PlaceTileCorrectly or a mistake. Every move is
 * appended to a history list; Solve replays that list from the starting board, and SaveGame writes
 * progress into the shared save object.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using DrareVik.Sudoku.Shared.Generator;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Math = System.Math;


namespace DrareVik.Sudoku.Shared.Level
{
    public class Board
    {
        // Internal logic
        private SpriteFont spriteFont;
        /// <summary>
        /// Floating text prompts such as "+5" or "+250". They are updated each frame, pruned once
        /// destroyed, and drawn last so they sit above everything else.
        /// </summary>
        private readonly List<DisplayableObject> _messages = new List<DisplayableObject>();

        private SudokuPuzzle _sudokuPuzzle;

        /// <summary>
        /// Counts of filled tiles per column, per row and per 3x3 square. A square's index is
        /// column/3 + (row/3)*3, so column 4, row 7 falls in square 1 + 2*3 = 7. A count reaching 9
        /// awards a completion bonus and its ripple animation.
        /// </summary>
        private int[] _columns = new int[9];
        private int[] _rows = new int[9];
        private int[] _squares = new int[9];


        /// <summary>
        /// Values LoadContent uses to build the tiles. This is the current board in normal play and
        /// the starting board in solving mode.
        /// </summary>
        public int[,] boardToLoadFrom; 

        /// <summary>
        /// The nine tile textures, indexed by value minus one, used for the flying and falling tile
        /// sprites. SetBoard empties the list and LoadContent refills it, so it holds nine entries
        /// after each load.
        /// </summary>
        private List<Texture2D2> _tileTextures = new List<Texture2D2>();

        /// <summary>
        /// A position of -100 on both axes keeps the sprite off screen while no flight is running.
        /// </summary>
        private Vector2 animationTilePos = Vector2.One * -100;
        private Vector2 destinationTilePos = Vector2.One * -100;

        /// <summary>
        /// The place keypad (left) and the note keypad (right). Each button carries a value from 1
        /// to 9 in reading order.
        /// </summary>
        private readonly List<TileActionButton> _placeButtons = new List<TileActionButton>();
        private readonly List<TileActionButton> _drawButtons = new List<TileActionButton>();

        /// <summary>
        /// The number of tiles on the board for each value. Empty tiles are counted too, under key
        /// 0, because every tile goes through IncrementPlacedTileNumber at load. Once a value
        /// reaches 9, its place button is neither updated nor drawn.
        /// </summary>
        private Dictionary<int, int> _placedNumbers = new Dictionary<int, int>();

        /// <summary>
        /// Indexed [column, row]: the first index moves the tile horizontally and the second moves
        /// it vertically, as the positions built in LoadContent show.
        /// </summary>
        private TileButton[,] _board;

        /// <summary>
        /// Filled-tile total. When it reaches 81 the game is ended and the end animations start.
        /// </summary>
        private int _tilesOnBoard = 0;
        private bool _levelComplete = false;

        private int _tileTextureWidth = 90;

        private SoundEffect _successSound;

        private Song _puzzleCompleteSong;
        private SoundEffect _puzzleCompleteSound;

        private Texture2D2 _separatorTexture, _cursorTexture, _wrongTexture, _correctTexture;

        /// <summary>
        /// State of the single in-flight placement. A second placement is refused while
        /// placeAnimationActive is true, and placedCorrectly is decided at launch rather than on
        /// arrival.
        /// </summary>
        private int animationTileValueIndex = 0;
        private bool placeAnimationActive = false;
        private bool placedCorrectly = false;

        private SoundEffect _incorrectSound, _correctSound, _correctSound2, _correctSound3;

        /// <summary>
        /// True when the selected number is written as a note; false when it is placed as a tile.
        /// Which keypad was used last decides the value.
        /// </summary>
        bool DrawingMode = true;

        /// <summary>
        /// selectedNumber 0 means nothing is selected. destinationNumber keeps the value being
        /// flown so it survives later selection changes. highlightedNumber is the value whose tiles
        /// are lit.
        /// </summary>
        int selectedNumber = 0;
        int destinationNumber = 0;
        int highlightedNumber = 0;

        Vector2 _cursorPos = Vector2.One * -100;


        /// <summary>
        /// Starts as an empty handler so that invoking it never fails for lack of subscribers. It
        /// receives the difficulty as an int.
        /// </summary>
        public event InputEventWithInt OnLevelComplete = (int c) => { };
        public delegate void InputEventWithInt(int i);

        Vector2 _boardTilesCenterPos;
        int _squareGap, _tileGap;

        Vector2 _animationVelocity;

        private Texture2D2 _iconTime, _iconScore, _innerPanelTime, _innerPanelScore, _innerPanelMistakes, _mistakeRed, _mistakeBlack;

        /// <summary>
        /// Seconds until the next automatic save. Update counts it down during play, and each
        /// SaveGame resets it to 5, so saves happen at least every five seconds.
        /// </summary>
        private float saveCoolDown = 0, MaxSaveCoolDown = 5;

        /// <summary>
        /// Elapsed play time in seconds. The cap of 5999 keeps the mm:ss display within two minute
        /// digits: 5999 / 60 = 99 and 5999 % 60 = 59, shown as 99:59.
        /// </summary>
        private float time = 0, MaxTime = 5999;
        private int score = 0;
        private int mistakes = 0, MaxMistakes = 199;
        public int Hints { get; set; } = 3;

        private int _tilePlusGap;
        private int _tilePlusGapStart;

        /// <summary>
        /// Frame-based delay, counted down at 60 units per second, before the puzzle-complete sound
        /// plays. It runs for 80 frames after the last tile lands.
        /// </summary>
        private float TTLsfx = 0, MaxTTLsfx = 80;
        private bool _playPuzzleCompleteSound = false;

        public bool GameEnded { get; set; } = false;

        /// <summary>
        /// End-of-game sparkle timers in frames. Sparkles begin 10 frames after completion, fire
        /// every 15 frames, and stop after 330 frames.
        /// </summary>
        private float TTLForSparkleEnd = 0, maxTTLForSparkleEnd = 330;
        private float TTLForNextSparkle = 0, maxTTLForNextSparkle = 15;
        private float TTLForSparkleStart = 0, maxTTLForSparkleStart = 10;

        private ContentManager _content;

        /// <summary>
        /// Replay pacing in frames: 0.25 s * 60 = 15 frames between history steps, halved when the
        /// next step is a note.
        /// </summary>
        private float TTL = 0;
        private float maxTTL = 0.25f * 60;

        public bool SolvingMode { get; set; } = false;
        /// <summary>
        /// Position of the next entry to replay in historyToReplay.
        /// </summary>
        private int historyIndex = 0;

        /// <summary>
        /// Each entry holds four characters: selected number, column, row, and "P" for place or "D"
        /// for note. For example, "537P" places 5 at column 3, row 7. Decoding reads each character
        /// as one digit.
        /// </summary>
        List<string> historyStored = new List<string>();

        List<string> historyToReplay = new List<string>();

        private List<SpriteAnimation> spriteAnimations;


        private SpriteFontWithLetterSpacing font, mistakesFont;

        /// <summary>
        /// Scoring. A plain placement is worth 10. Each completed column, row or square adds 90
        /// instead. The total is multiplied by a difficulty start value that drops by one for every
        /// 30 seconds played.
        /// </summary>
        private readonly int BaseScore = 10;
        private readonly int ScoreMultiplierTTL = 30;

        private int StartingScoreMultiplierEasy = 20;
        private int StartingScoreMultiplierMedium = 35;
        private int StartingScoreMultiplierHard = 49;


        /// <summary>
        /// Copies saved stats from the puzzle and builds both keypads. The tile grid does not exist
        /// until LoadContent runs, so no selection method may be called before then.
        /// </summary>
        public Board(SudokuPuzzle sudokuPuzzle)
        {
            this._sudokuPuzzle = sudokuPuzzle;
            boardToLoadFrom = _sudokuPuzzle.CurrentBoard;

            time = _sudokuPuzzle.Time;
            score = _sudokuPuzzle.Score;
            mistakes = _sudokuPuzzle.Mistakes;
            Hints = _sudokuPuzzle.HintsLeft;

            _cursorPos = Vector2.One * -100;
            _tilePlusGap = 70;
            // Distance of the keypads' top row from the screen bottom. With VerticalOffsetScale 1,
            // this is -((-180) - 105 + 105) = 180 px. Other scales shift it by 105 px per unit of
            // scale difference.
            _tilePlusGapStart = -(int)((-180) * Resolution.VerticalOffsetScale - (_tilePlusGap * 3 / 2f) * Resolution.VerticalOffsetScale + _tilePlusGap * 3 / 2f);

            // Top-left button of the place keypad, a quarter of the virtual width left of centre
            // and moved back by one gap.
            var _pos = new Vector2(
                Resolution.ScreenWidth / 2f - Resolution.VirtualWidth / 4f - _tilePlusGap * 2 / 2,
                Resolution.ScreenHeight - _tilePlusGapStart
            );

            // Button i sits at column i % 3 and row i / 3 of a 70 px grid. Value 5 (i = 4), for
            // example, lands one step right and one step down.
            for (int i = 0; i < 9; i++)
            {
                var _button = new TileActionButton(
                    centerPos: _pos + new Vector2((_tilePlusGap) * (i % 3), (_tilePlusGap) * (i / 3)),
                    tileValue: i + 1
                );

                // Keypad presses are ignored during history replay and after the game ends, so
                // only the replay code changes the selection then.
                _button.OnActionWithTileValue += (int TileValue) =>
                {
                    if (!SolvingMode && !GameEnded)
                        SelectPlaceTile(TileValue);
                };

                _placeButtons.Add(_button);
            }

            // The note keypad mirrors the place keypad a quarter of the virtual width right of
            // centre.
            _pos = new Vector2(
                Resolution.ScreenWidth / 2f + Resolution.VirtualWidth / 4f - _tilePlusGap * 2 / 2,
                Resolution.ScreenHeight - _tilePlusGapStart
            );

            for (int i = 0; i < 9; i++)
            {
                var _button = new TileActionButton(
                    centerPos: _pos + new Vector2((_tilePlusGap) * (i % 3), (_tilePlusGap) * (i / 3)),
                    tileValue: i + 1,
                    iconScale: 1,
                    drawTile: true
                );

                _button.OnActionWithTileValue += (int TileValue) =>
                {
                    if (!SolvingMode && !GameEnded)
                        SelectDrawTile(TileValue);
                };

                _drawButtons.Add(_button);
            }
        }


        /// <summary>
        /// Selects a value on the place keypad and lights every tile of that value. A value with
        /// all nine tiles down cannot be placed. In note mode it is ignored; in place mode it
        /// clears the selection.
        /// </summary>
        public void SelectPlaceTile(int number)
        {
            if (_placedNumbers.ContainsKey(number) && _placedNumbers[number] >= 9)
            {
                if (DrawingMode)
                {
                    return;
                }

                selectedNumber = 0;
                _cursorPos = Vector2.One * -100;
                return;
            }


            // Pressing the selected place button again deselects it and unlights the grid. Callers
            // that want a selection to stick must avoid re-selecting the current value while in
            // place mode.
            if (selectedNumber == number && !DrawingMode)
            {
                selectedNumber = 0;
                _cursorPos = Vector2.One * -100;


                for (int i = 0; i < _board.GetLength(0); i++)
                {
                    for (int j = 0; j < _board.GetLength(1); j++)
                    {
                        _board[i, j].Disable();
                    }
                }

                return;
            }


            // The cursor lands over the chosen place button, moved 25 px down and right from the
            // button's grid point. For value 5 this is the keypad origin + (70, 70) + (25, 25).
            _cursorPos = new Vector2(
                            Resolution.ScreenWidth / 2f - Resolution.VirtualWidth / 4f - _tilePlusGap * 2 / 2,
                                       Resolution.ScreenHeight - _tilePlusGapStart)
                        + new Vector2((_tilePlusGap) * ((number - 1) % 3), (_tilePlusGap) * ((number - 1) / 3))
                        + Vector2.One * 25;

            selectedNumber = number;
            // Choosing from this keypad switches to place mode. TilePressed then launches a flying
            // tile instead of writing a note.
            DrawingMode = false;


            highlightedNumber = selectedNumber;

            for (int i = 0; i < _board.GetLength(0); i++)
            {
                for (int j = 0; j < _board.GetLength(1); j++)
                {
                    _board[i, j].Pressed(selectedNumber);
                }
            }
        }


        /// <summary>
        /// Note-keypad counterpart of SelectPlaceTile. It has no nine-placed check, so completed
        /// values can still be selected here. The end-of-game sparkle relies on this to light any
        /// value.
        /// </summary>
        public void SelectDrawTile(int number)
        {
            // Pressing the selected note button again deselects it and unlights every tile.
            if (selectedNumber == number && DrawingMode)
            {
                selectedNumber = 0;
                _cursorPos = Vector2.One * -100;

                for (int i = 0; i < _board.GetLength(0); i++)
                {
                    for (int j = 0; j < _board.GetLength(1); j++)
                    {
                        _board[i, j].Disable();
                    }
                }

                return;
            }

            // The same cursor placement as the place keypad, measured from the note keypad's
            // origin.
            _cursorPos = new Vector2(
                            Resolution.ScreenWidth / 2f + Resolution.VirtualWidth / 4f - _tilePlusGap * 2 / 2,
                                       Resolution.ScreenHeight - _tilePlusGapStart)
                        + new Vector2((_tilePlusGap) * ((number - 1) % 3), (_tilePlusGap) * ((number - 1) / 3))
                        + Vector2.One * 25;

            selectedNumber = number;
            DrawingMode = true;

            highlightedNumber = selectedNumber;

            for (int i = 0; i < _board.GetLength(0); i++)
            {
                for (int j = 0; j < _board.GetLength(1); j++)
                {
                    _board[i, j].Pressed(selectedNumber);
                }
            }
        }


        /// <summary>
        /// Spends a hint and adds 5 seconds. It then places the solution value on a randomly chosen
        /// empty tile through the normal placement path, so the hint flies, scores and records
        /// history like a player move. It does nothing while a tile is already in flight.
        /// </summary>
        public void Hint()
        {
            if (placeAnimationActive)
            {
                return;
            }

            Hints--;

            time = Math.Min(MaxTime, time +  5);
            AddMessage(
                "+5",
                new Vector2(Resolution.ScreenWidth / 2f + 31f, Resolution.ScreenHeight / 2f - 366 + 150 - 150 * Resolution.VerticalOffsetScale),
                new Color(213, 77, 77)
            );


            Random random = new Random();
            // r is drawn from 0 to the number of empty tiles minus one. The scan below counts
            // empty tiles down to the r-th one: with three empty tiles and r = 1, the second empty
            // tile in column-major order is chosen.
            int r = random.Next(0, 81 - _tilesOnBoard);

            for (int i = 0; i < _board.GetLength(0); i++)
            {
                for (int j = 0; j < _board.GetLength(1); j++)
                {
                    if (_board[i, j].TileValue == 0)
                    {
                        if (r == 0)
                        {
                            // The place keypad is selected unless that value is already selected
                            // in place mode. Selecting it again there would toggle the selection
                            // off and the flight would not start.
                            if (selectedNumber != _sudokuPuzzle.Solution[i, j] || DrawingMode)
                            {
                                SelectPlaceTile(_sudokuPuzzle.Solution[i, j]);
                            }
                            
                            // Passing 0 as the tile value marks the tile as empty. With a value
                            // selected in place mode, this starts the flight to (i, j), and the
                            // move is correct because the value comes from the solution.
                            TilePressed(0, i, j);

                            return;
                        }
                        r--;
                    }
                }
            }
        }
        

        /// <summary>
        /// Rebuilds the board from the puzzle's starting layout in solving mode, then reloads
        /// content so the grid is recreated. Update then replays the stored history step by step.
        /// It uses the content manager kept by the first LoadContent call, so that call must have
        /// happened first.
        /// </summary>
        public void Solve()
        {
            SetBoard(_sudokuPuzzle, useSolvingMode: true);
            LoadContent(_content);
        }


        /// <summary>
        /// Resets selection, counters, messages and stats from the given puzzle without touching
        /// the tile grid. LoadContent must follow to build tiles from boardToLoadFrom and refill
        /// the lists emptied here.
        /// </summary>
        public void SetBoard(SudokuPuzzle sudokuPuzzle, bool useSolvingMode = false)
        {
            this.selectedNumber = 0;
            this.destinationNumber = 0;
            this._placedNumbers = new Dictionary<int, int>();

            this._sudokuPuzzle = sudokuPuzzle;
            boardToLoadFrom = _sudokuPuzzle.CurrentBoard;
            _messages.Clear();

            time =  _sudokuPuzzle.Time;
            score = _sudokuPuzzle.Score;
            mistakes = _sudokuPuzzle.Mistakes;
            Hints = _sudokuPuzzle.HintsLeft;

            // A copy of the puzzle's history, so later moves append to this board's list rather
            // than to the puzzle's own.
            historyStored = new List<string>(_sudokuPuzzle.History);

            SolvingMode = false;
            // Solving mode starts from the untouched starting board and queues the recorded moves
            // for replay from the first one.
            if (useSolvingMode)
            {
                historyIndex = 0;
                SolvingMode = true;
                historyToReplay = new List<string>(_sudokuPuzzle.History);

                boardToLoadFrom = _sudokuPuzzle.StartingBoard;
            }

            // Counters restart at zero because LoadContent recounts them from the tiles it
            // creates.
            for (int i = 0; i < 9; i++)
            {
                _columns[i] = 0;
                _rows[i] = 0;
                _squares[i] = 0;
            }

            _tilesOnBoard = 0;

            _levelComplete = false;
            GameEnded = false;

            // New lists rather than Clear. Textures are added again by LoadContent, and a fresh
            // animation list drops any leftover sprites.
            _tileTextures = new List<Texture2D2>();
            spriteAnimations = new List<SpriteAnimation>();
        }

        /// <summary>
        /// Loads sounds, textures and fonts and builds the 9x9 tile grid from boardToLoadFrom.
        /// While doing so it recounts rows, columns, squares and per-value totals, restores saved
        /// notes outside solving mode, and repositions both keypads. Texture2D2 assets go through a
        /// ContentManager2 wrapper; sounds, songs and the plain font use the manager passed in.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            var content2 = new ContentManager2(content);
            // The first manager passed in is kept for Solve and for the text prompts created later
            // by AddMessage.
            if (_content == null)
            {
                _content = content;
            }

            _successSound = content.Load<SoundEffect>(SoundPaths.LevelComplete);

            // The completion song and sound are optional and are loaded only when their paths are
            // set. Later uses check the same paths before playing.
            if (SoundPaths.PuzzleComplete != null)
            {
                _puzzleCompleteSong = content.Load<Song>(SoundPaths.PuzzleComplete);
            }

            if (SoundPaths.PuzzleCompleteSound != null)
            {
                _puzzleCompleteSound = content.Load<SoundEffect>(SoundPaths.PuzzleCompleteSound);
            }


            for (var index = 0; index < 9; index++)
            {
                // Tile textures are named largePanel1 to largePanel9 and stored at indexes 0 to 8,
                // matching value minus one.
                Texture2D2 _texture = content2.Load<Texture2D2>(string.Format("Assets/sudoku/largePanel{0}", index + 1));

                _tileTextures.Add(_texture);
            }



            int n = _sudokuPuzzle.N;


            _squareGap = 10;
            _tileGap = 50;

            // Position of the top-left tile, chosen so the grid is centred horizontally. With n =
            // 9, X = centre - 200 - 10. The last column sits at +50*8 + 2*10 = 420, so the grid
            // spans -210 to +210 around the centre. Y is 110 when VerticalOffsetScale is 1 and
            // shifts by 310 px per unit of scale difference.
            _boardTilesCenterPos = new Vector2(
                Resolution.ScreenWidth / 2f
                - _tileGap * (n - 1) / 2
                - _squareGap, 

                110 * Resolution.VerticalOffsetScale
                + _tileGap * (n - 1) / 2 * Resolution.VerticalOffsetScale
                - _tileGap * (n - 1) / 2 
                );

            var random = new Random();

            _board = new TileButton[_sudokuPuzzle.N, _sudokuPuzzle.N];

            for (int i = 0; i < _board.GetLength(0); i++)
            {
                for (int j = 0; j < _board.GetLength(1); j++)
                {
                    // Each tile steps 50 px per index, plus a 10 px gap after every third tile.
                    // Index 4, for example, sits at 200 + 10 = 210.
                    _board[i, j] = new TileButton(
                        centerPos: _boardTilesCenterPos + new Vector2(_tileGap * i + ((i - i % 3) / 3) * _squareGap, _tileGap * j + ((j - j % 3) / 3) * _squareGap),
                        x: i,
                        y: j,
                        tileValue: boardToLoadFrom[i, j]
                    );

                    _board[i, j].LoadContent(content);

                    // Tile presses are ignored during replay and after the game ends. Replay calls
                    // TilePressed directly instead.
                    _board[i, j].OnActionWithParams += (int TileValue, int _x, int _y) =>
                    {
                        if (!SolvingMode && !GameEnded)
                            TilePressed(TileValue, _x, _y);
                    };

                    // Runs for empty tiles too, so key 0 counts empty cells. If a value already
                    // has nine tiles on the board, this also clears the selection.
                    IncrementPlacedTileNumber(_board[i, j].TileValue);

                    if (_board[i, j].TileValue != 0)
                    {
                        _columns[i]++;
                        _rows[j]++;
                        _squares[i / 3 + (j / 3) * 3]++;

                        _tilesOnBoard++;
                    }
                }
            }


            // Notes come back only in normal play, because solving mode replays note moves from
            // history. Each saved note string holds one digit per note, parsed character by
            // character, and is drawn with no highlight.
            if (!SolvingMode)
            {
                for (int i = 0; i < _board.GetLength(0); i++)
                {
                    for (int j = 0; j < _board.GetLength(1); j++)
                    {
                        if (_sudokuPuzzle.CurrentDrawBoard[i, j] != null)
                        {
                            for (int w = 0; w < _sudokuPuzzle.CurrentDrawBoard[i, j].Length; w++)
                            {
                                var tile = _board[i, j];
                                var d = _sudokuPuzzle.CurrentDrawBoard[i, j][w];
                                tile.DrawNumber(int.Parse(d.ToString()), 0);
                            }
                        }
                    }
                }
            }

            // The keypad layout is recomputed with the constructor's formula so a reload picks up
            // current Resolution values.
            _tilePlusGap = 70;
            _tilePlusGapStart = -(int)((-180) * Resolution.VerticalOffsetScale - (_tilePlusGap * 3 / 2f) * Resolution.VerticalOffsetScale + _tilePlusGap * 3 / 2f);

            var _pos = new Vector2(
                Resolution.ScreenWidth / 2f - Resolution.VirtualWidth / 4f - _tilePlusGap * 2 / 2,
                Resolution.ScreenHeight - _tilePlusGapStart
            );

            for (int i = 0; i < 9; i++)
            {
                _placeButtons[i].UpdatePos(
                    _pos + new Vector2((_tilePlusGap) * (i % 3), (_tilePlusGap) * (i / 3))
                );
            }

            _pos = new Vector2(
                Resolution.ScreenWidth / 2f + Resolution.VirtualWidth / 4f - _tilePlusGap * 2 / 2,
                Resolution.ScreenHeight - _tilePlusGapStart
            );

            for (int i = 0; i < 9; i++)
            {
                _drawButtons[i].UpdatePos(
                    _pos + new Vector2((_tilePlusGap) * (i % 3), (_tilePlusGap) * (i / 3))
                );
            }

            foreach (var _button in _placeButtons)
            {
                _button.LoadContent(content);
            }

            foreach (var _button in _drawButtons)
            {
                _button.LoadContent(content);
            }

            
            // Feedback sounds for a wrong placement, a plain correct one, a completion and the
            // final tile.
            _incorrectSound = content.Load<SoundEffect>(SoundPaths.Wrong);
            _correctSound = content.Load<SoundEffect>(SoundPaths.Correct);
            _correctSound2 = content.Load<SoundEffect>(SoundPaths.Correct2);
            _correctSound3 = content.Load<SoundEffect>(SoundPaths.Correct3);


            _cursorTexture = content2.Load<Texture2D2>("Assets/sudoku/cursor");
            _wrongTexture = content2.Load<Texture2D2>("Assets/sudoku/wrong");
            _correctTexture = content2.Load<Texture2D2>("Assets/sudoku/correct");

            _separatorTexture = content2.Load<Texture2D2>("Assets/sudoku/separator");

            _iconTime = content2.Load<Texture2D2>("Assets/icons/time");
            _iconScore = content2.Load<Texture2D2>("Assets/icons/star");

            _innerPanelTime = content2.Load<Texture2D2>("Assets/sudoku/inner_panel_time");
            _innerPanelScore = content2.Load<Texture2D2>("Assets/sudoku/inner_panel_score");
            _innerPanelMistakes = content2.Load<Texture2D2>("Assets/sudoku/inner_panel_mistakes");

            _mistakeRed = content2.Load<Texture2D2>("Assets/sudoku/mistake_red");
            _mistakeBlack = content2.Load<Texture2D2>("Assets/sudoku/mistake_black");

            spriteFont = content.Load<SpriteFont>("File");

            // The same font settings serve the HUD numbers and the mistakes counter, as separate
            // instances.
            font = new SpriteFontWithLetterSpacing("Kenney Future Narrow", 27, 400, 0.8f);
            font.LoadContent(content);

            mistakesFont = new SpriteFontWithLetterSpacing("Kenney Future Narrow", 27, 400, 0.8f);
            mistakesFont.LoadContent(content);

        }

        /// <summary>
        /// Handles a press on tile (x, y) with that tile's current value, 0 meaning empty. In place
        /// mode it launches a flying tile onto an empty tile. In note mode it writes the selected
        /// note. On a filled tile it lights every tile of that value and moves the keypad selection
        /// to it.
        /// </summary>
        public void TilePressed(int tileValue, int x, int y)
        {

            // Only presses on empty tiles, outside a flight and outside replay, are recorded. This
            // keeps the replay list free of its own steps. The entry uses the selection and mode
            // as they are before this press is handled.
            if (_board[x, y].TileValue == 0 && !placeAnimationActive && !SolvingMode)
            {
                
                var type = "P"; if (DrawingMode) type = "D";

                historyStored.Add(selectedNumber.ToString() + x.ToString() + y.ToString() + type);
            }


            // In place mode a selected value dropped on an empty tile becomes a flight. Returning
            // here leaves the highlight unchanged until the tile lands.
            if (!DrawingMode && selectedNumber != 0 && _board[x, y].TileValue == 0)
            {
                if (placeAnimationActive) return;

                StartPlaceAnimation(x, y);
                return;
            }

            // The earlier highlight is kept so the code can detect a second press on a tile of the
            // value already lit.
            int prevHighlightedNumber = highlightedNumber;

            // In place mode any press, even on an empty tile, moves the highlight. In note mode
            // only a filled tile does, so writing notes keeps the current highlight.
            if (!DrawingMode || tileValue != 0)
            {
                highlightedNumber = tileValue;
            }

            // Writes the selected note into the empty tile, passing the highlight so the note can
            // be drawn to match, and saves at once outside replay.
            if (DrawingMode && selectedNumber != 0 && tileValue == 0)
            {
                _board[x, y].DrawNumber(selectedNumber, highlightedNumber);

                if (!SolvingMode)
                    SaveGame();
            }

            // Lights every tile holding the pressed value. The keypad choice depends on the
            // highlight: an unchanged highlight sends the selection to the other keypad, and a new
            // one keeps the current mode's keypad. DrawingMode is read again for each tile.
            if (tileValue != 0)
            {
                for (int i = 0; i < _board.GetLength(0); i++)
                {
                    for (int j = 0; j < _board.GetLength(1); j++)
                    {
                        
                        _board[i, j].Pressed(tileValue);

                        if (highlightedNumber == prevHighlightedNumber)
                            if (DrawingMode)
                            {
                                SelectPlaceTile(tileValue);
                            }
                            else
                            {
                                SelectDrawTile(tileValue);
                            }
                        else
                        {
                            if (DrawingMode)
                            {
                                SelectDrawTile(tileValue);
                            }
                            else
                            {
                                SelectPlaceTile(tileValue);
                            }
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Each sound helper plays only when sound is enabled in Options.
        /// </summary>
        public void PlayIncorrectSound()
        {
            if (Options.Sound)
                _incorrectSound.Play();
        }

        public void PlayCorrectSound()
        {
            if (Options.Sound)
                _correctSound.Play();
        }

        public void PlayCorrectSound2()
        {
            if (Options.Sound)
                _correctSound2.Play();
        }

        public void PlayCorrectSound3()
        {
            if (Options.Sound)
                _correctSound3.Play();
        }

        private int _prevX, _prevY;


        /// <summary>
        /// Prepares a flying tile from the cursor to tile (x, y). Correctness is judged now against
        /// the puzzle's solution. Update moves the sprite and, on arrival, places the tile or
        /// counts a mistake using the stored coordinates.
        /// </summary>
        private void StartPlaceAnimation(int x, int y)
        {
            _prevX = x;
            _prevY = y;

            placedCorrectly = _sudokuPuzzle.Solution[x, y] == selectedNumber;

            placeAnimationActive = true;

            destinationTilePos = _board[x, y].Position;
            destinationNumber = selectedNumber;
            animationTileValueIndex = selectedNumber - 1;
            // The flight starts 20 px up and left of the cursor, which is itself 25 px off the
            // keypad button.
            animationTilePos = _cursorPos - (Vector2.One * 20);

            float angle = MathHelperExt.CalculateVectorAngle(animationTilePos, destinationTilePos);

            // Speed in pixels per frame is one twenty-fifth of the distance, at least 15. A 500 px
            // trip moves 20 px per frame, while a 200 px trip gives 8, which is raised to 15.
            var speed = Math.Max(Vector2.Distance(animationTilePos, destinationTilePos) / 25, 15);

            // The angle is converted from degrees to radians. Its sine drives the horizontal speed
            // and its cosine the vertical speed.
            _animationVelocity = new Vector2((float)(Math.Sin(angle * Math.PI / 180) * speed), 
                                             (float)(Math.Cos(angle * Math.PI / 180) * speed));

        }


        /// <summary>
        /// Delay added per step of distance from the placed tile in the completion ripples.
        /// PlaceTileCorrectly sets it before use, and it is raised to 14 for the end wave.
        /// </summary>
        float delayStep = 6;

        /// <summary>
        /// Animates tile (c, r) after the given delay, if it lies inside the completed square's
        /// bounds and on the board. Callers can therefore pass neighbour offsets without checking
        /// them. With Rainbow enabled, it also tints the tile with the palette entry at colourIndex
        /// in the order list.
        /// </summary>
        private void AnimateBlockTile(int c, int r, float TTLOffset, float leftBound, float rightBound, float lowerBound, float upperBound, int colourIndex)
        {
            List<int> order = new List<int>() { 2, 3, 4, 1, 0, 8, 5, 7, 6 };

            if (c >= leftBound && c < rightBound && r >= lowerBound && r < upperBound && c >= 0 && c < _board.GetLength(0) && r >= 0 && r < _board.GetLength(0))
            {
                if (Options.Rainbow)
                {
                    _board[c, r].ColoriseIndex4(order[colourIndex]);
                    _board[c, r].Colorise4(TTLOffset + 0.1f);
                }

                _board[c, r].Animation(TTLOffset + 0.1f);

            }
        }


        /// <summary>
        /// Copies every tile's value, its notes (concatenated as digits, the format LoadContent
        /// parses back), the time, score, mistakes, hints and move history into the shared save
        /// object, then writes it. It also restarts the auto-save countdown. The history is
        /// assigned as the same list instance, so later moves show up in the save object before the
        /// next write.
        /// </summary>
        public void SaveGame()
        {
            saveCoolDown = MaxSaveCoolDown;

            var saver = new GameSaver();


            for (int i = 0; i < _board.GetLength(0); i++)
            {
                for (int j = 0; j < _board.GetLength(1); j++)
                {
                    if (_board[i, j] != null)
                    {
                        GameSaveFileInstance.GameSave
                                .SudokuPuzzle.CurrentBoard[i, j] = _board[i, j].TileValue;

                        GameSaveFileInstance.GameSave
                           .SudokuPuzzle.CurrentDrawBoard[i, j] = "";

                        foreach (var number in _board[i, j].numbers)
                        {
                            GameSaveFileInstance.GameSave
                            .SudokuPuzzle.CurrentDrawBoard[i, j] += number.ToString();
                        }
                    }
                }
            }
            
            GameSaveFileInstance.GameSave.SudokuPuzzle.Time = (int)time;
            GameSaveFileInstance.GameSave.SudokuPuzzle.Score = score;
            GameSaveFileInstance.GameSave.SudokuPuzzle.Mistakes = mistakes;
            GameSaveFileInstance.GameSave.SudokuPuzzle.HintsLeft = Hints;
            GameSaveFileInstance.GameSave.SudokuPuzzle
                                .History = historyStored;

            saver.SaveGame(GameSaveFileInstance.GameSave);
        }

        /// <summary>
        /// Lands a correct tile at (c, r) and updates the counters. For each column, row or square
        /// this completes, it plays a ripple from the placed tile and adds bonus points. It then
        /// scores the move, starts the end sequence if the board is full, removes matching notes
        /// from the row, column and square, and plays the fitting sound.
        /// </summary>
        private void PlaceTileCorrectly(int c, int r)
        {
            int bonusScore = 0;


            _board[c, r].PlaceTile(destinationNumber, highlightedNumber);
            _columns[c]++;
            _rows[r]++;
            _squares[c / 3 + (r / 3) * 3]++;
            _tilesOnBoard++;


            int soundType = 1;


            // Palette order for the rainbow ripples. Colours are walked through this list starting
            // at the save's glow colour.
            List<int> order = new List<int>() { 2, 3, 4, 1, 0, 8, 5, 7, 6 };
            int index;
            int incr = 1;

            delayStep = 6;
            if (_columns[c] >= 9)
            {
                soundType = 2;

                bonusScore += 9 * BaseScore;

                index = order.IndexOf((int)GameSaveFileInstance.GameSave.GlowColour);

                // Colours step forward when the glow colour sits in the first half of the list
                // (position below 4) and backward otherwise. The wrap checks below keep the index
                // between 0 and 8.
                incr = index < order.Count / 2 ? 1 : -1; 

                // Two sweeps start at the placed tile, one toward each end of the column. Each
                // tile's delay is its distance times delayStep, so the ripple spreads outward: a
                // tile 3 away starts at 18. The placed tile itself is animated by both sweeps.
                for (int j = r; j < _board.GetLength(0); j++)
                {
                    if (Options.Rainbow)
                    {
                        _board[c, j].ColoriseIndex4(order[index]);
                        index += incr;
                        if (index < 0) index = order.Count - 1;
                        if (index >= order.Count) index = 0;
                        _board[c, j].Colorise4(Math.Abs(r - j) * delayStep);
                    }

                    _board[c, j].Animation(Math.Abs(r - j) * delayStep);
                }

                index = order.IndexOf((int)GameSaveFileInstance.GameSave.GlowColour);
                incr = index < order.Count / 2 ? 1 : -1;

                for (int j = r; j >= 0; j--)
                {
                    if (Options.Rainbow)
                    {
                        _board[c, j].ColoriseIndex4(order[index]);
                        index += incr;
                        if (index < 0) index = order.Count - 1;
                        if (index >= order.Count) index = 0;
                        _board[c, j].Colorise4(Math.Abs(r - j) * delayStep);
                    }

                    _board[c, j].Animation(Math.Abs(r - j) * delayStep);
                }
            }

            // The row ripple works like the column ripple, running along the first index from the
            // placed column.
            if (_rows[r] >= 9)
            {
                soundType = 2;
                bonusScore += 9 * BaseScore;

                index = order.IndexOf((int)GameSaveFileInstance.GameSave.GlowColour);
                incr = index < order.Count / 2 ? 1 : -1;

                for (int j = c; j < _board.GetLength(0); j++)
                {
                    if (Options.Rainbow)
                    {
                        _board[j, r].ColoriseIndex4(order[index]);
                        index += incr;
                        if (index < 0) index = order.Count - 1;
                        if (index >= order.Count) index = 0;
                        _board[j, r].Colorise4(Math.Abs(c - j) * delayStep);
                    }
                    _board[j, r].Animation(Math.Abs(c - j) * delayStep);
                }

                index = order.IndexOf((int)GameSaveFileInstance.GameSave.GlowColour);
                incr = index < order.Count / 2 ? 1 : -1;

                for (int j = c; j >= 0; j--)
                {
                    if (Options.Rainbow)
                    {
                        _board[j, r].ColoriseIndex4(order[index]);
                        index += incr;
                        if (index < 0) index = order.Count - 1;
                        if (index >= order.Count) index = 0;
                        _board[j, r].Colorise4(Math.Abs(c - j) * delayStep);
                    }

                    _board[j, r].Animation(Math.Abs(c - j) * delayStep);
                }
            }

            // For a completed square, the placed tile animates first, then the eight tiles around
            // it after 6, then the sixteen tiles two steps away after 12. Any tile in a 3x3 square
            // is at most two steps from any other, so these three rings reach all nine tiles.
            // Calls that fall outside the square are skipped.
            if (_squares[c / 3 + (r / 3) * 3] >= 9)
            {
                soundType = 2;
                bonusScore += 9 * BaseScore;



                index = order.IndexOf((int)GameSaveFileInstance.GameSave.GlowColour);
                incr = index < order.Count / 2 ? 1 : -1;

                delayStep = 6;
                float TTLOffset = 0;
                float leftBound = (c / 3) * 3;
                float rightBound = leftBound + 3;
                float lowerBound = (r / 3) * 3;
                float upperBound = lowerBound + 3;

                AnimateBlockTile(c, r, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);

                index += incr;
                if (index < 0) index = order.Count - 1;
                if (index >= order.Count) index = 0;

                TTLOffset = 1;
                AnimateBlockTile(c + 1, r, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c - 1, r, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c - 1, r + 1, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c - 1, r - 1, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c + 1, r + 1, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c + 1, r - 1, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c, r + 1, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c, r - 1, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);

                index += incr;
                if (index < 0) index = order.Count - 1;
                if (index >= order.Count) index = 0;

                TTLOffset = 2;
                AnimateBlockTile(c - 2, r, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c - 2, r - 1, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c - 2, r + 1, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c - 2, r - 2, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c - 2, r + 2, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);

                AnimateBlockTile(c + 2, r, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c + 2, r - 1, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c + 2, r + 1, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c + 2, r - 2, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c + 2, r + 2, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);

                AnimateBlockTile(c, r + 2, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c, r - 2, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c - 1, r + 2, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c - 1, r - 2, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c + 1, r + 2, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
                AnimateBlockTile(c + 1, r - 2, TTLOffset * delayStep, leftBound, rightBound, lowerBound, upperBound, index);
            }

            
            // Points are awarded only during normal play. With no completion, the base 10 applies.
            // A completion already gave 90 per completed line or square.
            if (!GameEnded && !SolvingMode)
            {
                if (bonusScore == 0) bonusScore = BaseScore;


                int StartingScoreMultiplier = StartingScoreMultiplierEasy;

                if (_sudokuPuzzle.GameDifficulty == GameDifficulty.Medium)
                    StartingScoreMultiplier = StartingScoreMultiplierMedium;

                if (_sudokuPuzzle.GameDifficulty == GameDifficulty.Hard)
                    StartingScoreMultiplier = StartingScoreMultiplierHard;


                // Example: on Medium (start 35) at 300 s the multiplier is 35 - 300/30 = 25, so a
                // plain tile scores 250 and finishing a row and column together scores 180 * 25 =
                // 4500. On Easy after 600 s it would be 20 - 20 = 0, which is raised to 1.
                int scoreMultiplier = StartingScoreMultiplier - (int)time / ScoreMultiplierTTL;
                scoreMultiplier = Math.Max(1, scoreMultiplier);

                bonusScore = scoreMultiplier * bonusScore;

                score += bonusScore;

                AddMessage(
                    "+" + bonusScore.ToString(),
                    new Vector2(Resolution.ScreenWidth / 2f + 180f, Resolution.ScreenHeight / 2f - 366 + 150 - 150 * Resolution.VerticalOffsetScale),
                    new Color(100, 91, 68)
                );
            }

            // A full board ends the game. It schedules the completion sound 80 frames later and
            // starts the sparkle timers. Without Rainbow it runs the spiral and then the wave;
            // with Rainbow it runs the rainbow sequence.
            if (_tilesOnBoard == 81)
            {
                soundType = 3;

                GameEnded = true;

                if (SoundPaths.PuzzleCompleteSound != null)
                {
                    if (Options.Sound)
                    {
                        _playPuzzleCompleteSound = true;
                        TTLsfx = MaxTTLsfx;
                    }
                }

                TTLForSparkleStart = maxTTLForSparkleStart;
                TTLForSparkleEnd = maxTTLForSparkleEnd;

                

                if (!Options.Rainbow)
                {
                    float spiralDelayStep = 3;

                    // The spiral starts at 6 * 3 = 18 and advances 3 per tile, so the 81st tile
                    // starts at 86 * 3 = 258.
                    spiralOrder(6, spiralDelayStep);

                    delayStep = 14;
                    // The wave's first index is 5 + (int)(87 * 3 / 14) = 5 + 18 = 23, so its outer
                    // ring starts at 23 * 14 = 322, after the spiral's last tile.
                    waveOrder((5) + (int)(87 * spiralDelayStep / delayStep), delayStep);
                    
                }
                else
                {
                    RainbowAnimate();
                }
            }



            // The placed value cannot appear again in its row, column or square, so those notes
            // are removed.
            for (int i = 0; i < _board.GetLength(0); i++)
            {
                _board[i, r].RemoveDrawNumberIfExists(destinationNumber, highlightedNumber);
                _board[c, i].RemoveDrawNumberIfExists(destinationNumber, highlightedNumber);
            }

            var squareX = (c / 3) * 3;
            var squareY = (r / 3) * 3;

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    _board[squareX + i, squareY + j].RemoveDrawNumberIfExists(destinationNumber, highlightedNumber);
                }
            }

            // The final tile outranks a completion, and a completion outranks a plain placement.
            if (soundType == 3) PlayCorrectSound3(); else
            if (soundType == 2) PlayCorrectSound2();
            else PlayCorrectSound();

            // Counting the value may reach nine, which clears the selection and hides that place
            // button.
            IncrementPlacedTileNumber(destinationNumber);

            // After a rainbow finish, every tile is unlit so the colour sequence is not covered by
            // highlights.
            if (GameEnded && Options.Rainbow)
            {
                for (int i = 0; i < _board.GetLength(0); i++)
                {
                    for (int j = 0; j < _board.GetLength(1); j++)
                    {
                        _board[i, j].Disable();
                    }
                }
            }
        }

        /// <summary>
        /// Starts Animation2 on every tile in a spiral, ring by ring from the edge inward, with
        /// delay i * delayStep and i rising by one per tile, so tiles go off one after another. The
        /// inner test skips the closing sides when a ring has shrunk to a single line, so no tile
        /// is visited twice. A 9x9 board ends at its single centre tile, for 81 tiles in total.
        /// </summary>
        public void spiralOrder(int i, float delayStep = 6)
        {
            int left = 0, right = _board.GetLength(0) - 1;
            int top = 0, bottom = _board.GetLength(1) - 1;
           
            while (left <= right && top <= bottom)
            {
                for (int c = top; c <= bottom; c++)
                {
                    _board[c, left].Animation2(i * delayStep);

                    i++;
                }
                for (int c = left + 1; c <= right; c++)
                {
                    _board[bottom, c].Animation2(i * delayStep);

                    i++;
                }

                if (left < right && top < bottom)
                {
                    for (int r = bottom - 1; r > top; r--)
                    {
                        _board[r, right].Animation2(i * delayStep);

                        i++;
                    }

                    for (int c = right; c > left; c--)
                    {
                        _board[top, c].Animation2(i * delayStep);

                        i++;
                    }
                }

                left++;
                right--;
                top++;
                bottom--;
            }
        }

        /// <summary>
        /// Walks the same rings as spiralOrder, but every tile in a ring shares one delay and i
        /// drops by one per ring. Inner rings therefore start earlier and the wave travels from the
        /// centre outward. From i = 23 with step 14, the outer ring starts at 322 and the centre at
        /// 19 * 14 = 266.
        /// </summary>
        public void waveOrder(int i, float delayStep = 6, bool anim4 = false)
        {
            int left = 0, right = _board.GetLength(0) - 1;
            int top = 0, bottom = _board.GetLength(1) - 1;

            while (left <= right && top <= bottom)
            {
                for (int c = top; c <= bottom; c++)
                {
                    if (anim4)
                    {
                        _board[c, left].Animation4(i * delayStep);
                    } else
                    {
                        _board[c, left].Animation3(i * delayStep);
                    }
                }
                for (int c = left + 1; c <= right; c++)
                {
                    if (anim4)
                    {
                        _board[bottom, c].Animation4(i * delayStep);
                    }
                    else
                    {
                        _board[bottom, c].Animation3(i * delayStep);
                    }
                }

                if (left < right && top < bottom)
                {
                    for (int r = bottom - 1; r > top; r--)
                    {
                        if (anim4)
                        {
                            _board[r, right].Animation4(i * delayStep);
                        }
                        else
                        {
                            _board[r, right].Animation3(i * delayStep);
                        }
                    }

                    for (int c = right; c > left; c--)
                    {
                        if (anim4)
                        {
                            _board[top, c].Animation4(i * delayStep);
                        }
                        else
                        {
                            _board[top, c].Animation3(i * delayStep);
                        }
                    }
                }

                left++;
                right--;
                top++;
                bottom--;

                i--;
            }
        }

        /// <summary>
        /// Adds one to the count for a value. When the count reaches nine, it clears the selection,
        /// destination and cursor so a finished value stays unselected.
        /// </summary>
        private void IncrementPlacedTileNumber(int tileValue)
        {
            if (_placedNumbers.ContainsKey(tileValue))
            {
                _placedNumbers[tileValue]++;
            } else
            {
                _placedNumbers.Add(tileValue, 1);
            }

            if (_placedNumbers[tileValue] >= 9)
            {
                selectedNumber = 0;
                destinationNumber = 0;
                _cursorPos = Vector2.One * -100;
            }
        }

        public void AddNumber()
        {
            
        }

        /// <summary>
        /// Plays three timed phases on every tile. First, lines along the second index light one by
        /// one, each tinted with the palette entry for its position, starting at 40 and rising 8
        /// per line. Then lines along the first index run from 160 to 224. Finally the rings fade
        /// from edge to centre, using delays that fall from 312 by 12 per ring, so the centre goes
        /// first.
        /// </summary>
        public void RainbowAnimate()
        {
            int left = 0, right = _board.GetLength(0) - 1;
            int top = 0, bottom = _board.GetLength(1) - 1;

            List<int> order = new List<int>() { 2, 3, 4, 1, 0, 8, 5, 7, 6 };


            var TTLOffset = 5;
            float delayStep = 8;
            for (int r = left; r <= right; r++)
            {
                for (int c = top; c <= bottom; c++)
                {
                    _board[c, r].Animation3(TTLOffset * delayStep);
                    _board[c, r].Colorise(TTLOffset * delayStep);
                    _board[c, r].ColoriseIndex(order[r]);
                }

                TTLOffset++;
            }


            // After the first phase TTLOffset is 14; adding 6 gives 20, so the second phase starts
            // at 20 * 8 = 160.
            TTLOffset = TTLOffset + 6;

            for (int c = top; c <= bottom; c++)
            {
                for (int r = left; r <= right; r++)
                {
                    _board[c, r].Animation4(TTLOffset * delayStep);
                    _board[c, r].Colorise2(TTLOffset * delayStep);
                }
                TTLOffset++;
            }


            // After the second phase TTLOffset is 29; subtracting 3 gives 26, so the outer ring
            // fades at 26 * 12 = 312 and the centre at 264.
            TTLOffset = TTLOffset - 3;
            delayStep = 12;
            while (left <= right && top <= bottom)
            {
                for (int c = top; c <= bottom; c++)
                {
                    _board[c, left].Animation5(TTLOffset * delayStep);
                    _board[c, left].Colorise3(TTLOffset * delayStep);
                }
                for (int c = left + 1; c <= right; c++)
                {
                    _board[bottom, c].Animation5(TTLOffset * delayStep);
                    _board[bottom, c].Colorise3(TTLOffset * delayStep);
                }

                if (left < right && top < bottom)
                {
                    for (int r = bottom - 1; r > top; r--)
                    {
                        _board[r, right].Animation5(TTLOffset * delayStep);
                        _board[r, right].Colorise3(TTLOffset * delayStep);
                    }

                    for (int c = right; c > left; c--)
                    {
                        _board[top, c].Animation5(TTLOffset * delayStep);
                        _board[top, c].Colorise3(TTLOffset * delayStep);
                    }
                }

                left++;
                right--;
                top++;
                bottom--;

                TTLOffset--;
            }
        }


        /// <summary>
        /// The keyboard state from the previous frame, so Space fires once per press and not on
        /// every held frame.
        /// </summary>
        private KeyboardState prevKeyboard;

        /// <summary>
        /// Advances one frame. It handles the debug key, the completion sound and sparkle timers,
        /// history replay in solving mode, tile updates, the play clock and auto-save, and the
        /// flying tile's arrival. It also updates the falling and marker sprites, checks for
        /// completion, and updates the keypads. Frame timers count in 60ths of a second, while time
        /// and saveCoolDown count in seconds.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if(!prevKeyboard.IsKeyDown(Keys.Space))
            {
                var keyboard = Keyboard.GetState();

                if (keyboard.IsKeyDown(Keys.Space))
                {
                    if (Options.DebugMode)
                    {
                        RainbowAnimate();
                    }
                }
            }
            prevKeyboard = Keyboard.GetState();

            TTLsfx -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            TTLsfx = Math.Max(0, TTLsfx);
            // The completion sound fires once, when its delay has run out after the last
            // placement.
            if (TTLsfx == 0 && _playPuzzleCompleteSound)
            {
                if (SoundPaths.PuzzleCompleteSound != null)
                {
                    if (Options.Sound)
                    {
                        _puzzleCompleteSound.Play();
                    }
                }
                _playPuzzleCompleteSound = false;
            }

            TTL -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            TTL = Math.Max(0, TTL);

            TTLForSparkleStart -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            TTLForSparkleStart = Math.Max(0, TTLForSparkleStart);

            TTLForNextSparkle -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            TTLForNextSparkle = Math.Max(0, TTLForNextSparkle);

            TTLForSparkleEnd -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            TTLForSparkleEnd = Math.Max(0, TTLForSparkleEnd);

            // After a non-rainbow finish, every 15 frames during the sparkle window a random value
            // from 1 to 9 is lit. The loop avoids repeating the value already highlighted.
            if (TTLForNextSparkle == 0 && GameEnded && TTLForSparkleStart <= 0 && TTLForSparkleEnd > 0 && !Options.Rainbow)
            {
                Random r = new Random();
                int k = highlightedNumber;

                while (k == highlightedNumber)
                {
                    k = r.Next(9) + 1;
                }

                SelectDrawTile(k);

                TTLForNextSparkle = maxTTLForNextSparkle;
            }

            // Replay runs one history step at a time. It waits for the step delay and for any
            // flight to land, so placements never overlap.
            if (TTL == 0 && !placeAnimationActive && historyToReplay.Count > historyIndex && SolvingMode)
            {
                TTL = maxTTL;

                // When the following step is a note, the wait is halved to 7.5 frames.
                if (historyIndex + 1 < historyToReplay.Count )
                {
                    char t = historyToReplay[historyIndex + 1][3];
                    if (t.ToString() == "D")
                    {
                        TTL = maxTTL / 2;
                    }
                }
                var historyItem = historyToReplay[historyIndex];
                historyIndex++;
                

                // The keypad is selected again only when the number or mode differs. Re-selecting
                // the current value in the same mode would toggle it off and lose the step.
                if (selectedNumber != int.Parse(historyItem[0].ToString()) 
                    || (historyItem[3].ToString() == "P" && DrawingMode)
                    || (historyItem[3].ToString() == "D" && !DrawingMode))
                {
                    char type = historyItem[3];

                    if (type.ToString() == "P")
                    {
                        
                        SelectPlaceTile(int.Parse(historyItem[0].ToString()));
                    } else
                    {
                        SelectDrawTile(int.Parse(historyItem[0].ToString()));
                    }
                }

                // Replays the press on the recorded tile as empty. Column and row are single
                // characters, so they are read as digits 0 to 8.
                TilePressed(0, 
                        int.Parse(historyItem[1].ToString()), 
                        int.Parse(historyItem[2].ToString())
                        );
            }

            for (int i = 0; i < _board.GetLength(0); i++)
            {
                for (int j = 0; j < _board.GetLength(1); j++)
                {
                    _board[i, j].Update(gameTime);
                }
            }

            float timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds * 60;

            // The clock runs and auto-saves occur only during normal play. The clock stops at
            // 99:59.
            if (!GameEnded && !SolvingMode)
            {
                time += (float)gameTime.ElapsedGameTime.TotalSeconds;
                time = Math.Min(MaxTime, time);

                saveCoolDown -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                saveCoolDown = Math.Max(0, saveCoolDown);

                if (saveCoolDown <= 0)
                {
                    SaveGame();
                }
            }


            if (placeAnimationActive)
            {
                // Velocity is per frame, so it is scaled by elapsed frames to keep the flight
                // speed the same at any frame rate.
                animationTilePos += _animationVelocity * timeDelta;

                // The flight ends when one more step would carry the sprite above the target. The
                // keypads sit below the board, so the tile travels upward.
                if (animationTilePos.Y + _animationVelocity.Y < destinationTilePos.Y)
                {
                    placeAnimationActive = false;

                    if (placedCorrectly)
                    {
                        PlaceTileCorrectly(_prevX, _prevY);
                    } else
                    {
                        // Outside replay and after-game, a miss costs a mistake, capped at 199,
                        // and 5 seconds, shown as a red "+5".
                        if (!GameEnded && !SolvingMode)
                        {
                            mistakes++;
                            mistakes = Math.Min(MaxMistakes, mistakes);
                            time = Math.Min(MaxTime, time + 5);
                            
                            AddMessage(
                                "+5",
                                new Vector2(Resolution.ScreenWidth / 2f + 31f, Resolution.ScreenHeight / 2f - 366 + 150 - 150 * Resolution.VerticalOffsetScale),
                                new Color(213, 77, 77)
                            );
                        }


                        PlayIncorrectSound();
                        Random r = new Random();
                        // The wrong tile falls away: it starts moving up and left at (-2, -5),
                        // gains 0.2 downward per frame, spins, and is removed once it drops below
                        // the screen.
                        spriteAnimations.Add(
                            new SpriteAnimation()
                            {
                                Texture = _tileTextures[animationTileValueIndex],
                                AnimationVelocity = new Vector2(-2, -5),
                                AnimationVelocityAcceleration = new Vector2(0, 0.2f),
                                Position = animationTilePos,
                                Rotation = 0,
                                RotationSpeed = -0.05f - ((float)r.NextDouble()) * 0.1f,
                                Scale = 0.5f,
                                ScaleSpeed = 0,
                                ScaleMax = 1.5f
                            }
                        );
                    }

                    // A tick or cross marker grows at the target. The correct one grows from 0.5
                    // to 2.3 at 0.06 per frame, about 30 frames; the wrong one grows to 1.8 at
                    // 0.035 per frame, about 37 frames. It is then removed.
                    spriteAnimations.Add(
                        new SpriteAnimation()
                        {
                            Texture = placedCorrectly ? _correctTexture : _wrongTexture,
                            AnimationVelocity = Vector2.Zero,
                            AnimationVelocityAcceleration = Vector2.Zero,
                            Position = destinationTilePos,
                            Rotation = 0,
                            RotationSpeed = 0,
                            Scale = 0.5f,
                            ScaleSpeed = placedCorrectly ? 0.06f : 0.035f,
                            ScaleMax = placedCorrectly ? 2.3f : 1.8f
                        }
                    );

                    // Every landing, right or wrong, is saved at once outside replay.
                    if (!SolvingMode)
                        SaveGame();
                }
            }



            UpdateTextPrompts(gameTime);

            DisplayableObject.RemoveDestroyedObjects(_messages);

            // Removes at most one finished sprite per frame. Stopping after a removal avoids
            // skipping the element that shifts into the freed index.
            for (int i = 0; i < spriteAnimations.Count; i++)
            {
                if (spriteAnimations[i].Position.Y > Resolution.ScreenHeight || spriteAnimations[i].Scale > spriteAnimations[i].ScaleMax)
                {
                    spriteAnimations.RemoveAt(i);
                    break;
                }
            }

            // Simple per-frame integration: acceleration feeds velocity, velocity feeds position,
            // and rotation and scale advance at their speeds.
            for (int i = 0; i < spriteAnimations.Count; i++)
            {
                spriteAnimations[i].Rotation += spriteAnimations[i].RotationSpeed * timeDelta;
                spriteAnimations[i].AnimationVelocity += spriteAnimations[i].AnimationVelocityAcceleration * timeDelta;
                spriteAnimations[i].Position += spriteAnimations[i].AnimationVelocity * timeDelta;
                spriteAnimations[i].Scale += spriteAnimations[i].ScaleSpeed * timeDelta;
            }

            // Runs every frame because completion waits for the tile animations to finish.
            CheckIsLevelComplete();


            // Place buttons for values with all nine tiles down are not updated, so they cannot be
            // pressed.
            foreach (var _button in _placeButtons)
            {
                if (!_placedNumbers.ContainsKey(_button.TileValue) || _placedNumbers[_button.TileValue] < 9)
                {
                    _button.Update(gameTime);
                }
            }

            foreach (var _button in _drawButtons)
            {
                _button.Update(gameTime);
            }
        }


        /// <summary>
        /// Creates a floating text prompt and loads its content with the stored manager, so
        /// LoadContent must have run first.
        /// </summary>
        private void AddMessage(string message, Vector2 position, Color color, int verticalDirection = 1, float maxTTL = 2f, float scale = 1f, bool fade = false, bool centered = false)
        {
            TextPrompt textPrompt = new TextPrompt(message, position, color, verticalDirection, maxTTL, scale, fade, centered);
            textPrompt.LoadContent(_content);

            _messages.Add(textPrompt);
        }
        /// <summary>
        /// The cast holds because AddMessage is the only place that adds to the list, and it adds
        /// TextPrompts.
        /// </summary>
        private void UpdateTextPrompts(GameTime gameTime)
        {
            foreach (var message in _messages)
            {
                ((TextPrompt)message).Update(gameTime);
            }
        }


        /// <summary>
        /// True while any tile is still running an animation.
        /// </summary>
        public bool IsAnimating
        {
            get
            {
                for (int i = 0; i < _board.GetLength(0); i++)
                {
                    for (int j = 0; j < _board.GetLength(1); j++)
                    {
                        if (_board[i, j].IsAnimating)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Finishes the level once. It requires a full board and no tile still animating, so the
        /// end animations play before the success sound and the event. In normal play it stores the
        /// history, updates best time and score for the difficulty, and saves. Solving mode still
        /// plays the sound and raises the event but leaves records untouched.
        /// </summary>
        private void CheckIsLevelComplete()
        {
            if (_tilesOnBoard < 81 || _levelComplete)
            {
                return;
            }

            for (int i = 0; i < _board.GetLength(0); i++)
            {
                for (int j = 0; j < _board.GetLength(1); j++)
                {
                    if (_board[i, j].IsAnimating)
                    {
                        return;
                    }
                }
            }

            if (Options.Sound)
                _successSound.Play();


            
            _levelComplete = true;

            if (!SolvingMode)
            {
                _sudokuPuzzle.History = historyStored;

                if (_sudokuPuzzle.GameDifficulty == GameDifficulty.Easy)
                {
                    // A best time of 0 means none has been recorded yet, so any finish time
                    // replaces it.
                    if (time < GameSaveFileInstance.GameSave.EasyBestTime || GameSaveFileInstance.GameSave.EasyBestTime == 0)
                    {
                        GameSaveFileInstance.GameSave.EasyBestTime = (int)time;
                    }

                    if (score > GameSaveFileInstance.GameSave.EasyBestScore)
                    {
                        GameSaveFileInstance.GameSave.EasyBestScore = score;
                    }
                }

                if (_sudokuPuzzle.GameDifficulty == GameDifficulty.Medium)
                {
                    if (time < GameSaveFileInstance.GameSave.MediumBestTime || GameSaveFileInstance.GameSave.MediumBestTime == 0)
                    {
                        GameSaveFileInstance.GameSave.MediumBestTime = (int)time;
                    }

                    if (score > GameSaveFileInstance.GameSave.MediumBestScore)
                    {
                        GameSaveFileInstance.GameSave.MediumBestScore = score;
                    }
                }

                if (_sudokuPuzzle.GameDifficulty == GameDifficulty.Hard)
                {
                    if (time < GameSaveFileInstance.GameSave.HardBestTime || GameSaveFileInstance.GameSave.HardBestTime == 0)
                    {
                        GameSaveFileInstance.GameSave.HardBestTime = (int)time;
                    }

                    if (score > GameSaveFileInstance.GameSave.HardBestScore)
                    {
                        GameSaveFileInstance.GameSave.HardBestScore = score;
                    }
                }

                SaveGame();
            }

            // Subscribers receive the difficulty as its integer value.
            OnLevelComplete((int)_sudokuPuzzle.GameDifficulty);
        }

        /// <summary>
        /// Draws in this order: grid, keypads, square separators, cursor, HUD panels (time, score,
        /// mistakes), the flying tile, the falling and marker sprites, and finally the text prompts
        /// on top.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < _board.GetLength(0); i++)
            {
                for (int j = 0; j < _board.GetLength(1); j++)
                {
                    _board[i, j].Draw(spriteBatch, Color.White);
                }
            }
            // Place buttons for values with all nine tiles down are hidden.
            foreach (var _button in _placeButtons)
            {
                if (!_placedNumbers.ContainsKey(_button.TileValue) || _placedNumbers[_button.TileValue] < 9)
                {
                    _button.Draw(spriteBatch, Color.White);
                }
            }

            foreach (var _button in _drawButtons)
            {
                _button.Draw(spriteBatch, Color.White);
            }

            // The separators sit midway between the third and fourth tiles and between the sixth
            // and seventh. For example, X = 50 * 2.5 + 10 * 0.5 = 130 lies between tiles at 100
            // and 160, and Y = 210 centres the line on the middle tile.
            spriteBatch.Draw(_separatorTexture, _boardTilesCenterPos + new Vector2(_tileGap * 2.5f + _squareGap * 0.5f, _tileGap * 4 + _squareGap), null, Color.White, 0, new Vector2(_separatorTexture.Texture.Width / 2f, _separatorTexture.Texture.Height / 2f), 1, SpriteEffects.None, 0);
            spriteBatch.Draw(_separatorTexture, _boardTilesCenterPos + new Vector2(_tileGap * 5.5f + _squareGap * 1.5f, _tileGap * 4 + _squareGap), null, Color.White, 0, new Vector2(_separatorTexture.Texture.Width / 2f, _separatorTexture.Texture.Height / 2f), 1, SpriteEffects.None, 0);

            // The same separator texture, rotated 90 degrees, draws the horizontal lines.
            spriteBatch.Draw(_separatorTexture, _boardTilesCenterPos + new Vector2(_tileGap * 4 + _squareGap, _tileGap * 2.5f + _squareGap * 0.5f), null, Color.White, MathHelper.ToRadians(90), new Vector2(_separatorTexture.Texture.Width / 2f, _separatorTexture.Texture.Height / 2f), 1, SpriteEffects.None, 0);
            spriteBatch.Draw(_separatorTexture, _boardTilesCenterPos + new Vector2(_tileGap * 4 + _squareGap, _tileGap * 5.5f + _squareGap * 1.5f), null, Color.White, MathHelper.ToRadians(90), new Vector2(_separatorTexture.Texture.Width / 2f, _separatorTexture.Texture.Height / 2f), 1, SpriteEffects.None, 0);

            // The cursor is hidden after the game ends.
            if (!GameEnded)
            {
                spriteBatch.Draw(_cursorTexture, _cursorPos, null, Color.White, 0, new Vector2(_cursorTexture.Texture.Width / 2f, _cursorTexture.Texture.Height / 2f), 1, SpriteEffects.None, 0);
            }


            float gap = 6.75f;
            var p = new Vector2(
                Resolution.ScreenWidth / 2f - 231.5f + 188 + gap * 2 - 6,
                Resolution.ScreenHeight / 2f - 366 + 150 - 150 * Resolution.VerticalOffsetScale
            );

            var pos = new Vector2(p.X + gap, p.Y);

            spriteBatch.Draw(
                _innerPanelTime,
                position: pos,
                null,
                Color.White,
                0,
                origin: new Vector2(_innerPanelTime.Texture.Width / 2f, _innerPanelTime.Texture.Height / 2f),
                1,
                SpriteEffects.None,
                0);

            // Elapsed time as mm:ss with two digits each. 754 s is shown as 12:34.
            var sStr = ((int)time / 60).ToString("D2") + ":" + ((int)time % 60).ToString("D2");
            // The text is right-aligned by subtracting its measured width from a fixed offset
            // inside the panel.
            font.DrawString(spriteBatch,
                sStr,
                pos + new Vector2(
                    61 - font.MeasureString(sStr).X,
                    -font.MeasureString(sStr).Y / 2),
                Color.Black * 0.5f);

            spriteBatch.Draw(
                _iconTime,
                position: pos + new Vector2(-44, 15 - font.MeasureString(sStr).Y / 2),
                null,
                Color.Black * 0.5f,
                0,
                origin: new Vector2(_iconTime.Texture.Width / 2f, _iconTime.Texture.Height / 2f),
                1,
                SpriteEffects.None,
                0);

            // SCORE
            pos = pos + new Vector2(gap + (66 + _innerPanelScore.Width / 2f), 0);
            spriteBatch.Draw(
                _innerPanelScore,
                position: pos,
                null,
                Color.White,
                0,
                origin: new Vector2(_innerPanelScore.Texture.Width / 2f, _innerPanelScore.Texture.Height / 2f),
                1,
                SpriteEffects.None,
                0);


            // Score is shown padded to five digits, so 250 appears as 00250.
            sStr = score.ToString("D5");
            font.DrawString(spriteBatch,
                sStr,
                pos + new Vector2(
                    67 - font.MeasureString(sStr).X,
                    -font.MeasureString(sStr).Y / 2),
                Color.Black * 0.5f);

            spriteBatch.Draw(
                _iconScore,
                position: pos + new Vector2(-49, 15 - font.MeasureString(sStr).Y / 2),
                null,
                Color.Black * 0.5f,
                0,
                origin: new Vector2(_iconScore.Texture.Width / 2f, _iconScore.Texture.Height / 2f),
                1,
                SpriteEffects.None,
                0);


            // MISTAKES
            pos = pos + new Vector2(gap + (69 + _innerPanelMistakes.Width / 2f), 0);
            
            spriteBatch.Draw(
                _innerPanelMistakes,
                position: pos,
                null,
                Color.White,
                0,
                origin: new Vector2(_innerPanelMistakes.Texture.Width / 2f, _innerPanelMistakes.Texture.Height / 2f),
                1,
                SpriteEffects.None,
                0);


            // Up to three mistakes appear as three markers with the used ones in red. Above three,
            // a number appears beside a single red marker.
            if (mistakes <= 3)
            {

                for (int i = 0; i < 3; i++)
                {
                    if (i + 1 <= (mistakes))
                    {
                        spriteBatch.Draw(
                            _mistakeRed,
                            position: pos + new Vector2(-18 + i * 3 + i * 15, 15 - font.MeasureString(sStr).Y / 2),
                            null,
                            Color.White,
                            0,
                            origin: new Vector2(_mistakeRed.Texture.Width / 2f, _mistakeRed.Texture.Height / 2f),
                            1,
                            SpriteEffects.None,
                            0);
                    }
                    else
                    {
                        spriteBatch.Draw(
                            _mistakeBlack,
                            position: pos + new Vector2(-18 + i * 3 + i * 15, 15 - font.MeasureString(sStr).Y / 2),
                            null,
                            Color.White * 0.5f,
                            0,
                            origin: new Vector2(_mistakeBlack.Texture.Width / 2f, _mistakeBlack.Texture.Height / 2f),
                            1,
                            SpriteEffects.None,
                            0);
                    }
                }
            } else
            {
                sStr = mistakes.ToString("D1");

                mistakesFont.DrawString(
                    spriteBatch,
                    sStr,
                    pos + new Vector2(
                        14 - mistakesFont.MeasureString(sStr).X / 2, 
                        -font.MeasureString(sStr).Y / 2 
                    ),
                    Color.Black * 0.5f);

                spriteBatch.Draw(
                    _mistakeRed,
                    position: pos + new Vector2(2 - mistakesFont.MeasureString(sStr).X / 2, 15 - font.MeasureString(sStr).Y / 2),
                    null,
                    Color.White,
                    0,
                    origin: new Vector2(_mistakeRed.Texture.Width / 2f, _mistakeRed.Texture.Height / 2f),
                    1,
                    SpriteEffects.None,
                    0);
            }




            // ANIMATIONS 
            if (placeAnimationActive)
            {
                // The flying tile is drawn at half scale. Its origin is taken from the first
                // texture, which treats all tile textures as the same size.
                spriteBatch.Draw(_tileTextures[animationTileValueIndex],
                animationTilePos,
                null,
                Color.White,
                0f,
                new Vector2(_tileTextures[0].Texture.Width / 2f, _tileTextures[0].Texture.Height / 2f),
                0.5f,
                SpriteEffects.None,
                0f);
            }

            // Opacity is the remaining gap between ScaleMax and Scale, so a growing marker fades
            // to nothing as it reaches its maximum size.
            for (int i = 0; i < spriteAnimations.Count; i++)
            {
                spriteBatch.Draw(
                    spriteAnimations[i].Texture,
                    spriteAnimations[i].Position,
                    null,
                    Color.White * (spriteAnimations[i].ScaleMax - spriteAnimations[i].Scale),
                    spriteAnimations[i].Rotation,
                    new Vector2(spriteAnimations[i].Texture.Texture.Width / 2f, spriteAnimations[i].Texture.Texture.Height / 2f),
                    spriteAnimations[i].Scale,
                    SpriteEffects.None,
                    0f);
            }


            DisplayableObject.DrawObjects(spriteBatch, _messages);
        }

        /// <summary>
        /// Prints the row, column and square fill counts and the last target tile's coordinates in
        /// columns near the bottom-left corner.
        /// </summary>
        private void DrawDebug(SpriteBatch spriteBatch)
        {
            int countDebug = 0; 
            int gapDebug = -14;
            Vector2 posDebug = new Vector2(Resolution.Left + 8, Resolution.VirtualHeight - 14);
            for (int i = 8; i >= 0; i--)
            {
                spriteBatch.DrawString(spriteFont, "_rows " + i + ": " + _rows[i].ToString(), new Vector2(posDebug.X, posDebug.Y + gapDebug * (countDebug++)), Color.White);
            }

            posDebug = new Vector2(Resolution.Left + 100, Resolution.VirtualHeight - 14);
            countDebug = 0;
            for (int i = 8; i >= 0; i--)
            {
                spriteBatch.DrawString(spriteFont, "_columns " + i + ": " + _columns[i].ToString(), new Vector2(posDebug.X, posDebug.Y + gapDebug * (countDebug++)), Color.White);
            }

            posDebug = new Vector2(Resolution.Left + 200, Resolution.VirtualHeight - 14);
            countDebug = 0;
            for (int i = 8; i >= 0; i--)
            {
                spriteBatch.DrawString(spriteFont, "_squares " + i + ": " + _squares[i].ToString(), new Vector2(posDebug.X, posDebug.Y + gapDebug * (countDebug++)), Color.White);
            }

            posDebug = new Vector2(Resolution.Left + 300, Resolution.VirtualHeight - 14);
            countDebug = 0;
            spriteBatch.DrawString(spriteFont, "c " + _prevX + ":", new Vector2(posDebug.X, posDebug.Y + gapDebug * (countDebug++)), Color.White);
            spriteBatch.DrawString(spriteFont, "r " + _prevY + ":", new Vector2(posDebug.X, posDebug.Y + gapDebug * (countDebug++)), Color.White);
        }

        /// <summary>
        /// A free-moving sprite used for falling wrong tiles and result markers. Update integrates
        /// its motion and scale each frame and removes it once it leaves the screen or passes
        /// ScaleMax.
        /// </summary>
        public class SpriteAnimation
        {
            public Texture2D2 Texture;
            public Vector2 AnimationVelocity;
            /// <summary>
            /// Added to the velocity each frame. The falling tile uses (0, 0.2) as gravity.
            /// </summary>
            public Vector2 AnimationVelocityAcceleration;
            public Vector2 Position;
            public float Rotation;
            public float RotationSpeed;
            public float Scale;
            public float ScaleSpeed;
            /// <summary>
            /// Upper scale limit. Passing it removes the sprite, and the gap to it sets the draw
            /// opacity.
            /// </summary>
            public float ScaleMax;
        }
    }
}
