/*
 * Runs a puzzle: a Board holding the SudokuPuzzle, with back, info and hint icon buttons above it.
 * Board completion and button clicks are passed on as this screen's events. Clicks are ignored
 * while the screen is hidden, the game has ended or the board is solving. LoadContent must run
 * before Draw, which picks the hint icon by the board's remaining hint count.
 */
namespace DrareVik.Sudoku.Shared.ScreenManagement
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Graphics;
	using System.Collections.Generic;
	using DrareVik.Sudoku.Shared.Generator;
	using Microsoft.Xna.Framework.Input;
	using DrareVik.Sudoku.Shared.Level;
	using System;

	public class GameplayScreen : GameScreen
	{
		public delegate void InputEvent();
		public delegate void InputEventWithInt(int levelNumber);
		public event InputEvent OnMenuClick = () => { };
		public event InputEvent OnBackClick = () => { };
		public event InputEvent OnInfoClick = () => { };
		public event InputEvent OnHintClick = () => { };
		public event InputEventWithInt OnLevelComplete = (int c) => { };
		Texture2D2 texture3;
		Texture2D2 texture2;
		Texture2D2 texture1;
		Texture2D2 texture0;
		List<Texture2D2> hintTextures = new List<Texture2D2>();
		private readonly MenuIconButton _buttonBack;
		private readonly MenuIconButton _buttonInfo;
		private readonly MenuIconButton _buttonHint;
		private readonly Board _board;
		private readonly InputHandler _ih;

		private SudokuPuzzle _sudokuPuzzle;

		/// <summary>
		/// Public hook, bound to SolveGame in the constructor, that lets outside code make the
		/// board solve itself.
		/// </summary>
		public Action TriggerGameSolve;

		void SolveGame()
		{
			_board.Solve();
		}

		public GameplayScreen(Game game, SpriteBatch spriteBatch, ContentManager content, SudokuPuzzle sudokuPuzzle)
			: base(game, spriteBatch)
		{
			// A null puzzle is replaced by an empty one with N = 0, so the Board always receives
			// an instance.
			if (sudokuPuzzle == null)
			{
				sudokuPuzzle = new SudokuPuzzle() { N = 0 };
			}

			_sudokuPuzzle = sudokuPuzzle;

			_board = new Board(sudokuPuzzle);
			_board.OnLevelComplete += (diff) =>
			{
				OnLevelComplete(diff);
			};

			TriggerGameSolve = SolveGame;

			// buttons at top
			{
				// Buttons start 231.5 px left of centre and move up as VerticalOffsetScale grows;
				// each button is 47 + 5.78 = 52.78 px right of the one before, so info sits at
				// +52.78 and hint at +105.56.
				float buttonsInitialX = Resolution.ScreenWidth / 2 - 231.5f;
				float buttonsInitialY = Resolution.ScreenHeight / 2 - 366f + 150 - 150 * Resolution.VerticalOffsetScale;
				float buttonsPadding = 5.78f;

				_buttonBack = new MenuIconButton(game, new Vector2(buttonsInitialX, buttonsInitialY), "arrowLeft", 1, "tile", "tile_pressed", SoundPaths.GenericButton);

				_buttonBack.OnAction += () =>
				{
					if (!Visible || _board.GameEnded || _board.SolvingMode) return;

					// The save happens before any OnBackClick handler runs.
					_board.SaveGame();

					OnBackClick();
				};

				_buttonInfo = new MenuIconButton(game, new Vector2(buttonsInitialX + 47f + buttonsPadding, buttonsInitialY), "question", 1f, "tile", "tile_pressed", SoundPaths.TutorialAppear);
				_buttonInfo.OnAction += () =>
				{
					if (!Visible || _board.GameEnded || _board.SolvingMode) return;
					OnInfoClick();
				};

				_buttonHint = new MenuIconButton(game, new Vector2(buttonsInitialX + 47f * 2f + buttonsPadding * 2f, buttonsInitialY), "hint3", 1f, "tile", "tile_pressed", SoundPaths.Hint);
				_buttonHint.OnAction += () =>
				{
					if (!Visible || _board.GameEnded || _board.SolvingMode) return;

					// With no hints left, the click does nothing.
					if (_board.Hints == 0) return;

					_board.Hint();
				};
			}

			_ih = new InputHandler();
		}
		private SpriteFontWithLetterSpacing fontBig;
		public void LoadContent(ContentManager content)
		{
			{
				ContentManager2 contentman = new ContentManager2(content);

				// The icons are loaded in order so the list index equals the hint count:
				// hintTextures[n] is the icon for n hints left.
				hintTextures.Add(contentman.Load<Texture2D2>("Assets/icons/hint0"));
				hintTextures.Add(contentman.Load<Texture2D2>("Assets/icons/hint1"));
				hintTextures.Add(contentman.Load<Texture2D2>("Assets/icons/hint2"));
				hintTextures.Add(contentman.Load<Texture2D2>("Assets/icons/hint3"));
			}

			_buttonBack.LoadContent(content);
			_buttonInfo.LoadContent(content);
			_buttonHint.LoadContent(content);
			_board.LoadContent(content);
		}

		public void UpdatePos()
		{
			float buttonsInitialX = Resolution.ScreenWidth / 2 - 231.5f;
			float buttonsInitialY = Resolution.ScreenHeight / 2 - 366f + 150 - 150 * Resolution.VerticalOffsetScale;
			float buttonsPadding = 5.78f;

			_buttonBack.UpdatePos(new Vector2(buttonsInitialX, buttonsInitialY));
			_buttonInfo.UpdatePos(new Vector2(buttonsInitialX + 47f + buttonsPadding, buttonsInitialY));
			_buttonHint.UpdatePos(new Vector2(buttonsInitialX + 47f * 2f + buttonsPadding * 2f, buttonsInitialY));
		}

		public override void Show()
		{
			UpdatePos();

			base.Show();
		}

		/// <summary>
		/// Reuses the same Board for the new puzzle, then reloads the board's content from
		/// game.Content, not from a passed ContentManager.
		/// </summary>
		public void ResetBoard(SudokuPuzzle sudokuPuzzle)
		{
			_board.SetBoard(sudokuPuzzle, false);
			_board.LoadContent(game.Content);
		}

		public override void Update(GameTime gameTime)
		{
			_ih.Update();

			_buttonBack.Update(gameTime);
			_buttonInfo.Update(gameTime);
			_buttonHint.Update(gameTime);
			_board.Update(gameTime);

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			// DRAW TOP BUTTONS
			_buttonBack.Draw(spriteBatch, Color.White, null);
			_buttonInfo.Draw(spriteBatch, Color.White, null);
			// The hint icon is chosen by the board's hint count, which must stay within 0..3 to
			// match the four loaded textures.
			_buttonHint.Draw(spriteBatch, Color.White, hintTextures[_board.Hints]);

			// The board is drawn after the buttons and before base.Draw draws any child
			// components.
			_board.Draw(spriteBatch);

			base.Draw(gameTime);
		}
	}
}
