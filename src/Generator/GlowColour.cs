/*
 * Nine named glow colours, numbered 0 to 8 and kept in the saved options.
 */
namespace DrareVik.Sudoku.Shared.Generator
{
    public enum GlowColour
    {
        Teal = 0,
        Green = 1,
        Red = 2,
        Orange = 3,
        Yellow = 4,
        Indigo = 5,
        Pink = 6,
        Violet = 7,
        Blue = 8
    }
}
