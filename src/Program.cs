// Creates the game, runs it, and disposes it once Run returns or throws.
using var game = new DrareVik.Sudoku.Shared.Game2();
game.Run();
