/*
 * Three difficulty levels, whose int values a finished game reports.
 */
namespace DrareVik.Sudoku.Shared.Generator
{
    public enum GameDifficulty
    {
        Easy = 0,
        Medium = 1,
        Hard = 2
    }
}
