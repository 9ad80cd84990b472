/*
 * Plays a Board inside the shared game and checks scoring, mistakes, pencil marks, hints, the
 * rainbow wave, score prompts, the end of a game and history replay. Each test runs on the game
 * thread through GameFixture.Run. It starts from a complete generated grid with chosen tiles
 * emptied in both the starting and current boards, stored as the saved puzzle and passed to
 * GameplayScreen.ResetBoard. Time passes only through Step, and some results are read back through
 * a fresh GameSaver load.
 */
using System;
using System.Linq;
using DrareVik.Sudoku.Shared;
using DrareVik.Sudoku.Shared.Generator;
using DrareVik.Sudoku.Shared.Level;
using DrareVik.Sudoku.Shared.ScreenManagement;
using Microsoft.Xna.Framework;
using Xunit;

namespace DrareVik.Sudoku.Tests
{
    /// <summary>
    /// Shares the one GameFixture with StartTests, and xUnit runs the tests of one collection one
    /// at a time.
    /// </summary>
    [Collection("Game")]
    public class BoardTests
    {
        private readonly GameFixture _fixture;
        private SudokuPuzzle _puzzle;
        private Board _board;

        public BoardTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        // a solved board with the given tiles emptied, started as Game2 starts a chosen difficulty
        private void StartGame(GameDifficulty difficulty, int time, params (int x, int y)[] empty)
        {
            // With 81 givens Generate removes nothing, so this returns a full grid without any
            // uniqueness search.
            _puzzle = new SudokuGenerator().Generate(3, 81);
            _puzzle.GameDifficulty = difficulty;
            _puzzle.Time = time;
            foreach (var (x, y) in empty)
            {
                _puzzle.StartingBoard[x, y] = 0;
                _puzzle.CurrentBoard[x, y] = 0;
            }

            var gameplay = _fixture.Screen<GameplayScreen>();
            GameSaveFileInstance.GameSave.SudokuPuzzle = _puzzle;
            gameplay.ResetBoard(_puzzle);
            _board = GameFixture.Field<Board>(gameplay, "_board");
        }

        private void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                // Total time stays zero and one sixtieth of a second elapses per frame, so 60
                // steps are one game second.
                _board.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));
            }
        }

        private void Place(int number, int x, int y)
        {
            _board.SelectPlaceTile(number);
            _board.TilePressed(0, x, y);
            // Gives the press 40 frames, two thirds of a second, to take effect before anything is
            // checked.
            Step(40);
        }

        private int Tile(int x, int y)
        {
            return GameFixture.Field<TileButton[,]>(_board, "_board")[x, y].TileValue;
        }

        /// <summary>
        /// Empties the centre plus one tile in its row (0, 4), one in its column (4, 0) and one in
        /// its block (3, 3), so filling (4, 4) completes none of the three.
        /// </summary>
        private static readonly (int, int)[] CrossOfFour = { (4, 4), (0, 4), (4, 0), (3, 3) };

        /// <summary>
        /// Ten times the multiplier: the rows imply 20 on Easy at 0 s, 17 at 95 s and 1 at 5999 s,
        /// 35 on Medium and 49 on Hard.
        /// </summary>
        [Theory]
        [InlineData(GameDifficulty.Easy, 0, 200)]
        [InlineData(GameDifficulty.Easy, 95, 170)]
        [InlineData(GameDifficulty.Medium, 0, 350)]
        [InlineData(GameDifficulty.Hard, 0, 490)]
        [InlineData(GameDifficulty.Easy, 5999, 10)]
        public void PlacingTheRightNumberScoresTenTimesTheMultiplier(GameDifficulty difficulty, int time, int score)
        {
            _fixture.Run(() =>
            {
                StartGame(difficulty, time, CrossOfFour);
                Place(_puzzle.Solution[4, 4], 4, 4);

                Assert.Equal(_puzzle.Solution[4, 4], Tile(4, 4));
                Assert.Equal(_puzzle.Solution[4, 4], GameSaveFileInstance.GameSave.SudokuPuzzle.CurrentBoard[4, 4]);
                Assert.Equal(score, GameSaveFileInstance.GameSave.SudokuPuzzle.Score);
            });
        }

        [Fact]
        public void ATileThatCompletesItsRowColumnAndBlockEarnsNinetyForEach()
        {
            _fixture.Run(() =>
            {
                // (0, 0) lies outside row 4, column 4 and the centre block, so (4, 4) completes
                // all three while the game goes on: 3 × 90 × 20 = 5400 at Easy's multiplier of 20.
                StartGame(GameDifficulty.Easy, 0, (4, 4), (0, 0));
                Place(_puzzle.Solution[4, 4], 4, 4);

                Assert.Equal(3 * 90 * 20, GameSaveFileInstance.GameSave.SudokuPuzzle.Score);
                Assert.False(_board.GameEnded);
            });
        }

        [Fact]
        public void AWrongNumberLeavesTheTileEmptyAndCostsAMistakeAndFiveSeconds()
        {
            _fixture.Run(() =>
            {
                StartGame(GameDifficulty.Easy, 0, CrossOfFour);
                // In a valid grid (0, 4) shares row 4 with (4, 4), so its value is always wrong
                // there.
                Place(_puzzle.Solution[0, 4], 4, 4);

                var saved = GameSaveFileInstance.GameSave.SudokuPuzzle;
                Assert.Equal(0, Tile(4, 4));
                Assert.Equal(0, saved.CurrentBoard[4, 4]);
                Assert.Equal(1, saved.Mistakes);
                Assert.Equal(5, saved.Time);
                Assert.Equal(0, saved.Score);
            });
        }

        [Fact]
        public void PencilMarksToggleAreSavedAndGoFromTheLinesOfAPlacedNumber()
        {
            _fixture.Run(() =>
            {
                StartGame(GameDifficulty.Easy, 0, (4, 4), (0, 4), (4, 0), (5, 3), (8, 8));
                int number = _puzzle.Solution[4, 4];
                string mark = number.ToString();

                _board.SelectDrawTile(number);
                // (0, 4), (4, 0) and (5, 3) share the row, column and block of (4, 4); (8, 8)
                // shares none and is pressed three times, on, off, on.
                foreach (var (x, y) in new[] { (0, 4), (4, 0), (5, 3), (8, 8), (8, 8), (8, 8) })
                {
                    _board.TilePressed(0, x, y);
                }

                // Loading again through GameSaver shows the marks reached the save file without
                // any explicit save here.
                var loaded = new GameSaver().LoadGame().SudokuPuzzle;
                Assert.Equal(mark, loaded.CurrentDrawBoard[0, 4]);
                Assert.Equal(mark, loaded.CurrentDrawBoard[4, 0]);
                Assert.Equal(mark, loaded.CurrentDrawBoard[5, 3]);
                Assert.Equal(mark, loaded.CurrentDrawBoard[8, 8]);
                Assert.Equal(0, loaded.CurrentBoard[8, 8]);

                Place(number, 4, 4);

                loaded = new GameSaver().LoadGame().SudokuPuzzle;
                // Placing the number empties the marks in its row, column and block to "" and
                // leaves the one at (8, 8).
                Assert.Equal("", loaded.CurrentDrawBoard[0, 4]);
                Assert.Equal("", loaded.CurrentDrawBoard[4, 0]);
                Assert.Equal("", loaded.CurrentDrawBoard[5, 3]);
                Assert.Equal(mark, loaded.CurrentDrawBoard[8, 8]);
            });
        }

        [Fact]
        public void EachOfTheThreeHintsFillsATileWithItsSolutionForFiveSeconds()
        {
            _fixture.Run(() =>
            {
                var empty = new[] { (0, 0), (2, 4), (4, 8), (6, 1), (8, 5) };
                StartGame(GameDifficulty.Easy, 0, empty);

                for (int hintsLeft = 2; hintsLeft >= 0; hintsLeft--)
                {
                    _board.Hint();
                    Step(40);
                    Assert.Equal(hintsLeft, _board.Hints);
                }

                var saved = GameSaveFileInstance.GameSave.SudokuPuzzle;
                Assert.Equal(0, saved.HintsLeft);
                Assert.Equal(3, empty.Count(c => Tile(c.Item1, c.Item2) != 0));
                Assert.All(empty.Where(c => Tile(c.Item1, c.Item2) != 0), c => Assert.Equal(_puzzle.Solution[c.Item1, c.Item2], Tile(c.Item1, c.Item2)));
                // Three 5-second costs make 15; the upper bound leaves room for the 120 stepped
                // frames, two seconds.
                Assert.InRange(saved.Time, 15, 17);

                // a hint places its number even while that number is chosen for pencil marks
                StartGame(GameDifficulty.Easy, 0, (4, 4));
                _board.SelectDrawTile(_puzzle.Solution[4, 4]);
                _board.Hint();
                Step(40);
                Assert.Equal(_puzzle.Solution[4, 4], Tile(4, 4));
            });
        }

        [Fact]
        public void AnEmptyTileInTheRainbowWaveShowsNoNumber()
        {
            _fixture.Run(() =>
            {
                StartGame(GameDifficulty.Easy, 0, (0, 0));
                _board.RainbowAnimate();
                Step(50);

                var tile = GameFixture.Field<TileButton[,]>(_board, "_board")[0, 0];
                Assert.True(tile.IsAnimating);
                // With white as the draw colour, no pixel on the 800×1000 target may come out
                // fully white.
                Assert.DoesNotContain(Color.White, _fixture.Render(800, 1000, spriteBatch => tile.Draw(spriteBatch, Color.White)));
            });
        }

        [Fact]
        public void AScorePromptDrawsItsWholeTextAtItsScale()
        {
            _fixture.Run(() =>
            {
                int[] widths = new[] { 1f, 2f }.Select(scale =>
                {
                    var prompt = new TextPrompt("+450", new Vector2(400, 100), Color.Black, scale: scale);
                    prompt.LoadContent(_fixture.Game.Content);
                    Color[] pixels = _fixture.Render(800, 200, prompt.Draw);
                    // Columns with any pixel of nonzero alpha; the pixels come row by row, so (x,
                    // y) is at y·800+x.
                    var inked = Enumerable.Range(0, 800).Where(x => Enumerable.Range(0, 200).Any(y => pixels[y * 800 + x].A > 0)).ToList();
                    return inked.Last() - inked.First();
                }).ToArray();

                // Doubling the scale must double the inked width within 5 percent, so the whole
                // text is drawn at that scale.
                Assert.InRange(widths[1], widths[0] * 1.9, widths[0] * 2.1);
            });
        }

        /// <summary>
        /// Lower old best scores, 0 and 1, are replaced together with their times, even a best time
        /// of 0; a higher one keeps both score and time.
        /// </summary>
        [Theory]
        [InlineData(0, 0, true)]
        [InlineData(1, 200, true)]
        [InlineData(99999, 50, false)]
        public void TheLastTileEndsTheGameAndKeepsTheBestScoreAndTime(int bestScore, int bestTime, bool replaced)
        {
            _fixture.Run(() =>
            {
                GameSaveFileInstance.GameSave.MediumBestScore = bestScore;
                GameSaveFileInstance.GameSave.MediumBestTime = bestTime;
                StartGame(GameDifficulty.Medium, 100, (4, 4));
                int reported = -1;
                var gameplay = _fixture.Screen<GameplayScreen>();
                GameplayScreen.InputEventWithInt onComplete = difficulty => reported = difficulty;
                gameplay.OnLevelComplete += onComplete;

                Place(_puzzle.Solution[4, 4], 4, 4);
                Assert.True(_board.GameEnded);
                for (int frame = 0; frame < 3000 && reported < 0; frame++)
                {
                    Step(1);
                }
                gameplay.OnLevelComplete -= onComplete;

                Assert.Equal((int)GameDifficulty.Medium, reported);
                Assert.True(_fixture.Screen<LevelCompletePopUpScreen>().Visible);
                var saved = new GameSaver().LoadGame();
                // The last tile completes its row, column and block on Medium at 100 s: 3 × 90 ×
                // 32 = 8640.
                Assert.Equal(replaced ? 3 * 90 * 32 : bestScore, saved.MediumBestScore);
                Assert.Equal(replaced ? 100 : bestTime, saved.MediumBestTime);
                // The single history entry is the number, then x 4, y 4, then P for a placement.
                Assert.Equal(new[] { _puzzle.Solution[4, 4] + "44P" }, saved.SudokuPuzzle.History);
            });
        }

        [Fact]
        public void HistoryReplaysTheStoredMovesFromTheStartingBoard()
        {
            _fixture.Run(() =>
            {
                // All three empty tiles are in column 0, so the value of (0, 4) is wrong at (0,
                // 0).
                StartGame(GameDifficulty.Easy, 0, (0, 0), (0, 4), (0, 8));
                int wrong = _puzzle.Solution[0, 4];
                _board.SelectDrawTile(wrong);
                _board.TilePressed(0, 0, 0);
                Place(wrong, 0, 0);
                Place(_puzzle.Solution[0, 0], 0, 0);
                Place(_puzzle.Solution[0, 4], 0, 4);
                Place(_puzzle.Solution[0, 8], 0, 8);
                Step(3000);
                // Five actions, the pencil mark, the wrong number and three right ones, give five
                // entries.
                Assert.Equal(5, _puzzle.History.Count);

                _fixture.Screen<GameplayScreen>().TriggerGameSolve();
                Assert.True(_board.SolvingMode);
                Assert.Equal(0, Tile(0, 4));

                // 600 frames, ten seconds, for the replay to reach the full solution and end the
                // game.
                Step(600);
                for (int x = 0; x < 9; x++)
                {
                    for (int y = 0; y < 9; y++)
                    {
                        Assert.Equal(_puzzle.Solution[x, y], Tile(x, y));
                    }
                }
                Assert.True(_board.GameEnded);
            });
        }
    }
}
