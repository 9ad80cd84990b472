/*
 * Checks generated 9×9 games at 40, 33 and 25 givens. It tests the count of givens, a separate
 * current board, the default hints and history, a valid solution and givens that agree with it. It
 * also checks that the starting board has no second solution, counted by a plain brute-force
 * search independent of the generator.
 */
using System.Linq;
using DrareVik.Sudoku.Shared.Generator;
using Xunit;

namespace DrareVik.Sudoku.Tests
{
    public class GeneratorTests
    {
        [Theory]
        [InlineData(40)]
        [InlineData(33)]
        [InlineData(25)]
        public void AGameHasItsGivensAValidSolutionAndNoOtherSolution(int numBack)
        {
            SudokuPuzzle puzzle = new SudokuGenerator().Generate(3, numBack);

            Assert.Equal(9, puzzle.N);
            Assert.Equal(numBack, puzzle.StartingBoard.Cast<int>().Count(v => v != 0));
            Assert.NotSame(puzzle.StartingBoard, puzzle.CurrentBoard);
            Assert.Equal(puzzle.StartingBoard.Cast<int>(), puzzle.CurrentBoard.Cast<int>());
            Assert.Equal(3, puzzle.HintsLeft);
            Assert.Empty(puzzle.History);

            for (int i = 0; i < 9; i++)
            {
                Assert.Equal(Enumerable.Range(1, 9), Enumerable.Range(0, 9).Select(j => puzzle.Solution[i, j]).OrderBy(v => v));
                Assert.Equal(Enumerable.Range(1, 9), Enumerable.Range(0, 9).Select(j => puzzle.Solution[j, i]).OrderBy(v => v));
                // Block i covers x from i % 3 * 3 and y from i / 3 * 3; i = 5 gives x 6 to 8 and y
                // 3 to 5.
                Assert.Equal(Enumerable.Range(1, 9), Enumerable.Range(0, 9).Select(j => puzzle.Solution[i % 3 * 3 + j % 3, i / 3 * 3 + j / 3]).OrderBy(v => v));
            }

            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 9; y++)
                {
                    Assert.True(puzzle.StartingBoard[x, y] == 0 || puzzle.StartingBoard[x, y] == puzzle.Solution[x, y]);
                }
            }

            // A clone is passed, as CountSolutions fills and clears cells in the board it is
            // given.
            Assert.Equal(1, CountSolutions((int[,])puzzle.StartingBoard.Clone()));
        }

        private static int CountSolutions(int[,] board)
        {
            for (int cell = 0; cell < 81; cell++)
            {
                int x = cell % 9, y = cell / 9;
                if (board[x, y] != 0)
                {
                    continue;
                }

                int count = 0;
                // Values stop being tried once two solutions are counted, so a result of 1 means
                // unique and any other value does not.
                for (int value = 1; value <= 9 && count < 2; value++)
                {
                    bool allowed = Enumerable.Range(0, 9).All(i =>
                        board[i, y] != value && board[x, i] != value && board[x / 3 * 3 + i % 3, y / 3 * 3 + i / 3] != value);
                    if (allowed)
                    {
                        board[x, y] = value;
                        count += CountSolutions(board);
                    }
                }
                // The cell is cleared again so the caller's board is unchanged.
                board[x, y] = 0;
                return count;
            }
            return 1;
        }
    }
}
