/*
 * Holds the persisted settings, the best score and time for each difficulty, and the in-progress
 * puzzle, plus a static holder where one loaded save can be kept for shared access.
 */
namespace DrareVik.Sudoku.Shared
{
    using DrareVik.Sudoku.Shared.Generator;
    using Newtonsoft.Json;



    public static class GameSaveFileInstance 
    {
        public static GameSaveFile GameSave { get; set; }
    }

    public class GameSaveFile
    {
        public GlowColour GlowColour { get; set; }

        /// <summary>
        /// Sound defaults to on, while the other flags default to off.
        /// </summary>
        public bool Sound { get; set; } = true;

        public bool Rainbow { get; set; } = false;

        public bool FullScreen { get; set; } = false;

        public int EasyBestScore { get; set; }

        public int EasyBestTime { get; set; }

        public int MediumBestScore { get; set; }

        public int MediumBestTime { get; set; }

        public int HardBestScore { get; set; }

        public int HardBestTime { get; set; }

        public SudokuPuzzle SudokuPuzzle { get; set; }
    }
}
