/*
 * Builds a random Sudoku that has one solution. Generate fills an empty grid through Solve with a
 * limit of one. It then empties cells in random order, keeping a removal only when Solve, run on a
 * copy with a limit of two, still finds exactly one solution. Solve backtracks on an empty cell
 * with few allowed values, checked by IsAllowed, and one shared Random orders both the cells and
 * the digits.
 */
namespace DrareVik.Sudoku.Shared.Generator
{
    using System;
    using System.Linq;

    public class SudokuGenerator
    {
        private readonly Random _random = new Random();

        /// <summary>
        /// a game of (n·n)×(n·n) tiles with exactly numBack givens that have one solution only
        /// </summary>
        public SudokuPuzzle Generate(int n, int numBack)
        {
            // n = 3 gives 9, and N below stores this 9.
            int size = n * n;

            while (true)
            {
                int[,] solution = new int[size, size];
                Solve(solution, n, 1);

                int[,] board = (int[,])solution.Clone();
                int givens = size * size;

                // Cell 40 on a 9-grid is x 4, y 4.
                foreach (int cell in Enumerable.Range(0, size * size).OrderBy(c => _random.Next()))
                {
                    if (givens == numBack)
                    {
                        break;
                    }

                    int x = cell % size, y = cell / size;
                    int value = board[x, y];
                    board[x, y] = 0;

                    // A copy is searched because Solve writes digits into the board it is given; a
                    // result of 2 means a second solution, so the digit goes back.
                    if (Solve((int[,])board.Clone(), n, 2) == 1)
                    {
                        givens--;
                    }
                    else
                    {
                        board[x, y] = value;
                    }
                }

                // When no further cell can go without a second solution before numBack is reached,
                // a new grid is tried.
                if (givens != numBack)
                {
                    continue;
                }

                return new SudokuPuzzle
                {
                    N = size,
                    Solution = solution,
                    StartingBoard = board,
                    CurrentBoard = (int[,])board.Clone(),
                    CurrentDrawBoard = new string[size, size],
                };
            }
        }

        /// <summary>
        /// fills the board in place with random digits and counts its solutions up to limit; the board keeps the first one found
        /// </summary>
        private int Solve(int[,] board, int n, int limit)
        {
            int size = n * n;
            int bestX = -1, bestY = -1, bestCount = size + 1;

            for (int y = 0; y < size && bestCount > 1; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    if (board[x, y] != 0)
                    {
                        continue;
                    }

                    int count = Enumerable.Range(1, size).Count(v => IsAllowed(board, n, x, y, v));
                    if (count < bestCount)
                    {
                        bestX = x;
                        bestY = y;
                        bestCount = count;
                    }
                }
            }

            // No empty cell: the board is a complete solution.
            if (bestX < 0)
            {
                return 1;
            }

            int solutions = 0;
            foreach (int value in Enumerable.Range(1, size).OrderBy(v => _random.Next()))
            {
                if (!IsAllowed(board, n, bestX, bestY, value))
                {
                    continue;
                }

                board[bestX, bestY] = value;
                // Each branch is asked only for the solutions still missing: with limit 2 and one
                // found, it is asked for 1.
                solutions += Solve(board, n, limit - solutions);
                if (solutions >= limit)
                {
                    return solutions;
                }
            }

            // Undoing the trial digit leaves the board as the caller gave it.
            board[bestX, bestY] = 0;
            return solutions;
        }

        private static bool IsAllowed(int[,] board, int n, int x, int y, int value)
        {
            int size = n * n;
            // Block's top-left: with n = 3, x = 5 gives 5 / 3 * 3 = 3.
            int blockX = x / n * n, blockY = y / n * n;

            for (int i = 0; i < size; i++)
            {
                if (board[i, y] == value || board[x, i] == value || board[blockX + i % n, blockY + i / n] == value)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
