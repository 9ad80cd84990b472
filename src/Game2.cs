/*
 * Runs a Sudoku game on MonoGame: it sets up graphics and resolution, loads assets over several
 * frames behind a loading screen, then builds every menu, popup and gameplay screen and routes
 * their button events to screen transitions. The constructor reads the save file into
 * GameSaveFileInstance.GameSave and copies its settings into Options. Initialize queues texture
 * and font paths. Each Update drains those queues a few items at a time through HandleLoading, and
 * LoadScreens runs once the texture queue is empty. Only after LoadScreens sets _loaded do Update
 * and Draw run the screens, the debug swipe combos and the custom cursor. On mobile, screens load
 * straight away with no queue.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using DrareVik.Sudoku.Shared.Generator;
using DrareVik.Sudoku.Shared.ScreenManagement;
using System;
using System.Collections.Generic;

namespace DrareVik.Sudoku.Shared
{
    public class Game2 : Game
    {
        /// <summary>
        /// Passed by ref to Resolution.Init in LoadContent, so it must exist before LoadContent
        /// runs.
        /// </summary>
        private GraphicsDeviceManager _graphics;
        /// <summary>
        /// Created in LoadContent and shared by every screen and popup built in LoadScreens, so
        /// LoadScreens must run after LoadContent.
        /// </summary>
        private SpriteBatch _spriteBatch;

        private readonly InputHandler _ih;
        /// <summary>
        /// Keyboard or pad direction presses from this handler and the touch handler below each
        /// append one letter to currTouchCombo, which Update matches against the debug combo
        /// strings.
        /// </summary>
        private readonly InputHandler _debugComboInputHandler;
        /// <summary>
        /// The touch handler gets 30 as its only constructor argument; its swipe triggers feed the
        /// same combo string as the keyboard handler.
        /// </summary>
        private readonly TouchInputHandler _debugComboTouchHandler;

        private PopUpScreen _confirmAbandonPopup;
        private PopUpScreen _confirmExitPopup;
        private TutePopUpScreen _tutePopup;
        private LevelCompletePopUpScreen _levelCompletePopup;
        private StartScreen _startScreen;
        private DifficultySelectScreen _difficultySelectScreen;
        private CreditsScreen _creditsScreen;
        private ScoreScreen _scoreScreen;
        private OptionsScreen _optionsScreen;
        private GameplayScreen _gameplayScreen;

        /// <summary>
        /// Loaded directly in LoadContent, so it is ready before any queued asset; it draws the
        /// loading text and the debug overlay.
        /// </summary>
        private SpriteFont2 font;

        /// <summary>
        /// Created at the end of LoadScreens with the start screen as its argument; every button
        /// handler below goes through it, so none may run before loading finishes.
        /// </summary>
        private ActiveScreenHandler _activeScreenHandler;

        private readonly GameSaver _gameSaver;
        private readonly FpsCounter _fps = new FpsCounter();

        private int _unlockedLevels = 1;
        private int _maxLevels = 60;

        private SoundEffect _newGameSound;

        private Texture2D2 _cursor;

        private bool _screenLoadCalled = false;
        /// <summary>
        /// Gates the screen-driven parts of Update and Draw; until LoadScreens sets it, Draw shows
        /// the loading text instead.
        /// </summary>
        private bool _loaded = false;

        /// <summary>
        /// Caps how many textures HandleLoading starts per batch and how many pending entries it
        /// checks per frame.
        /// </summary>
        private const int NoOfTexturesToLoadInBatch = 2;

        /// <summary>
        /// Queue of texture paths; HandleLoading removes from the front, and LoadScreens starts
        /// once it is empty.
        /// </summary>
        private readonly List<string> _texturesToLoad = new List<string>();
        private readonly List<Texture2D2> _texturesLoading = new List<Texture2D2>();

        private readonly List<string> _fontsToLoad = new List<string>();
        private readonly List<SpriteFont2> _fontsLoading = new List<SpriteFont2>();

        /// <summary>
        /// One character is added per frame while textures are pending, so its length counts
        /// loading frames; Draw shows half that many dots.
        /// </summary>
        private string _loadingString = "";

        /// <summary>
        /// Field initializers run before this body, so currTouchCombo is already an empty string
        /// when the lambdas below first fire.
        /// </summary>
        public Game2()
        {
            _graphics = new GraphicsDeviceManager(this);
            // Allows only the two portrait orientations.
            _graphics.SupportedOrientations = DisplayOrientation.Portrait| DisplayOrientation.PortraitDown;
            Content.RootDirectory = "Content";

            _ih = new InputHandler();

            _debugComboInputHandler = new InputHandler();
            _debugComboInputHandler.OnLeftPress += () =>
            {
                currTouchCombo += "L";
            };
            _debugComboInputHandler.OnRightPress += () =>
            {
                currTouchCombo += "R";
            };
            _debugComboInputHandler.OnUpPress += () =>
            {
                currTouchCombo += "U";
            };
            _debugComboInputHandler.OnDownPress += () =>
            {
                currTouchCombo += "D";
            };

            _debugComboTouchHandler = new TouchInputHandler(30);
            _debugComboTouchHandler.MoveLeftTrigger += () =>
            {
                currTouchCombo += "L";
            };
            _debugComboTouchHandler.MoveRightTrigger += () =>
            {
                currTouchCombo += "R";
            };
            _debugComboTouchHandler.MoveUpTrigger += () => 
            {
                currTouchCombo += "U";
            };
            _debugComboTouchHandler.MoveDownTrigger += () => 
            {
                currTouchCombo += "D";
            };

            _gameSaver = new GameSaver();
            // Loads the save before any screen exists; later handlers read and write
            // GameSave.SudokuPuzzle on this shared instance and write it back through _gameSaver.
            GameSaveFileInstance.GameSave = _gameSaver.LoadGame();
            // Copies the saved settings into the global Options before LoadContent reads
            // Options.IsFullScreen to choose the first resolution.
            Options.IsFullScreen = GameSaveFileInstance.GameSave.FullScreen;
            Options.Sound = GameSaveFileInstance.GameSave.Sound;
            Options.Rainbow = GameSaveFileInstance.GameSave.Rainbow;
        }

        private string currTouchCombo = "";

        private string _textureScaleCombo = "UUDDLL";
        private string _fontScaleCombo = "UUDDRR";
        /// <summary>
        /// All three combos are six letters long, which is why Update trims the combo buffer to the
        /// length of _textureScaleCombo alone.
        /// </summary>
        private string _debugModeCombo = "UUDDLR";

        protected override void Initialize()
        {
            // In MonoGame, Game.Initialize calls LoadContent, so the sprite batch, resolution and
            // font are set up before either loading path below.
            base.Initialize();

            // Mobile builds skip the staged queue and build every screen at once; setting
            // _screenLoadCalled first keeps HandleLoading from calling LoadScreens a second time.
            if (Options.IsMobile)
            {
                _screenLoadCalled = true;
                LoadScreens();
                return;
            }

            // Each path is loaded in turn by HandleLoading, NoOfTexturesToLoadInBatch at a time.
            // Adding or removing an entry only changes how many frames the loading screen lasts.
            _texturesToLoad.Add("Assets/sudoku/button_exit");
            _texturesToLoad.Add("Assets/icons/rainbow");
            _texturesToLoad.Add("Assets/icons/rainbow-grey");
            _texturesToLoad.Add("Assets/icons/arrowLeft");
            _texturesToLoad.Add("Assets/icons/hint0");
            _texturesToLoad.Add("Assets/icons/hint1");
            _texturesToLoad.Add("Assets/icons/hint2");
            _texturesToLoad.Add("Assets/icons/hint3");
            _texturesToLoad.Add("Assets/icons/larger");
            _texturesToLoad.Add("Assets/icons/question");
            _texturesToLoad.Add("Assets/icons/smaller");
            _texturesToLoad.Add("Assets/icons/soundOff");
            _texturesToLoad.Add("Assets/icons/soundOn");
            _texturesToLoad.Add("Assets/icons/star");
            _texturesToLoad.Add("Assets/icons/three");
            _texturesToLoad.Add("Assets/icons/time");
            _texturesToLoad.Add("Assets/sudoku/banner");
            _texturesToLoad.Add("Assets/sudoku/button_history");
            _texturesToLoad.Add("Assets/sudoku/button_history_pressed");
            _texturesToLoad.Add("Assets/sudoku/button_home");
            _texturesToLoad.Add("Assets/sudoku/button_home_pressed");
            _texturesToLoad.Add("Assets/sudoku/button_next");
            _texturesToLoad.Add("Assets/sudoku/button_no");
            _texturesToLoad.Add("Assets/sudoku/button_no_pressed");
            _texturesToLoad.Add("Assets/sudoku/button_prev");
            _texturesToLoad.Add("Assets/sudoku/button_replay");
            _texturesToLoad.Add("Assets/sudoku/button_replay_pressed");
            _texturesToLoad.Add("Assets/sudoku/button_yes");
            _texturesToLoad.Add("Assets/sudoku/button_yes_pressed");
            _texturesToLoad.Add("Assets/sudoku/correct");
            _texturesToLoad.Add("Assets/sudoku/cursor");
            _texturesToLoad.Add("Assets/sudoku/cursor_white");
            _texturesToLoad.Add("Assets/sudoku/flag");
            _texturesToLoad.Add("Assets/sudoku/inner_panel_mistakes");
            _texturesToLoad.Add("Assets/sudoku/inner_panel_score");
            _texturesToLoad.Add("Assets/sudoku/inner_panel_time");
            _texturesToLoad.Add("Assets/sudoku/largePanel1");
            _texturesToLoad.Add("Assets/sudoku/largePanel2");
            _texturesToLoad.Add("Assets/sudoku/largePanel3");
            _texturesToLoad.Add("Assets/sudoku/largePanel4");
            _texturesToLoad.Add("Assets/sudoku/largePanel5");
            _texturesToLoad.Add("Assets/sudoku/largePanel6");
            _texturesToLoad.Add("Assets/sudoku/largePanel7");
            _texturesToLoad.Add("Assets/sudoku/largePanel8");
            _texturesToLoad.Add("Assets/sudoku/largePanel9");
            _texturesToLoad.Add("Assets/sudoku/medal_bronze");
            _texturesToLoad.Add("Assets/sudoku/medal_gold");
            _texturesToLoad.Add("Assets/sudoku/medal_silver");
            _texturesToLoad.Add("Assets/sudoku/medium_panel");
            _texturesToLoad.Add("Assets/sudoku/medium_panel_pressed");
            _texturesToLoad.Add("Assets/sudoku/mistake_black");
            _texturesToLoad.Add("Assets/sudoku/mistake_red");
            _texturesToLoad.Add("Assets/sudoku/panel_dark");
            _texturesToLoad.Add("Assets/sudoku/panel_inner");
            _texturesToLoad.Add("Assets/sudoku/panel_light");
            _texturesToLoad.Add("Assets/sudoku/panel_tile_empty");
            _texturesToLoad.Add("Assets/sudoku/panel_tile_pressed");
            _texturesToLoad.Add("Assets/sudoku/panel_tile_semi_pressed");
            _texturesToLoad.Add("Assets/sudoku/score_separator");
            _texturesToLoad.Add("Assets/sudoku/separator");
            _texturesToLoad.Add("Assets/sudoku/star_big");
            _texturesToLoad.Add("Assets/sudoku/star_small");
            _texturesToLoad.Add("Assets/sudoku/tile");
            _texturesToLoad.Add("Assets/sudoku/tile_empty");
            _texturesToLoad.Add("Assets/sudoku/tile_glow0");
            _texturesToLoad.Add("Assets/sudoku/tile_glow1");
            _texturesToLoad.Add("Assets/sudoku/tile_glow2");
            _texturesToLoad.Add("Assets/sudoku/tile_glow3");
            _texturesToLoad.Add("Assets/sudoku/tile_glow4");
            _texturesToLoad.Add("Assets/sudoku/tile_glow5");
            _texturesToLoad.Add("Assets/sudoku/tile_glow6");
            _texturesToLoad.Add("Assets/sudoku/tile_glow7");
            _texturesToLoad.Add("Assets/sudoku/tile_glow8");
            _texturesToLoad.Add("Assets/sudoku/tile_glow_shadow0");
            _texturesToLoad.Add("Assets/sudoku/tile_glow_shadow1");
            _texturesToLoad.Add("Assets/sudoku/tile_glow_shadow2");
            _texturesToLoad.Add("Assets/sudoku/tile_glow_shadow3");
            _texturesToLoad.Add("Assets/sudoku/tile_glow_shadow4");
            _texturesToLoad.Add("Assets/sudoku/tile_glow_shadow5");
            _texturesToLoad.Add("Assets/sudoku/tile_glow_shadow6");
            _texturesToLoad.Add("Assets/sudoku/tile_glow_shadow7");
            _texturesToLoad.Add("Assets/sudoku/tile_glow_shadow8");
            _texturesToLoad.Add("Assets/sudoku/tile_pressed");
            _texturesToLoad.Add("Assets/sudoku/tile_semi_pressed");
            _texturesToLoad.Add("Assets/sudoku/wrong");

            // The interpolation holds only a constant, so these are plain asset names such as
            // "Kenney Future Narrow16".
            _fontsToLoad.Add($"Kenney Future Narrow{16}");
            _fontsToLoad.Add($"Kenney Future Narrow{20}");
            _fontsToLoad.Add($"Kenney Future Narrow{27}");
            _fontsToLoad.Add($"Kenney Future Narrow{32}");
            _fontsToLoad.Add($"Kenney Future Narrow{36}");
            _fontsToLoad.Add($"Kenney Future Narrow{45}");
            _fontsToLoad.Add($"Kenney Future Narrow{55}");
            _fontsToLoad.Add($"Kenney Future Narrow{62}");
        }

        /// <summary>
        /// Builds every screen and popup, loads their content, adds them to Components, hides them
        /// and wires their events. The gameplay screen is created first because the level-complete
        /// popup takes its TriggerGameSolve callback. Because Draw walks Components from last to
        /// first, the order of the Add calls sets the layering: the popups, added first, are drawn
        /// last and so sit on top, and the gameplay screen, added last, is drawn first.
        /// </summary>
        public void LoadScreens()
        {
            _gameplayScreen = new GameplayScreen(this, _spriteBatch, Content, GameSaveFileInstance.GameSave.SudokuPuzzle);
            _newGameSound = Content.Load<SoundEffect>(SoundPaths.NewGame);

            ContentManager2 cm = new ContentManager2(Content);

            // Only this cursor texture is kept from the texture queue; Draw uses it as the desktop
            // pointer.
            _cursor = cm.Load<Texture2D2>("Assets/sudoku/cursor_white");

            StaticBackgroundFloatingBlocks.LoadContent(Content, 1);

            _confirmAbandonPopup = new PopUpScreen(this, _spriteBatch, new List<string>() { "abandon", "existing", "game?" });
            _confirmAbandonPopup.LoadContent(Content);
            Components.Add(_confirmAbandonPopup);
            // Each screen starts hidden, and visibility is then left to _activeScreenHandler.
            _confirmAbandonPopup.Hide();
            // Yes starts a new puzzle at the difficulty remembered in _diff, and No closes the
            // popup.
            _confirmAbandonPopup.OnYesClick += ConfirmPopup_YesClick;
            _confirmAbandonPopup.OnNoClick += ClosePopup;

            _confirmExitPopup = new PopUpScreen(this, _spriteBatch, new List<string>() { "do you", "really want", "to exit?" });
            _confirmExitPopup.LoadContent(Content);
            Components.Add(_confirmExitPopup);
            _confirmExitPopup.Hide();
            _confirmExitPopup.OnYesClick += ConfirmExitPopup_YesClick;
            _confirmExitPopup.OnNoClick += CloseExitPopup;

            _tutePopup = new TutePopUpScreen(this, _spriteBatch);
            _tutePopup.LoadContent(Content);
            Components.Add(_tutePopup);
            _tutePopup.Hide();
            _tutePopup.OnDoneClick += TutePopup_OnDoneClick;

            _levelCompletePopup = new LevelCompletePopUpScreen(this, _spriteBatch, this._gameplayScreen.TriggerGameSolve);
            _levelCompletePopup.LoadContent(Content);
            Components.Add(_levelCompletePopup);
            _levelCompletePopup.Hide();
            _levelCompletePopup.OnExitClick += LevelCompletePopup_HomeClick;
            // The history button only closes the popup; solving is left to the TriggerGameSolve
            // callback passed to the popup's constructor.
            _levelCompletePopup.OnHistoryClick += ClosePopupAndSolve;
            _levelCompletePopup.OnReplayClick += LevelCompletePopup_ReplayClick;

            _startScreen = new StartScreen(this, _spriteBatch, Content);
            Components.Add(_startScreen);
            _startScreen.LoadContent(Content);
            _startScreen.Hide();
            _startScreen.OnPlayClick += StartScreen_PlayClick;
            _startScreen.OnScoresClick += StartScreen_ScoresClick;
            _startScreen.OnAboutClick += StartScreen_AboutClick;
            _startScreen.OnOptionsClick += StartScreen_OptionsClick;
            _startScreen.OnExitClick += StartScreen_ExitClick;

            _creditsScreen = new CreditsScreen(this, _spriteBatch, Content);
            Components.Add(_creditsScreen);
            _creditsScreen.LoadContent(Content);
            _creditsScreen.Hide();
            _creditsScreen.OnBackClick += MenuScreen_BackClick;

            _scoreScreen = new ScoreScreen(this, _spriteBatch, Content);
            Components.Add(_scoreScreen);
            _scoreScreen.LoadContent(Content);
            _scoreScreen.Hide();
            _scoreScreen.OnBackClick += MenuScreen_BackClick;

            _optionsScreen = new OptionsScreen(this, _spriteBatch, Content);
            Components.Add(_optionsScreen);
            _optionsScreen.LoadContent(Content);
            _optionsScreen.Hide();
            _optionsScreen.OnBackClick += OptionsScreen_HomeAndSaveClick;
            _optionsScreen.OnFullScreenToggle += ToggleFullScreen;

            _difficultySelectScreen = new DifficultySelectScreen(this, _spriteBatch);
            Components.Add(_difficultySelectScreen);
            _difficultySelectScreen.LoadContent(Content);
            _difficultySelectScreen.Hide();
            _difficultySelectScreen.OnEasyClick += DifficultySelectScreen_OnEasyClick;
            _difficultySelectScreen.OnMediumClick += DifficultySelectScreen_OnMediumClick;
            _difficultySelectScreen.OnHardClick += DifficultySelectScreen_OnHardClick;
            _difficultySelectScreen.OnResumeClick += DifficultySelectScreen_OnResumeClick;
            _difficultySelectScreen.OnBackClick += MenuScreen_BackClick;

            this._gameplayScreen.LoadContent(Content);
            Components.Add(_gameplayScreen);
            this._gameplayScreen.Hide();
            this._gameplayScreen.OnBackClick += GameplayScreen_BackClick;
            this._gameplayScreen.OnLevelComplete += GameplayScreen_OnLevelComplete;
            this._gameplayScreen.OnInfoClick += GameplayScreen_OnInfoClick;

            // This must come after every screen exists, because the handlers wired above call into
            // it.
            this._activeScreenHandler = new ActiveScreenHandler(Content, _startScreen);

            // This line is what lets Update and Draw switch from the loading screen to the game.
            _loaded = true;
        }

        /// <summary>
        /// Flips the full-screen flag, applies the matching resolution and picks a texture and font
        /// scale from the resulting height: 1 up to 800, 3 from 1000, and 2 in between. For
        /// example, a height of 900 gives scale 2. It repeats the rule in LoadContent, and the
        /// scale matrix is rebuilt afterwards so drawing uses the new size.
        /// </summary>
        private void ToggleFullScreen()
        {
            Options.IsFullScreen = !Options.IsFullScreen;

            if (Options.IsFullScreen)
            {
                Resolution.SetResolutionFullScreen();
            }
            else
            {
                Resolution.SetResolutionBasedOnHeight(800, false);
            }

            if (Resolution.Height <= 800)
            {
                Options.TextureScale = 1;
                Options.FontScale = 1;
            }
            else if (Resolution.Height >= 1000)
            {
                Options.TextureScale = 3;
                Options.FontScale = 3;
            }
            else
            {
                Options.TextureScale = 2;
                Options.FontScale = 2;
            }

            Resolution.RecreateScaleMatrix();
        }

        /// <summary>
        /// Moves TextureScale to the next entry of Options.TextureScales, wrapping at the end. With
        /// {1, 2, 3} and a current value of 3, the loop stops at index 2, i becomes 3, which wraps
        /// to 0, so the result is 1. If the current value is not in the list, i ends at Count,
        /// passes it after the increment, and wraps to the first entry.
        /// </summary>
        private void ToggleTextureScale()
        {
            int i = 0;
            foreach (int t in Options.TextureScales)
            {
                if (Options.TextureScale == t) break;
                i++;
            }

            i++;

            if (i >= Options.TextureScales.Count)
            {
                i = 0;
            }

            Options.TextureScale = Options.TextureScales[i];
        }

        /// <summary>
        /// Does the same cycle and wrap over Options.FontScales for FontScale. It reads that list
        /// without checking it, so the list must be set before the first call.
        /// </summary>
        private void ToggleFontScale()
        {
            int i = 0;
            foreach (int t in Options.FontScales)
            {
                if (Options.FontScale == t) break;
                i++;
            }

            i++;

            if (i >= Options.FontScales.Count)
            {
                i = 0;
            }

            Options.FontScale = Options.FontScales[i];
        }

        private void TutePopup_OnDoneClick()
        {
            _activeScreenHandler.TransitionFromPopup(false);
        }

        private void GameplayScreen_OnInfoClick()
        {
            _activeScreenHandler.TransitionToPopup(_tutePopup);

        }

        private void GameplayScreen_BackClick()
        {
            _activeScreenHandler.TransitionTo(_startScreen, false);
        }

        private void StartScreen_AboutClick()
        {
            _activeScreenHandler.ToggleTo(_creditsScreen);
        }

        /// <summary>
        /// The difficulty must be stored on the popup before it opens so the popup's replay
        /// callback can hand it back to LevelCompletePopup_ReplayClick.
        /// </summary>
        private void GameplayScreen_OnLevelComplete(int difficultyCompleted)
        {
            this._levelCompletePopup.DifficultyCompleted = difficultyCompleted;
            _activeScreenHandler.TransitionToPopup(_levelCompletePopup);
        }

        /// <summary>
        /// Starts a fresh puzzle at the same difficulty. 1 maps to 33 and 2 maps to 25, and any
        /// other value keeps 40 as the second argument to Generate. The new puzzle replaces the
        /// saved one and is written to disk before the board is reset.
        /// </summary>
        private void LevelCompletePopup_ReplayClick(int difficulty)
        {
            _gameplayScreen.Hide();

            SudokuGenerator gen = new SudokuGenerator();

            int numBack = 40;

            if (difficulty == 1) numBack = 33;
            if (difficulty == 2) numBack = 25;

            SudokuPuzzle puz = gen.Generate(3, numBack);
            puz.GameDifficulty = (GameDifficulty)difficulty;

            GameSaveFileInstance.GameSave.SudokuPuzzle = puz;
            _gameSaver.SaveGame(GameSaveFileInstance.GameSave);

            _gameplayScreen.ResetBoard(puz);
            _activeScreenHandler.TransitionTo(_gameplayScreen, false);
        }

        /// <summary>
        /// Set by the first successful difficulty click and cleared only by StartScreen_PlayClick,
        /// so repeat clicks while the screen transition runs do not generate and save several
        /// puzzles.
        /// </summary>
        private bool havePreviouslyClickedPlay = false;

        /// <summary>
        /// When a saved puzzle exists, the click only opens the abandon prompt and records 0 in
        /// _diff for ConfirmPopup_YesClick; the guard flag stays unset, so the player can still
        /// choose again. Otherwise it generates a puzzle with 40 as the second argument, saves it
        /// and switches to gameplay.
        /// </summary>
        private void DifficultySelectScreen_OnEasyClick()
        {
            if (havePreviouslyClickedPlay) return;

            // A non-null SudokuPuzzle means an unfinished game; LevelCompletePopup_HomeClick is
            // what clears it.
            if (GameSaveFileInstance.GameSave != null && GameSaveFileInstance.GameSave.SudokuPuzzle != null)
            {
                _activeScreenHandler.TransitionToPopup(_confirmAbandonPopup);
                _diff = 0;
                return;
            }
            havePreviouslyClickedPlay = true;

            if (Options.Sound) _newGameSound.Play();

            SudokuGenerator gen = new SudokuGenerator();
            int numBack = 40;
            SudokuPuzzle puz = gen.Generate(3, numBack);
            puz.GameDifficulty = GameDifficulty.Easy;

            // The puzzle is saved before the board resets, so a restart resumes this puzzle.
            GameSaveFileInstance.GameSave.SudokuPuzzle = puz;
            _gameSaver.SaveGame(GameSaveFileInstance.GameSave);

            _gameplayScreen.ResetBoard(puz);

            _activeScreenHandler.TransitionTo(_gameplayScreen, false);
        }

        /// <summary>
        /// Same flow as the easy handler, with 1 in _diff and 33 as the second argument to
        /// Generate.
        /// </summary>
        private void DifficultySelectScreen_OnMediumClick()
        {
            if (havePreviouslyClickedPlay) return;

            if (GameSaveFileInstance.GameSave != null && GameSaveFileInstance.GameSave.SudokuPuzzle != null)
            {
                _activeScreenHandler.TransitionToPopup(_confirmAbandonPopup);
                _diff = 1;
                return;
            }
            havePreviouslyClickedPlay = true;
            if (Options.Sound) _newGameSound.Play();

            SudokuGenerator gen = new SudokuGenerator();
            int numBack = 33;
            SudokuPuzzle puz = gen.Generate(3, numBack);
            puz.GameDifficulty = GameDifficulty.Medium;

            GameSaveFileInstance.GameSave.SudokuPuzzle = puz;
            _gameSaver.SaveGame(GameSaveFileInstance.GameSave);

            _gameplayScreen.ResetBoard(puz);
            _activeScreenHandler.TransitionTo(_gameplayScreen, false);
        }

        /// <summary>
        /// Same flow as the easy handler, with 2 in _diff and 25 as the second argument to
        /// Generate.
        /// </summary>
        private void DifficultySelectScreen_OnHardClick()
        {
            if (havePreviouslyClickedPlay) return;

            if (GameSaveFileInstance.GameSave != null && GameSaveFileInstance.GameSave.SudokuPuzzle != null)
            {
                _activeScreenHandler.TransitionToPopup(_confirmAbandonPopup);
                _diff = 2;
                return;
            }
            havePreviouslyClickedPlay = true;
            if (Options.Sound) _newGameSound.Play();

            SudokuGenerator gen = new SudokuGenerator();
            int numBack = 25;
            SudokuPuzzle puz = gen.Generate(3, numBack);
            puz.GameDifficulty = GameDifficulty.Hard;

            GameSaveFileInstance.GameSave.SudokuPuzzle = puz;
            _gameSaver.SaveGame(GameSaveFileInstance.GameSave);

            _gameplayScreen.ResetBoard(puz);
            _activeScreenHandler.TransitionTo(_gameplayScreen, false);
        }

        /// <summary>
        /// Reloads the saved puzzle into the board without generating or saving anything.
        /// </summary>
        private void DifficultySelectScreen_OnResumeClick()
        {
            SudokuPuzzle puz = GameSaveFileInstance.GameSave.SudokuPuzzle;

            _gameplayScreen.ResetBoard(puz);
            _activeScreenHandler.TransitionTo(_gameplayScreen, false);
        }

        private void MenuScreen_BackClick()
        {
            _activeScreenHandler.ToggleTo(_startScreen);
        }

        /// <summary>
        /// Writes the save only when leaving options, so the options screen can change GameSave as
        /// often as it likes and disk writes happen just once here.
        /// </summary>
        private void OptionsScreen_HomeAndSaveClick()
        {
            _gameSaver.SaveGame(GameSaveFileInstance.GameSave);
            _activeScreenHandler.ToggleTo(_startScreen);
        }

        /// <summary>
        /// Clearing the saved puzzle means the next difficulty click starts straight away instead
        /// of asking to abandon.
        /// </summary>
        private void LevelCompletePopup_HomeClick()
        {
            GameSaveFileInstance.GameSave.SudokuPuzzle = null;
            _gameSaver.SaveGame(GameSaveFileInstance.GameSave);

            _activeScreenHandler.TransitionFromPopup(_startScreen);
        }

        private void ConfirmExitPopup_YesClick()
        {
            Exit();
        }
        /// <summary>
        /// Holds the difficulty chosen just before the abandon prompt opened. It is written as 0, 1
        /// or 2 by the three difficulty handlers and read only by ConfirmPopup_YesClick.
        /// </summary>
        private int _diff;

        /// <summary>
        /// Casts the remembered number to GameDifficulty and keeps 40 as the Generate argument
        /// unless the value is Medium (33) or Hard (25). It replaces and saves the puzzle, then
        /// leaves the popup straight for the gameplay screen.
        /// </summary>
        private void ConfirmPopup_YesClick()
        {
            GameDifficulty difficulty = (GameDifficulty)_diff;

            SudokuGenerator gen = new SudokuGenerator();
            int numBack = 40;

            if (difficulty == GameDifficulty.Medium) numBack = 33;
            if (difficulty == GameDifficulty.Hard) numBack = 25;

            SudokuPuzzle puz = gen.Generate(3, numBack);
            puz.GameDifficulty = difficulty;

            GameSaveFileInstance.GameSave.SudokuPuzzle = puz;
            _gameSaver.SaveGame(GameSaveFileInstance.GameSave);

            _gameplayScreen.ResetBoard(puz);
            _activeScreenHandler.TransitionFromPopup(_gameplayScreen);
        }

        private void LevelSelectScreen_HistoryClick()
        {
            _activeScreenHandler.TransitionFromPopup(_gameplayScreen);
        }

        /// <summary>
        /// Clears the guard so the next visit to difficulty select accepts one click again.
        /// </summary>
        private void StartScreen_PlayClick()
        {
            havePreviouslyClickedPlay = false;
            _activeScreenHandler.ToggleTo(_difficultySelectScreen);

        }

        private void StartScreen_ScoresClick()
        {
            _activeScreenHandler.ToggleTo(_scoreScreen);

        }

        private void StartScreen_OptionsClick()
        {
            _activeScreenHandler.ToggleTo(_optionsScreen);
        }

        private void StartScreen_ExitClick()
        {
            _activeScreenHandler.TransitionToPopup(_confirmExitPopup);
        }

        private void ClosePopup()
        {
            _activeScreenHandler.TransitionFromPopup(true);
        }

        private void CloseExitPopup()
        {
            _activeScreenHandler.TransitionFromPopup(false);
        }

        private void ClosePopupAndSolve()
        {
            _activeScreenHandler.TransitionFromPopup(false);
        }

        /// <summary>
        /// Fixes the virtual canvas at 530 by 800. Resolution maps that canvas onto the real window
        /// or screen, and Draw passes its TransformationMatrix to the sprite batch. The scale
        /// levels are chosen from the real height by the same 800 and 1000 thresholds as
        /// ToggleFullScreen.
        /// </summary>
        protected override void LoadContent()
        {
            _spriteBatch = new SpriteBatch(GraphicsDevice);

            Resolution.SetVirtualResolution(530, 800);
            Resolution.Init(ref this._graphics);
            if (Options.IsFullScreen)
            {
                Resolution.SetResolutionFullScreen();
            }
            else
            {
                Resolution.SetResolutionBasedOnHeight(800, false);
            }

            // Only TextureScales is filled here; ToggleTextureScale cycles through these three
            // values.
            Options.TextureScales = new List<int>() { 1, 2, 3 };

            if (Resolution.Height <= 800)
            {
                Options.TextureScale = 1;
                Options.FontScale = 1;
            }
            else if (Resolution.Height >= 1000)
            {
                Options.TextureScale = 3;
                Options.FontScale = 3;
            }
            else
            {
                Options.TextureScale = 2;
                Options.FontScale = 2;
            }

            Resolution.RecreateScaleMatrix();

            ContentManager3 cm = new ContentManager3(Content);

            // Loaded synchronously, unlike the queued fonts, because the loading screen needs it
            // from the first frame.
            this.font = cm.Load<SpriteFont2>("File");

            PrimitiveLine.SetContent(Content);

            base.LoadContent();
        }

        /// <summary>
        /// Runs loading work every frame, then handles debug keys, exit input and, once loaded, the
        /// combo check, background, screen transitions and components.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // Called before the _loaded check so loading advances on frames when the game cannot
            // yet run.
            HandleLoading();

            TouchPanel2.Update();

            Resolution.RecreateScaleMatrix();

            // Each debug key fires once per press: it must be up in prevKeyboard and down now.
            // prevKeyboard is only refreshed inside the loaded branch, so before loading it stays
            // at its default state.
            if (!prevKeyboard.IsKeyDown(Keys.D1))
            {
                if (Keyboard.GetState().IsKeyDown(Keys.D1) && Options.DebugMode == true)
                {
                    this.ToggleTextureScale();
                }
            }

            if (!prevKeyboard.IsKeyDown(Keys.D2))
            {
                if (Keyboard.GetState().IsKeyDown(Keys.D2) && Options.DebugMode == true)
                {
                    this.ToggleFontScale();
                }
            }

            if (!prevKeyboard.IsKeyDown(Keys.Space))
            {
                if (Keyboard.GetState().IsKeyDown(Keys.Space) && Options.DebugMode == true)
                {
                    Resolution.SetNextResolution(false);
                }
            }

            if (!prevKeyboard.IsKeyDown(Keys.Tab))
            {
                if (Keyboard.GetState().IsKeyDown(Keys.Tab) && Options.DebugMode == true)
                {
                    ToggleFullScreen();
                }
            }

            // Escape or the pad back button exits immediately, without the confirm popup that the
            // start screen's exit button uses.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();
            _fps.Update(gameTime);

            if (_loaded)
            {
                this._debugComboInputHandler.Update();
                this._debugComboTouchHandler.Update();

                // Keeps only the last six letters so old input cannot block a match. For example,
                // "LUUDDLL" is cut to "UUDDLL", which matches the texture combo. Each match clears
                // the buffer so the same letters cannot fire twice.
                currTouchCombo = currTouchCombo.Substring(Math.Max(0, currTouchCombo.Length - _textureScaleCombo.Length));
                if (currTouchCombo == _textureScaleCombo)
                {
                    currTouchCombo = "";
                    ToggleTextureScale();
                } //UUDDLL
                else if (currTouchCombo == _fontScaleCombo)
                { //UUDDRR
                    currTouchCombo = "";
                    this.ToggleFontScale();
                }
                else if (currTouchCombo == _debugModeCombo)
                { //UUDDLR
                    currTouchCombo = "";
                    // The secret combo flips debug mode, which turns on the keyboard shortcuts
                    // above and the DrawDebug overlay.
                    Options.DebugMode = !Options.DebugMode;
                }

                StaticBackgroundFloatingBlocks.Update(gameTime);
                this._activeScreenHandler.UpdateTransition(gameTime);

                // The order is UpdateBefore then UpdateAfter, with nothing between them in this
                // method.
                this._ih.UpdateBefore();
                this._ih.UpdateAfter();

                // Taken after every key check so the next frame compares against this frame's
                // state.
                prevKeyboard = Keyboard.GetState();

                // base.Update updates the Components added in LoadScreens, so no screen updates
                // before loading finishes.
                base.Update(gameTime);
            }
        }

        private KeyboardState prevKeyboard;

        /// <summary>
        /// Does one step of staged loading per frame. It calls LoadScreens once the texture queue
        /// is empty, even if the last batch is still pending. It loads up to two fonts. It starts a
        /// new texture batch only when none is pending. It then checks pending textures and drops
        /// those whose Texture is set.
        /// </summary>
        private void HandleLoading()
        {
            if (_screenLoadCalled == false && _texturesToLoad.Count == 0)
            {
                _screenLoadCalled = true;
                LoadScreens();
            }

            if (_fontsToLoad.Count > 0)
            {
                // Up to two fonts per frame. The returned font is not stored; each call only moves
                // the queue forward.
                for (int i = 2; i > 0 && _fontsToLoad.Count > 0; i--)
                {
                    ContentManager3 fontCm = new ContentManager3(Content);
                    fontCm.Load<SpriteFont2>(_fontsToLoad[0]);
                    this._fontsToLoad.RemoveAt(0);
                }
            }

            // A new batch starts only after every earlier pending texture is ready, so at most
            // NoOfTexturesToLoadInBatch are pending at once.
            if (this._texturesToLoad.Count > 0 && this._texturesLoading.Count == 0)
            {
                for (int i = NoOfTexturesToLoadInBatch; i > 0 && this._texturesToLoad.Count > 0; i--)
                {
                    ContentManager2 cm = new ContentManager2(Content);

                    Texture2D2 t = cm.Load<Texture2D2>(this._texturesToLoad[0]);
                    _texturesLoading.Add(t);
                    this._texturesToLoad.RemoveAt(0);
                }
            }

            if (_texturesLoading.Count > 0)
            {
                // One character per frame with textures pending. Draw shows half the length in
                // dots, so six frames give "Loading...".
                _loadingString = _loadingString + '.';
                int i = NoOfTexturesToLoadInBatch;
                // Only the head is checked on each pass, so a texture that is not ready stops
                // removal for this frame, and it is retried on the next frame.
                while (i > 0 && _texturesLoading.Count > 0)
                {
                    i--;
                    if (_texturesLoading[0].Texture != null)
                    {
                        _texturesLoading.RemoveAt(0);
                    }
                }
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            // Only the full-screen path calls Resolution.BeginDraw before the sprite batch starts.
            if (Options.IsFullScreen)
            {
                Resolution.BeginDraw();
            }

            //Stream opening, must have alpha blending for textures
            this._spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, Resolution.TransformationMatrix);

            // Deferred mode holds all sprite draws until End, so the Clear calls below run before
            // this FPS draw reaches the screen and do not erase it.
            _fps.Draw(_spriteBatch);

            if (_loaded)
            {
                // Clears to a fixed tan background before the screens are drawn.
                this.GraphicsDevice.Clear(new Color(211, 191, 143));

                // Components are drawn by hand because base.Draw is never called. Going from last
                // to first puts earlier-added components, the popups, on top of later ones such as
                // the gameplay screen.
                for (int i = this.Components.Count - 1; i >= 0; i--)
                {
                    if (this.Components[i] is DrawableGameComponent &&
                        ((DrawableGameComponent)this.Components[i]).Visible)
                    {
                        ((DrawableGameComponent)this.Components[i]).Draw(gameTime);
                    }
                }

                // Drawn after every component, so whatever the transition handler renders sits
                // above the screens.
                _activeScreenHandler?.Draw(_spriteBatch);

                if (!Options.IsMobile)
                {
                    MouseState mouseState = Mouse.GetState();
                    bool mouseDown = (mouseState.LeftButton == ButtonState.Pressed);

                    // The batch draws in virtual coordinates, so the raw mouse position is divided
                    // by Resolution.Scale. The offset of 5 left and 4 up lines the sprite tip with
                    // the pointer. Pressing the button moves it back down 4 and tilts it by -0.1
                    // radians as click feedback.
                    Vector2 drawPos = new Vector2(
                        mouseState.Position.X - 5, mouseState.Position.Y - 4 + (mouseDown ? 4 : 0)) 
                                        / Resolution.Scale;

                    // The cursor is skipped whenever the mouse reports exactly (0, 0).
                    if (new Vector2(mouseState.Position.X, mouseState.Position.Y) != Vector2.Zero)
                    {
                        this._spriteBatch.Draw(this._cursor,
                                drawPos,
                                null,
                                Color.White,
                                0f - (mouseDown ? 0.1f : 0f),
                                new Vector2(0, 0), 1.0f,
                                SpriteEffects.None, 0);
                    }
                }



                if (Options.DebugMode)
                {
                    DrawDebug();
                }
            }
            else
            {
                GraphicsDevice.Clear(Color.Black);

                // Draws "Loading" plus one dot for every two frames counted in _loadingString,
                // near the screen centre.
                string loadingString = "Loading" + new string('.', _loadingString.Length / 2);
                Vector2 loadingStringPosition = new Vector2(Resolution.ScreenWidth / 2f - font.MeasureString("Loading").X * 0.5f - 50, Resolution.VirtualHeight / 2f);
                _spriteBatch.DrawString(font, loadingString, loadingStringPosition, Color.White, 0, Vector2.One, 1.0f, SpriteEffects.None, 0);

                foreach (SpriteFont2 f in _fontsLoading)
                {
                    // Each font in _fontsLoading gets a single black dot drawn at (-100, -100).
                    this._spriteBatch.DrawString(f, ".", Vector2.One * -100, Color.Black, 0, Vector2.One, 1.0f, SpriteEffects.None, 0);
                }
            }


            //Stream close
            this._spriteBatch.End();
        }

        /// <summary>
        /// Draws the debug overlay: FPS while it is between 5 and 49, then a marker and coordinates
        /// for each touch, then the resolution values in rows 20 units apart starting at (70, 70).
        /// </summary>
        private void DrawDebug()
        {
            Vector2 debugPos = new Vector2(Resolution.Left + 8, Resolution.VirtualHeight - 14);


            if (_fps.Fps < 49 && _fps.Fps > 5)
                DrawShadowedString(font, "FPS: " + _fps.Fps.ToString("0.00"), new Vector2(Resolution.Right - 70, debugPos.Y), Color.White);

            //touch
            TouchCollection touches = TouchPanel2.GetState();
            foreach (TouchLocation touch in touches)
            {
                // Touch positions come in screen pixels and are divided by Resolution.Scale to
                // line up with the virtual canvas used by the batch.
                PrimitiveLine.DrawCircle(_spriteBatch, new Vector2(touch.Position.X, touch.Position.Y) / Resolution.Scale, 10, 10, Color.Red);

                // The first label shows virtual coordinates and the label 15 units below shows raw
                // ones, so the two can be compared for scaling errors.
                _spriteBatch.DrawString(font, $"{(int)(touch.Position.X / Resolution.Scale)},{(int)(touch.Position.Y / Resolution.Scale)}", new Vector2(touch.Position.X / Resolution.Scale, touch.Position.Y / Resolution.Scale), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                _spriteBatch.DrawString(font, $"{touch.Position.X},{touch.Position.Y}", new Vector2(touch.Position.X / Resolution.Scale, touch.Position.Y / Resolution.Scale) + new Vector2(0, 15), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                // The state label is shown only when a touch is not in the Moved state, so press
                // and release frames stand out.
                if (touch.State != TouchLocationState.Moved)
                    _spriteBatch.DrawString(font, $"state: {touch.State}", new Vector2(touch.Position.X / Resolution.Scale, touch.Position.Y / Resolution.Scale) + new Vector2(0, 55), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            }
            //Draw resolution vars
            int i = 0;
            int debugYWidth = 20;
            Vector2 pos = new Vector2(70, 70);
            // The i++ in each row sets that row's vertical offset, so adding or removing a line
            // shifts everything below it.
            DrawShadowedString(font, "Resolution: " + Resolution.Width + "x" + Resolution.Height, pos + new Vector2(0f, debugYWidth * i++), Color.White);
            DrawShadowedString(font, "Screen: " + Resolution.ScreenWidth + "x" + Resolution.ScreenHeight, pos + new Vector2(0f, debugYWidth * i++), Color.White);
            DrawShadowedString(font, "Virtual Resolution: " + Resolution.VirtualWidth + "x" + Resolution.VirtualHeight, pos + new Vector2(0f, debugYWidth * i++), Color.White);
            DrawShadowedString(font, "Scale: " + Resolution.Scale.ToString(), pos + new Vector2(0f, debugYWidth * i++), Color.White);
            DrawShadowedString(font, "VerticalOffsetScale: " + Resolution.VerticalOffsetScale.ToString(), pos + new Vector2(0f, debugYWidth * i++), Color.White);
            DrawShadowedString(font, "HorizontalOffsetScale: " + Resolution.HorizontalOffsetScale.ToString(), pos + new Vector2(0f, debugYWidth * i++), Color.White);
        }

        /// <summary>
        /// Draws the text twice: first in black shifted by (1, 1), then in the given colour on top,
        /// so it stays readable on any background.
        /// </summary>
        private void DrawShadowedString(SpriteFont2 font, string value, Vector2 position, Color color)
        {
            _spriteBatch.DrawString(font, value, position + new Vector2(1.0f, 1.0f), Color.Black, 0, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0);
            _spriteBatch.DrawString(font, value, position, color, 0, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0);
        }
    }
}
