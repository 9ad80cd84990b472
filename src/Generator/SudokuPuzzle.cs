/*
 * Holds one game in play: the starting, current and solved grids and the pencil marks, indexed [x,
 * y], plus time, score, mistakes, moves, hints and move history. The two-dimensional grids are
 * left out of JSON, so only the flat SingleArr arrays and the plain values reach the save file.
 */
namespace DrareVik.Sudoku.Shared.Generator
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// a game: its boards are indexed [x, y]; the save file carries them as their SingleArr twins
    /// </summary>
    public class SudokuPuzzle
    {
        public int N { get; set; }

        [JsonIgnore]
        public int[,] StartingBoard { get; set; }

        [JsonIgnore]
        public int[,] CurrentBoard { get; set; }

        [JsonIgnore]
        public int[,] Solution { get; set; }

        [JsonIgnore]
        public string[,] CurrentDrawBoard { get; set; }

        public int[] StartingBoardSingleArr { get; set; }

        public int[] CurrentBoardSingleArr { get; set; }

        public int[] SolutionSingleArr { get; set; }

        public string[] CurrentDrawBoardSingleArr { get; set; }

        public int Time { get; set; }

        public int Score { get; set; }

        public int Mistakes { get; set; }

        public int Moves { get; set; }

        /// <summary>
        /// A new puzzle starts with three hints.
        /// </summary>
        public int HintsLeft { get; set; } = 3;

        public List<string> History { get; set; } = new List<string>();

        public GameDifficulty GameDifficulty { get; set; }
    }
}
