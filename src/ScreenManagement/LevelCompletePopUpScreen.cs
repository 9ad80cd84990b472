using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using Color = Microsoft.Xna.Framework.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using DrareVik.Sudoku.Shared.Generator;

namespace DrareVik.Sudoku.Shared.ScreenManagement
{
    /// <summary>
    /// Level-complete popup. First a quick whole-screen fade driven by transitionOffset, then 14
    /// staggered slots reveal the flag, stars, result values, earned medals and finally the
    /// buttons.
    /// </summary>
    public class LevelCompletePopUpScreen : GameScreen
    {
        private readonly MenuIconButton _replayButton;
        private readonly MenuIconButton _historyButton;
        private readonly MenuIconButton _homeButton;
        private Texture2D2 _backdrop;
        private Texture2D2 _innerBackdrop;
        private Texture2D _transitionOverlay;
        private Texture2D2 _scoreSeparator;
        private Texture2D2 _bannerTexture;
        private Texture2D2 _starBigTexture;
        private Texture2D2 _starSmallTexture;
        private Texture2D2 _flagTexture;
        private Texture2D2 _medalGold;
        private SoundEffect _medalSound;
        private SoundEffect _scoreSound;

        private bool _medal1SoundPlayed = false;
        private bool _medal2SoundPlayed = false;
        private bool _medal3SoundPlayed = false;

        private bool _score1SoundPlayed = false;
        private bool _score2SoundPlayed = false;
        private bool _score3SoundPlayed = false;
        private bool _score4SoundPlayed = false;

        public int DifficultyCompleted { get; set; }

        /// <summary>
        /// Starts at 30 and decays toward 0. The overlay, panels and labels fade in as it falls,
        /// and the buttons ignore clicks until it is under 3.
        /// </summary>
        private float MAX_TRANSITION_OFFSET = 30f;
        private float transitionOffset;
        /// <summary>
        /// A new slot starts every 20 frames, and each slot animates over 30 frames, counted at 60
        /// per second.
        /// </summary>
        private float maxTTL = 20;
        private float maxTTLTile = 30;
        private float TTL;
        private int _transitionIndex;
        /// <summary>
        /// Slot use: 0 is the flag, 1 the big stars, 2 the small stars, and 3 to 6 the four result
        /// values with their sounds. Earned medals take slots from 8 upward, and the buttons take
        /// the slot after them.
        /// </summary>
        private float[] _transitionTrackerTTL = new float[14];

        private readonly InputHandler _ih;

        private bool buttonsVisible = false;
        private string _text = "you did it!";
        private SpriteFontWithLetterSpacing spriteFont;
        private SpriteFontWithLetterSpacing bannerFont;

        public event InputEventWithInt OnContinueClick = (int c) => { };
        public event InputEvent OnExitClick = () => { };
        public event InputEventWithInt OnReplayClick = (int c) => { };
        public event InputEvent OnHistoryClick = () => { };
        public event InputEvent OnSoundToggleClick = () => { };
        public event InputEvent OnFullScreenToggleClick = () => { };
        public delegate void InputEvent();
        public delegate void InputEventWithInt(int levelNumber);

        public LevelCompletePopUpScreen(Game game, SpriteBatch spriteBatch, Action triggerGameSolveAction)
            : base(game, spriteBatch)
        {
            transitionOffset = MAX_TRANSITION_OFFSET;

            // The buttons sit at ScreenHeight/2 + 280 when VerticalOffsetScale is 0 and at + 330
            // when it is 1, spaced 120 px apart.
            float _replayY = Resolution.ScreenHeight / 2f + 330f + 50f * Resolution.VerticalOffsetScale - 50f;
            int offset = 120;

            _replayButton = new MenuIconButton(
                game,
                new Vector2(Resolution.ScreenWidth / 2f - offset, _replayY),
                "soundOn",
                0f,
                "button_replay",
                "button_replay_pressed",
                SoundPaths.NewGame);

            _replayButton.OnAction += () => {
                if (Visible == false)
                    return;

                // Clicks are ignored in three cases: while the popup is hidden, while it is still
                // sliding in (offset 3 or more), and until the buttons' slot has finished.
                if (Math.Abs(transitionOffset) >= MAX_TRANSITION_OFFSET * 0.1f)
                    return;

                if (buttonsVisible == false)
                    return;

                OnReplayClick(DifficultyCompleted);
            };

            _historyButton = new MenuIconButton(
                game,
                new Vector2(Resolution.ScreenWidth / 2f, _replayY),
                "soundOn",
                0f,
                "button_history",
                "button_history_pressed",
                SoundPaths.GenericButton);

            _historyButton.OnAction += () => {
                if (Visible == false)
                    return;

                if (Math.Abs(transitionOffset) >= MAX_TRANSITION_OFFSET * 0.1f)
                    return;

                if (buttonsVisible == false)
                    return;

                // The solve action runs before OnHistoryClick is raised.
                triggerGameSolveAction.Invoke();
                OnHistoryClick();
            };

            _homeButton = new MenuIconButton(
                game,
                new Vector2(Resolution.ScreenWidth / 2f + offset, _replayY),
                "soundOn",
                0f,
                "button_home",
                "button_home_pressed",
                SoundPaths.GenericButton);

            _homeButton.OnAction += () => {
                if (Visible == false)
                    return;

                if (Math.Abs(transitionOffset) >= MAX_TRANSITION_OFFSET * 0.1f)
                    return;

                if (buttonsVisible == false)
                    return;

                OnExitClick();
            };

            _ih = new InputHandler();
        }

        public void LoadContent(ContentManager content)
        {
            ContentManager2 cm = new ContentManager2(content);
            _backdrop = cm.Load<Texture2D2>("Assets/sudoku/panel_light");
            _innerBackdrop = cm.Load<Texture2D2>("Assets/sudoku/panel_inner");
            _transitionOverlay = content.Load<Texture2D>("Assets/pixel8-grey");

            _scoreSeparator = cm.Load<Texture2D2>("Assets/sudoku/score_separator");
            _flagTexture = cm.Load<Texture2D2>("Assets/sudoku/flag");
            _starBigTexture = cm.Load<Texture2D2>("Assets/sudoku/star_big");
            _starSmallTexture = cm.Load<Texture2D2>("Assets/sudoku/star_small");
            _bannerTexture = cm.Load<Texture2D2>("Assets/sudoku/banner");

            _medalSound = content.Load<SoundEffect>(SoundPaths.ScoreMedalAppear);
            _scoreSound = content.Load<SoundEffect>(SoundPaths.ScoreAppear);

            _medalGold = cm.Load<Texture2D2>("Assets/sudoku/medal_gold");
            spriteFont = new SpriteFontWithLetterSpacing("Kenney Future Narrow", 32, 400, 0.85f);
            spriteFont.LoadContent(content);

            bannerFont = new SpriteFontWithLetterSpacing("Kenney Future Narrow", 55, 400, 0.8f);
            bannerFont.LoadContent(content);

            _replayButton.LoadContent(content);
            _historyButton.LoadContent(content);
            _homeButton.LoadContent(content);
        }

        public int Time { get; set; }
        public int Moves { get; set; }
        public int Score { get; set; }
        public int Mistakes { get; set; }
        public GameDifficulty GameDifficulty { get; set; }

        public int EasyBestScore { get; set; } = 0;
        public int EasyBestTime { get; set; } = 0;
        public int MediumBestScore { get; set; } = 0;
        public int MediumBestTime { get; set; } = 0;
        public int HardBestScore { get; set; } = 0;
        public int HardBestTime { get; set; } = 0;

        public void UpdatePos()
        {
            float currY = Resolution.ScreenHeight / 2f + 330f + 50f * Resolution.VerticalOffsetScale - 50f;
            int offset = 120;

            _replayButton.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f - offset, currY));
            _historyButton.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f, currY));
            _homeButton.UpdatePos(new Vector2(Resolution.ScreenWidth / 2f + offset, currY));
        }

        public override void Show()
        {
            UpdatePos();

            // Without a save, the values from the previous showing are kept.
            if (GameSaveFileInstance.GameSave != null && GameSaveFileInstance.GameSave.SudokuPuzzle != null)
            {
                Time = GameSaveFileInstance.GameSave.SudokuPuzzle.Time;
                Moves = GameSaveFileInstance.GameSave.SudokuPuzzle.Moves;
                Score = GameSaveFileInstance.GameSave.SudokuPuzzle.Score;
                Mistakes = GameSaveFileInstance.GameSave.SudokuPuzzle.Mistakes;
                GameDifficulty = GameSaveFileInstance.GameSave.SudokuPuzzle.GameDifficulty;
                EasyBestScore = GameSaveFileInstance.GameSave.EasyBestScore;
                EasyBestTime = GameSaveFileInstance.GameSave.EasyBestTime;
                MediumBestScore = GameSaveFileInstance.GameSave.MediumBestScore;
                MediumBestTime = GameSaveFileInstance.GameSave.MediumBestTime;
                HardBestScore = GameSaveFileInstance.GameSave.HardBestScore;
                HardBestTime = GameSaveFileInstance.GameSave.HardBestTime;
            }

            transitionOffset = MAX_TRANSITION_OFFSET;

            // Chained ternaries pick the stored best for this difficulty, with Easy as the
            // fallback for any other value.
            int score = EasyBestScore;
            score = GameDifficulty == GameDifficulty.Medium ? MediumBestScore : score;
            score = GameDifficulty == GameDifficulty.Hard ? HardBestScore : score;
            int time = EasyBestTime;
            time = GameDifficulty == GameDifficulty.Medium ? MediumBestTime : time;
            time = GameDifficulty == GameDifficulty.Hard ? HardBestTime : time;
            // One medal each for equalling the stored best score, equalling the stored best time,
            // and making no mistakes. Three medals give "FANTASTIC!", two give "awesome!".
            int medalCount = 0;
            if (Score == score)
                medalCount++;
            if (Time == time)
                medalCount++;
            if (Mistakes == 0)
                medalCount++;

            if (medalCount == 3)
                _text = "FANTASTIC!";
            else if (medalCount == 2)
                _text = "awesome!";
            else
                _text = "you did it!";

            // Resetting also clears the played flags, so every sound plays again on the next
            // showing.
            ResetTransition();
            base.Show();
        }

        private void ResetTransition()
        {
            TTL = 0;
            _transitionIndex = 0;
            for (int i = 0; i < _transitionTrackerTTL.Length; i++)
            {
                _transitionTrackerTTL[i] = 0;
            }

            _medal1SoundPlayed = false;
            _medal2SoundPlayed = false;
            _medal3SoundPlayed = false;

            _score1SoundPlayed = false;
            _score2SoundPlayed = false;
            _score3SoundPlayed = false;
            _score4SoundPlayed = false;
        }

        /// <summary>
        /// Returns 0 until the slot has started, then eases out from 0 to 1. sin(x + π/2) equals
        /// cos(x), and x goes from π/2 to 0 as the tracker counts 30 down to 0. With 15 frames left
        /// it gives about 0.71.
        /// </summary>
        private float GetPercent(int transitionIndex)
        {
            if (_transitionIndex <= transitionIndex)
                return 0;

            return (float)Math.Sin(_transitionTrackerTTL[transitionIndex] / maxTTLTile * Math.PI / 2d + Math.PI / 2d);
        }

        /// <summary>
        /// Linear fade for the same slot: 0 before it starts, then (30 - frames left)/30. For
        /// example, 15 frames left gives 0.5.
        /// </summary>
        private Color GetColorPercent(int transitionIndex)
        {
            return Color.White * (_transitionIndex <= transitionIndex ? 0 : ((maxTTLTile - _transitionTrackerTTL[transitionIndex]) / maxTTLTile));
        }

        /// <summary>
        /// Frames left in the slot, used as a shrinking vertical offset: 30 at the start and 0 when
        /// done.
        /// </summary>
        private float GetTransitionOffset(int transitionIndex)
        {
            return _transitionTrackerTTL[transitionIndex];
        }

        public class ListItem
        {
            public string text;
            public Vector2 pos;
            public Color color;
            public Color shadow;
        }

        public override void Update(GameTime gameTime)
        {
            TTL -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            TTL = Math.Max(0, TTL);

            for (int i = 0; i < _transitionTrackerTTL.Length; i++)
            {
                _transitionTrackerTTL[i] -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
                _transitionTrackerTTL[i] = Math.Max(0, _transitionTrackerTTL[i]);
            }

            // Math.Max clamps to exactly 0, so this equality holds. Slot 0 starts on the first
            // Update after ResetTransition, and slot k starts about 20k frames later.
            if (TTL == 0)
            {
                TTL = maxTTL;
                if (_transitionIndex < _transitionTrackerTTL.Length)
                {
                    _transitionTrackerTTL[_transitionIndex] = maxTTLTile;
                    _transitionIndex++;
                }
            }

            _ih.Update();

            float timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds * 60;

            // Shrinks by a fifth of itself per 60 Hz frame: 30, 24, 19.2, and so on, falling under
            // 3 after 11 frames. A long frame can overshoot past 0, hence the clamp.
            transitionOffset = Math.Max(transitionOffset - 6 * timeDelta * (transitionOffset / MAX_TRANSITION_OFFSET), 0);

            _replayButton.Update(gameTime);
            _historyButton.Update(gameTime);
            _homeButton.Update(gameTime);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Both values run from 0 to 1 as transitionOffset falls from 30 to 0.
            Color highLightColor = Color.White * ((MAX_TRANSITION_OFFSET - transitionOffset) / MAX_TRANSITION_OFFSET);
            float alpha = ((MAX_TRANSITION_OFFSET - transitionOffset) / MAX_TRANSITION_OFFSET);
            Color TextColor = new Color(109, 84, 58);
            Color TextColorShadow = new Color(229, 229, 229);
            Color listColor = new Color(96, 96, 96) * alpha;
            Color listHighlightColor = new Color(211, 191, 143) * alpha;
            Color scoreColor = new Color(96, 96, 96) * alpha;
            Color scoreHighLightColor = new Color(236, 227, 206) * alpha;

            // A 1x1 texel is stretched to the screen size plus one pixel, so no edge row or column
            // is left uncovered.
            spriteBatch.Draw(_transitionOverlay,
                    new Vector2(0, 0), new Rectangle(0, 0, 1, 1), Color.White * ((MAX_TRANSITION_OFFSET - transitionOffset) / MAX_TRANSITION_OFFSET), 0,
                    Vector2.Zero, new Vector2(Resolution.ScreenWidth, Resolution.ScreenHeight) + Vector2.One, SpriteEffects.None, 0);

            var listItems = new List<ListItem>();
            int listVertOffset = 27;
            int listheight = 65;
            float defaultWidth = 440;

            // 55 + 27 * 11 = 352 px tall.
            float height = 55 + listVertOffset * 11;
            // The panels start 15 px low (half of transitionOffset) and rise into place.
            Vector2 backPos = new Vector2(Resolution.ScreenWidth / 2f - defaultWidth / 2f, (Resolution.ScreenHeight / 2f) - 85 + transitionOffset * 0.5f);
            PanelDrawer.DrawPanel(spriteBatch, listheight, _backdrop, backPos, defaultWidth, height, highLightColor);

            float percentVis = (MAX_TRANSITION_OFFSET - transitionOffset) / MAX_TRANSITION_OFFSET;

            Vector2 LabelPos = new Vector2(Resolution.ScreenWidth / 2f + 40, (Resolution.ScreenHeight / 2f) - 34 + transitionOffset * 0.5f);

            var difficultyText = "easy";
            difficultyText = GameDifficulty == GameDifficulty.Medium ? "medium" : difficultyText;
            difficultyText = GameDifficulty == GameDifficulty.Hard ? "hard" : difficultyText;
            int score = EasyBestScore;
            score = GameDifficulty == GameDifficulty.Medium ? MediumBestScore : score;
            score = GameDifficulty == GameDifficulty.Hard ? HardBestScore : score;
            var bestScoreText = $"{score}";

            int time = EasyBestTime;
            time = GameDifficulty == GameDifficulty.Medium ? MediumBestTime : time;
            time = GameDifficulty == GameDifficulty.Hard ? HardBestTime : time;

            // Seconds are shown as mm:ss, so 125 becomes 02:05. Times of 100 minutes or more show
            // three minute digits.
            var bestTimeText = $"{((time / 60)).ToString("D2")}:{((time % 60)).ToString("D2")}";
            var label = "Difficulty:";
            // Values are only queued here, together with the label's position. They are drawn
            // later with their own slot animation.
            listItems.Add(new ListItem() { text = difficultyText, pos = LabelPos, color = listColor, shadow = listHighlightColor });
            // Subtracting the label's size makes it end at LabelPos, so labels are right-aligned
            // on one column and values start to its right.
            Vector2 shadowOffset = new Vector2(-spriteFont.MeasureString(label).X, -spriteFont.MeasureString(label).Y);
            spriteFont.DrawString(spriteBatch, label, LabelPos + Vector2.One * 2 + shadowOffset, listHighlightColor * percentVis);
            spriteFont.DrawString(spriteBatch, label, LabelPos + shadowOffset, listColor * percentVis);
            LabelPos += new Vector2(0, listVertOffset);

            _scoreSeparator.Draw(spriteBatch, LabelPos + new Vector2(-40, -18), highLightColor, 0, new Vector2(_scoreSeparator.Texture.Width / 2f, _scoreSeparator.Texture.Height / 2f));
                    
            Vector2 medalOffsetPos = new Vector2(23, -46);
            float medalScale = 0.7f;

            LabelPos += new Vector2(0, listVertOffset);
            label = "Mistakes:";
            listItems.Add(new ListItem() { text = $"{Mistakes}", pos = LabelPos, color = listColor, shadow = listHighlightColor });
            shadowOffset = new Vector2(-spriteFont.MeasureString(label).X, -spriteFont.MeasureString(label).Y);
            spriteFont.DrawString(spriteBatch, label, LabelPos + Vector2.One * 2 + shadowOffset, listHighlightColor * percentVis);
            spriteFont.DrawString(spriteBatch, label, LabelPos + shadowOffset, listColor * percentVis);
            LabelPos += new Vector2(0, listVertOffset);

            _scoreSeparator.Draw(spriteBatch, LabelPos + new Vector2(-40, -18), highLightColor, 0, new Vector2(_scoreSeparator.Texture.Width / 2f, _scoreSeparator.Texture.Height / 2f));

            bool missed1 = Mistakes != 0;
            if (Mistakes == 0)
            {
                // The medal slides 20 px left into place as its slot advances.
                spriteBatch.Draw(_medalGold, LabelPos + new Vector2(spriteFont.MeasureString($"{Mistakes}").X + 20 - GetPercent(8) * 20, 0) + medalOffsetPos, null,
                            GetColorPercent(8),
                            0, new Vector2(_medalGold.Texture.Width / 2f, _medalGold.Texture.Height / 2f), medalScale, SpriteEffects.None, 0);

                // Played once, when the medal's slot progress first rises above 0, and only with
                // sound on.
                if (Options.Sound == true && _medal1SoundPlayed == false)
                {
                    if (GetPercent(8) > 0)
                    {
                        _medalSound.Play();
                        _medal1SoundPlayed = true;
                    }
                }
            }
            LabelPos += new Vector2(0, listVertOffset);
            label = "Score:";

            listItems.Add(new ListItem() { text = $"{Score}", pos = LabelPos, color = listColor, shadow = listHighlightColor });
            shadowOffset = new Vector2(-spriteFont.MeasureString(label).X, -spriteFont.MeasureString(label).Y);
            spriteFont.DrawString(spriteBatch, label, LabelPos + Vector2.One * 2 + shadowOffset, listHighlightColor * percentVis);
            spriteFont.DrawString(spriteBatch, label, LabelPos + shadowOffset, listColor * percentVis);

            LabelPos += new Vector2(0, listVertOffset);

            _scoreSeparator.Draw(spriteBatch, LabelPos + new Vector2(-40, -18), highLightColor, 0, new Vector2(_scoreSeparator.Texture.Width / 2f, _scoreSeparator.Texture.Height / 2f));

            bool missed2 = Score != score;
            if (Score == score)
            {
                // A medal's slot moves one earlier for every medal above it that was missed, so
                // earned medals follow each other without gaps. For example, a mistake moves the
                // score medal from slot 9 to slot 8.
                spriteBatch.Draw(_medalGold, LabelPos + new Vector2(spriteFont.MeasureString($"{Score}").X + 20 - GetPercent((9 - (missed1 ? 1 : 0))) * 20, 0) + medalOffsetPos, null,
                            GetColorPercent((9 - (missed1 ? 1 : 0))),
                            0, new Vector2(_medalGold.Texture.Width / 2f, _medalGold.Texture.Height / 2f), medalScale, SpriteEffects.None, 0);

                if (Options.Sound == true && _medal2SoundPlayed == false)
                {
                    if (GetPercent((9 - (missed1 ? 1 : 0))) > 0)
                    {
                        _medalSound.Play();
                        _medal2SoundPlayed = true;
                    }
                }
            }

            LabelPos += new Vector2(0, listVertOffset);
            label = "Time:";
            listItems.Add(new ListItem() { text = $"{((Time / 60)).ToString("D2")}:{((Time % 60)).ToString("D2")}", pos = LabelPos, color = listColor, shadow = listHighlightColor });
            shadowOffset = new Vector2(-spriteFont.MeasureString(label).X, -spriteFont.MeasureString(label).Y);
            spriteFont.DrawString(spriteBatch, label, LabelPos + Vector2.One * 2 + shadowOffset, listHighlightColor * percentVis);
            spriteFont.DrawString(spriteBatch, label, LabelPos + shadowOffset, listColor * percentVis);
            LabelPos += new Vector2(0, listVertOffset);

            bool missed3 = Time != time;
            if (Time == time)
            {
                spriteBatch.Draw(_medalGold, LabelPos + new Vector2(spriteFont.MeasureString($"{((Time / 60)).ToString("D2")}:{((Time % 60)).ToString("D2")}").X + 20 - GetPercent((10 - (missed1 ? 1 : 0)) - (missed2 ? 1 : 0)) * 20, 0) + medalOffsetPos, null,
                            GetColorPercent((10 - (missed1 ? 1 : 0) - (missed2 ? 1 : 0))),
                            0, new Vector2(_medalGold.Texture.Width / 2f, _medalGold.Texture.Height / 2f), medalScale, SpriteEffects.None, 0);

                if (Options.Sound == true && _medal3SoundPlayed == false)
                {
                    if (GetPercent((10 - (missed1 ? 1 : 0)) - (missed2 ? 1 : 0)) > 0)
                    {
                        _medalSound.Play();
                        _medal3SoundPlayed = true;
                    }
                }
            }
            LabelPos += new Vector2(0, listVertOffset);

            int listVertOffset2 = 24;
            float defaultWidth2 = 400;
            // 50 + 27 * 2 = 104 px tall.
            float height2 = 50 + listVertOffset * 2;
            Vector2 backPos2 = new Vector2(Resolution.ScreenWidth / 2f - defaultWidth2 / 2f, LabelPos.Y - 42f + transitionOffset * 0.5f);
            PanelDrawer.DrawPanel(spriteBatch, listVertOffset2, _innerBackdrop, backPos2, defaultWidth2, height2, highLightColor);

            label = "Best Score:";
            // The best value starts 10 px right of LabelPos, while its label ends at LabelPos.
            shadowOffset = new Vector2(10, -spriteFont.MeasureString(label).Y);
            spriteFont.DrawString(spriteBatch, bestScoreText, LabelPos + Vector2.One * 2 + shadowOffset, scoreHighLightColor * percentVis);
            spriteFont.DrawString(spriteBatch, bestScoreText, LabelPos + shadowOffset, scoreColor * percentVis);

            shadowOffset = new Vector2(-spriteFont.MeasureString(label).X, -spriteFont.MeasureString(label).Y);
            spriteFont.DrawString(spriteBatch, label, LabelPos + Vector2.One * 2 + shadowOffset, scoreHighLightColor * percentVis);
            spriteFont.DrawString(spriteBatch, label, LabelPos + shadowOffset, scoreColor * percentVis);

            LabelPos += new Vector2(0, listVertOffset);

            _scoreSeparator.Draw(spriteBatch, LabelPos + new Vector2(-40, -18), highLightColor, 0, new Vector2(_scoreSeparator.Texture.Width / 2f, _scoreSeparator.Texture.Height / 2f));

            LabelPos += new Vector2(0, listVertOffset);

            label = "Best Time:";
            shadowOffset = new Vector2(10, -spriteFont.MeasureString(label).Y);
            spriteFont.DrawString(spriteBatch, bestTimeText, LabelPos + Vector2.One * 2 + shadowOffset, scoreHighLightColor * percentVis);
            spriteFont.DrawString(spriteBatch, bestTimeText, LabelPos + shadowOffset, scoreColor * percentVis);

            shadowOffset = new Vector2(-spriteFont.MeasureString(label).X, -spriteFont.MeasureString(label).Y);
            spriteFont.DrawString(spriteBatch, label, LabelPos + Vector2.One * 2 + shadowOffset, scoreHighLightColor * percentVis);
            spriteFont.DrawString(spriteBatch, label, LabelPos + shadowOffset, scoreColor * percentVis);

            int index = 0;
            foreach (var item in listItems)
            {
                // The four score sounds follow slots 3 to 6, the same slots that reveal the four
                // queued values. The flags keep each sound to one play even though these checks
                // run for every item.
                if (Options.Sound == true && _score1SoundPlayed == false)
                {
                    if (GetPercent(3) > 0)
                    {
                        _scoreSound.Play();
                        _score1SoundPlayed = true;
                    }
                }
                if (Options.Sound == true && _score2SoundPlayed == false)
                {
                    if (GetPercent(4) > 0)
                    {
                        _scoreSound.Play();
                        _score2SoundPlayed = true;
                    }
                }
                if (Options.Sound == true && _score3SoundPlayed == false)
                {
                    if (GetPercent(5) > 0)
                    {
                        _scoreSound.Play();
                        _score3SoundPlayed = true;
                    }
                }
                if (Options.Sound == true && _score4SoundPlayed == false)
                {
                    if (GetPercent(6) > 0)
                    {
                        _scoreSound.Play();
                        _score4SoundPlayed = true;
                    }
                }
                // Each value slides from 30 px to 10 px right of its label as its slot progresses
                // from 0 to 1.
                percentVis = GetPercent(index + 3);
                float color_offset = GetPercent(index + 3) * 20;
                index++;
                shadowOffset = new Vector2(30 - color_offset, -spriteFont.MeasureString(label).Y);
                spriteFont.DrawString(spriteBatch, item.text,
                    item.pos + Vector2.One * 2 + shadowOffset, item.shadow * percentVis);
                spriteFont.DrawString(spriteBatch, item.text,
                    item.pos + shadowOffset, item.color * percentVis);
            }

            // Y is ScreenHeight/2 - 150 at VerticalOffsetScale 0 and ScreenHeight/2 - 180 at 1,
            // plus half the slide-in offset.
            Vector2 TopIconPos = new Vector2(Resolution.ScreenWidth / 2f, (Resolution.ScreenHeight / 2f) - 180 - 30 * Resolution.VerticalOffsetScale + 30 + transitionOffset * 0.5f);

            _flagTexture.Draw(spriteBatch, TopIconPos + new Vector2(0, -135) + new Vector2(0, 40 - GetPercent(0) * 40), highLightColor, 0,
                new Vector2(_flagTexture.Texture.Width / 2f, _flagTexture.Texture.Height / 2f));

            int effectXOffset = -130;
            int effectYOffset = -120;
            float rotation = MathHelper.ToRadians(-10);

            // The right-hand stars mirror the left ones by negating the x offset and the rotation.
            // Both pairs settle as their slot reaches 1.
            _starBigTexture.Draw(spriteBatch, TopIconPos + new Vector2(effectXOffset, effectYOffset) + new Vector2(10 - GetPercent(1) * 10, 30 - GetPercent(1) * 30), GetColorPercent(1),
            rotation + 0.2f - 0.2f * GetPercent(1), new Vector2(_starBigTexture.Texture.Width / 2f, _starBigTexture.Texture.Height / 2f));
            _starBigTexture.Draw(spriteBatch, TopIconPos + new Vector2(-effectXOffset, effectYOffset) + new Vector2(-(10 - GetPercent(1) * 10), 30 - GetPercent(1) * 30), GetColorPercent(1),
            -rotation - 0.2f + 0.2f * GetPercent(1), new Vector2(_starBigTexture.Texture.Width / 2f, _starBigTexture.Texture.Height / 2f));

            int effectXOffset2 = -200;
            int effectYOffset2 = -85;
            float rotation2 = MathHelper.ToRadians(-40);
            _starSmallTexture.Draw(spriteBatch, TopIconPos + new Vector2(effectXOffset2, effectYOffset2) + new Vector2(20 - GetPercent(2) * 20, 20 - GetPercent(2) * 20), GetColorPercent(2),
            rotation2 + 0.3f - 0.3f * GetPercent(2), new Vector2(_starSmallTexture.Texture.Width / 2f, _starSmallTexture.Texture.Height / 2f));
            _starSmallTexture.Draw(spriteBatch, TopIconPos + new Vector2(-effectXOffset2, effectYOffset2) + new Vector2(-(20 - GetPercent(2) * 20), 20 - GetPercent(2) * 20), GetColorPercent(2),
            -rotation2 - 0.3f + 0.3f * GetPercent(2), new Vector2(_starSmallTexture.Texture.Width / 2f, _starSmallTexture.Texture.Height / 2f));

            _bannerTexture.Draw(spriteBatch, TopIconPos, highLightColor, 0,
                new Vector2(_bannerTexture.Texture.Width / 2f, _bannerTexture.Texture.Height / 2f));

            // The buttons use the slot after the last earned medal: 11, minus one per missed
            // medal. For example, one mistake and a time that is not the best give slot 9.
            float buttonOffset = GetTransitionOffset(11 - (missed1 ? 1 : 0) - (missed2 ? 1 : 0) - (missed3 ? 1 : 0));
            Color buttonColor = GetColorPercent(11 - (missed1 ? 1 : 0) - (missed2 ? 1 : 0) - (missed3 ? 1 : 0));

            // Set here in Draw, so clicks wait until the buttons' slot progress reaches 1 at the
            // end of its 30 frames.
            buttonsVisible = (GetPercent(11 - (missed1 ? 1 : 0) - (missed2 ? 1 : 0) - (missed3 ? 1 : 0)) == 1);

            // The buttons start 15 px low and rise as their slot's frames run out.
            _replayButton.VerticalOffsetTransition = buttonOffset * 0.5f;
            _historyButton.VerticalOffsetTransition = buttonOffset * 0.5f;
            _homeButton.VerticalOffsetTransition = buttonOffset * 0.5f;

            _replayButton.Draw(spriteBatch, buttonColor);
            _historyButton.Draw(spriteBatch, buttonColor);
            _homeButton.Draw(spriteBatch, buttonColor);

            float percentTextVis = (MAX_TRANSITION_OFFSET - transitionOffset) / MAX_TRANSITION_OFFSET;

            label = _text;
            // The banner text is centred on TopIconPos, shifted 5 px right, with its bottom 13 px
            // below it.
            shadowOffset = new Vector2((-bannerFont.MeasureString(label).X / 2) + 5, -bannerFont.MeasureString(label).Y + 13);
            bannerFont.DrawString(spriteBatch, label, TopIconPos + Vector2.One * 2 + shadowOffset, TextColorShadow * percentTextVis);
            bannerFont.DrawString(spriteBatch, label, TopIconPos + shadowOffset, TextColor * percentTextVis);

            base.Draw(gameTime);
        }
    }
}
