/*
 * Persists a GameSaveFile as one line of JSON in a fixed file under the user's local
 * application-data folder, and reads it back. Saving first flattens the puzzle's 2D grids into the
 * flat arrays on SudokuPuzzle. Loading deserializes the JSON and then rebuilds the grids from
 * those flat arrays. A failed load, whether from an empty file or an exception, ends in a fresh
 * default file instead of an error. Saving, loading and deleting each rebuild the same path and
 * create the two nested folders when they are missing.
 */
namespace DrareVik.Sudoku.Shared
{
    using System;
    using DrareVik.Sudoku.Shared.Generator;
    using Newtonsoft.Json;
    using System.IO;



    public class GameSaver
    {
        /// <summary>
        /// Outer folder name. Together with gameName it forms the save path, so changing either one
        /// points saves and loads at a new location and leaves the old file behind.
        /// </summary>
        string developerName = "DrareVik";

        string gameName = "Sudoku";

        /// <summary>
        /// Public, so a caller can redirect reads, writes and deletes to another file in the same
        /// folder.
        /// </summary>
        public string fileName = "savefile";

        private void SaveGame(string json)
        {
            string folderPath = Path.Combine(Environment.GetFolderPath(
                  Environment.SpecialFolder.LocalApplicationData), developerName);

            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            string subFolderPath = Path.Combine(folderPath, gameName);
            if (!Directory.Exists(subFolderPath))
            {
                Directory.CreateDirectory(subFolderPath);
            }

            // File.Create truncates an existing file, so each save fully replaces the previous
            // one.
            using (FileStream fs = File.Create(Path.Combine(subFolderPath, fileName)))
            using (StreamWriter sw = new StreamWriter(fs))
            {
                // The JSON goes out as one line because LoadJson reads back only the first line.
                sw.WriteLine(json);
                sw.Close();
            }

        }

        /// <summary>
        /// Removes the save file if it exists. It still creates the folders on the way, so they
        /// remain afterwards.
        /// </summary>
        private void DeleteGame()
        {
            string folderPath = Path.Combine(Environment.GetFolderPath(
                  Environment.SpecialFolder.LocalApplicationData), developerName);

            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            string subFolderPath = Path.Combine(folderPath, gameName);
            if (!Directory.Exists(subFolderPath))
            {
                Directory.CreateDirectory(subFolderPath);
            }

            string fileSavePath = Path.Combine(subFolderPath, fileName);

            if (File.Exists(fileSavePath))
            {
                File.Delete(fileSavePath);
            }

        }

        private string LoadJson()
        {
            // Stays empty when no file exists, so the caller receives an empty string rather than
            // null.
            string content = "";

            string folderPath = Path.Combine(Environment.GetFolderPath(
                  Environment.SpecialFolder.LocalApplicationData), developerName);

            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            string subFolderPath = Path.Combine(folderPath, gameName);
            if (!Directory.Exists(subFolderPath))
            {
                Directory.CreateDirectory(subFolderPath);
            }

            string fileSavePath = Path.Combine(subFolderPath, fileName);

            if (File.Exists(fileSavePath))
            {
                using (FileStream fs = File.Open(fileSavePath, FileMode.Open))
                using (StreamReader sr = new StreamReader(fs))
                {
                    // ReadLine gives null for an empty file, and this is the only way LoadGame
                    // receives null.
                    content = sr.ReadLine();
                }
            }

            return content;

        }

        /// <summary>
        /// Mutates the object passed in: its puzzle's flat arrays are overwritten from the current
        /// grids before serializing, so afterwards the in-memory puzzle carries both forms.
        /// </summary>
        public void SaveGame(GameSaveFile gameSave)
        {
            if (gameSave.SudokuPuzzle != null)
            {
                gameSave.SudokuPuzzle.StartingBoardSingleArr = MultiToSingle(gameSave.SudokuPuzzle.StartingBoard);
                gameSave.SudokuPuzzle.CurrentBoardSingleArr = MultiToSingle(gameSave.SudokuPuzzle.CurrentBoard);
                gameSave.SudokuPuzzle.CurrentDrawBoardSingleArr = MultiToSingle(gameSave.SudokuPuzzle.CurrentDrawBoard);
                gameSave.SudokuPuzzle.SolutionSingleArr = MultiToSingle(gameSave.SudokuPuzzle.Solution);
            }

            var json = JsonConvert.SerializeObject(gameSave);

            SaveGame(json);
        }

        /// <summary>
        /// Treats the array as a square grid whose side is the square root of its length, so 81
        /// elements give 9×9. It fills arr2d[col,row] from index row*side+col, which inverts
        /// MultiToSingle. A length that is not a perfect square is cut short: 80 gives side 8, and
        /// only the first 64 elements are used.
        /// </summary>
        private static int[,] SingleToMulti(int[] array)
        {
            var arrCounter = 0;
            var blockDim = (int)Math.Sqrt(array.Length);
            var arr2d = new int[blockDim, blockDim];
            for (var row = 0; row < blockDim; row++)
            {
                for (var col = 0; col < blockDim; col++)
                {
                    arr2d[col, row] = array[arrCounter];
                    arrCounter++;
                }
            }

            return arr2d;
        }

        /// <summary>
        /// Walks the grid with the first index changing fastest, so array[x,y] lands at index
        /// y*xLen+x. In a 9×9 grid, [2,1] goes to index 11.
        /// </summary>
        private static int[] MultiToSingle(int[,] array)
        {
            var arrCounter = 0;
            var xLen = array.GetLength(0);
            var yLen = array.GetLength(1);
            var arrSingle = new int[xLen * yLen];
            for (var y = 0; y < yLen; y++)
            {
                for (var x = 0; x < xLen; x++)
                {
                    arrSingle[arrCounter] = array[x, y];
                    arrCounter++;
                }
            }

            return arrSingle;
        }

        /// <summary>
        /// Same layout and square-root sizing as the int overload, for string grids.
        /// </summary>
        private static string[,] SingleToMulti(string[] array)
        {
            var arrCounter = 0;
            var blockDim = (int)Math.Sqrt(array.Length);
            var arr2d = new string[blockDim, blockDim];
            for (var row = 0; row < blockDim; row++)
            {
                for (var col = 0; col < blockDim; col++)
                {
                    arr2d[col, row] = array[arrCounter];
                    arrCounter++;
                }
            }

            return arr2d;
        }

        /// <summary>
        /// Uses the same index order as the int flattener, so a string grid survives the round trip
        /// through SingleToMulti unchanged.
        /// </summary>
        private static string[] MultiToSingle(string[,] array)
        {
            var arrCounter = 0;
            var xLen = array.GetLength(0);
            var yLen = array.GetLength(1);
            var arrSingle = new string[xLen * yLen];
            for (var y = 0; y < yLen; y++)
            {
                for (var x = 0; x < xLen; x++)
                {
                    arrSingle[arrCounter] = array[x, y];
                    arrCounter++;
                }
            }

            return arrSingle;
        }

        public GameSaveFile LoadGame()
        {
            var rawJson = LoadJson();
            // Only an empty file gives null here. A missing file gives an empty string, which goes
            // on to deserialization and ends either at the null check or in the catch below.
            if (rawJson == null)
            {
                return NewGameFile();
            }

            try
            {
                var result = JsonConvert.DeserializeObject<GameSaveFile>(rawJson);
                if (result == null)
                {
                    return NewGameFile();
                }
                // If a puzzle was saved without its flat arrays, SingleToMulti throws on the null
                // array. The catch then returns a fresh file, which drops the stored scores and
                // settings as well.
                if (result.SudokuPuzzle != null)
                {
                    result.SudokuPuzzle.StartingBoard = SingleToMulti(result.SudokuPuzzle.StartingBoardSingleArr);
                    result.SudokuPuzzle.CurrentBoard = SingleToMulti(result.SudokuPuzzle.CurrentBoardSingleArr);
                    result.SudokuPuzzle.CurrentDrawBoard = SingleToMulti(result.SudokuPuzzle.CurrentDrawBoardSingleArr);
                    result.SudokuPuzzle.Solution = SingleToMulti(result.SudokuPuzzle.SolutionSingleArr);
                }
                return result;
            }
            catch (Exception)
            {

            }
            return NewGameFile();
        }

        /// <summary>
        /// Sound is not set here, so it keeps its property default of true, and GlowColour keeps
        /// its type default.
        /// </summary>
        private static GameSaveFile NewGameFile()
        {
            return new GameSaveFile
            {
                FullScreen = false,
                Rainbow = false,
                EasyBestScore = 0,
                EasyBestTime = 0,
                MediumBestScore = 0,
                MediumBestTime = 0,
                HardBestScore = 0,
                HardBestTime = 0,
                SudokuPuzzle = null,
            };
        }
    }
}
