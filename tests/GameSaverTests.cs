/*
 * Saves a game file and loads it back through GameSaver under test-only file names, without the
 * shared game. One test checks that every option, best score and the puzzle survive the round
 * trip. The other checks that a file holding broken JSON loads as a new save with default values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DrareVik.Sudoku.Shared;
using DrareVik.Sudoku.Shared.Generator;
using Xunit;

namespace DrareVik.Sudoku.Tests
{
    public class GameSaverTests
    {
        [Fact]
        public void ASavedGameComesBackWhole()
        {
            // A real generated puzzle with 33 givens, then changed so that the current board,
            // marks and counters differ from their defaults.
            SudokuPuzzle puzzle = new SudokuGenerator().Generate(3, 33);
            puzzle.CurrentBoard[1, 2] = 7;
            puzzle.CurrentDrawBoard[3, 4] = "259";
            puzzle.Time = 321;
            puzzle.Score = 4567;
            puzzle.Mistakes = 2;
            puzzle.HintsLeft = 1;
            puzzle.History = new List<string> { "512P", "334D" };
            puzzle.GameDifficulty = GameDifficulty.Medium;
            var save = new GameSaveFile
            {
                GlowColour = GlowColour.Violet,
                Sound = false,
                Rainbow = true,
                FullScreen = true,
                EasyBestScore = 1, EasyBestTime = 2, MediumBestScore = 3, MediumBestTime = 4, HardBestScore = 5, HardBestTime = 6,
                SudokuPuzzle = puzzle,
            };
            // A file name of its own keeps this file apart from the game's save.
            var saver = new GameSaver { fileName = "round-trip" };

            saver.SaveGame(save);
            GameSaveFile loaded = saver.LoadGame();

            Assert.Equal(GlowColour.Violet, loaded.GlowColour);
            Assert.Equal((false, true, true), (loaded.Sound, loaded.Rainbow, loaded.FullScreen));
            Assert.Equal((1, 2, 3, 4, 5, 6), (loaded.EasyBestScore, loaded.EasyBestTime, loaded.MediumBestScore, loaded.MediumBestTime, loaded.HardBestScore, loaded.HardBestTime));
            SudokuPuzzle back = loaded.SudokuPuzzle;
            // The grids are left out of JSON, so equal grids here show that they travel through
            // their SingleArr twins.
            Assert.Equal(puzzle.StartingBoard, back.StartingBoard);
            Assert.Equal(puzzle.CurrentBoard, back.CurrentBoard);
            Assert.Equal(puzzle.Solution, back.Solution);
            Assert.Equal(puzzle.CurrentDrawBoard, back.CurrentDrawBoard);
            Assert.Equal((321, 4567, 2, 1), (back.Time, back.Score, back.Mistakes, back.HintsLeft));
            Assert.Equal(puzzle.History, back.History);
            Assert.Equal(GameDifficulty.Medium, back.GameDifficulty);
        }

        [Fact]
        public void AnUnreadableSaveFileGivesAFreshSave()
        {
            var saver = new GameSaver { fileName = "unreadable" };
            saver.SaveGame(new GameSaveFile { EasyBestScore = 10 });
            // The same folder GameSaver writes to, under the redirected LocalApplicationData.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DrareVik", "Sudoku", "unreadable");
            File.WriteAllText(path, "{ not json");

            GameSaveFile loaded = saver.LoadGame();

            Assert.Null(loaded.SudokuPuzzle);
            Assert.Equal(0, loaded.EasyBestScore);
            // Sound true is the default a fresh save starts with.
            Assert.True(loaded.Sound);
        }
    }
}
