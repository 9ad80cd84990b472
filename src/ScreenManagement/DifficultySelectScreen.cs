/*
 * Shows the difficulty menu: three difficulty buttons with medals, a title, and either a
 * resume/back pair when a saved puzzle exists or a single back button. Button actions are passed
 * on as the screen's own events, but only while the screen is visible. Show and ShowAfterPopup
 * read the save to decide which bottom buttons Update and Draw use. Show also restarts a staggered
 * entrance, in which Update starts one countdown per medal and Draw turns each countdown into a
 * fade and a slide. LoadContent must run before the first Draw, which uses the medal textures and
 * the font.
 */
namespace DrareVik.Sudoku.Shared.ScreenManagement
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Graphics;
	using System;
	using DrareVik.Sudoku.Shared.Generator;

	public class DifficultySelectScreen : GameScreen
	{
		public delegate void InputEvent();
		/// <summary>
		/// Each event starts with an empty handler, so the button callbacks can invoke it with no
		/// subscriber and no null check.
		/// </summary>
		public event InputEvent OnEasyClick = () => { };
		public event InputEvent OnMediumClick = () => { };
		public event InputEvent OnHardClick = () => { };
		public event InputEvent OnResumeClick = () => { };
		public event InputEvent OnBackClick = () => { };
		private readonly MenuTextButton _buttonEasy;
		private readonly MenuTextButton _buttonMedium;
		private readonly MenuTextButton _buttonHard;
		private readonly MenuTextButton _buttonResume;
		private readonly MenuTextButton _buttonBack;
		/// <summary>
		/// Sits where the resume button would be, and is used in place of the resume/back pair when
		/// there is no saved puzzle to resume.
		/// </summary>
		private readonly MenuTextButton _buttonBackWithoutResume;
		private Texture2D2 _medalBronze;
		private Texture2D2 _medalSilver;
		private Texture2D2 _medalGold;

		private readonly InputHandler _ih;

		/// <summary>
		/// Timings are in frames at 60 per second: a new medal starts every maxTTL frames, and each
		/// medal's fade takes maxTTLTile frames.
		/// </summary>
		float maxTTL = 10;
		float maxTTLTile = 20;
		float TTL;
		int _transitionIndex = 0;
		/// <summary>
		/// One countdown per medal, covering the three difficulty medals plus the resume medal; a
		/// zero entry counts as finished only once _transitionIndex has passed it.
		/// </summary>
		float[] _transitionTrackerTTL = new float[4];

		bool _canResumeGame = false;
		GameDifficulty _resumeGameDifficulty;

		private SpriteFontWithLetterSpacing font;


		public DifficultySelectScreen(Game game, SpriteBatch spriteBatch)
			: base(game, spriteBatch)
		{
			// Rows are 70 px apart, starting 55 px above centre; the i++ in each call gives easy,
			// medium and hard offsets of 0, 70 and 140.
			int startingPoint = (int)(Resolution.ScreenHeight / 2 - 55);
			int i = 0;
			const int spacing = 70;

			_buttonEasy = new MenuTextButton(
				game,
				new Vector2(
					Resolution.ScreenWidth / 2f,
					startingPoint + spacing * i++),
				"easy");
			_buttonMedium = new MenuTextButton(
				game,
				new Vector2(
					Resolution.ScreenWidth / 2f,
					startingPoint + spacing * i++),
				"medium");
			_buttonHard = new MenuTextButton(
				game,
				new Vector2(
					Resolution.ScreenWidth / 2f,
					startingPoint + spacing * i++),
				"hard");
			// The bottom block starts 230 px below the first row, at half screen height plus 175,
			// which is the same height Draw uses for the resume medal.
			int startingPoint2 = (int)(Resolution.ScreenHeight / 2 - 55) + 230;
			_buttonResume = new MenuTextButton(
				game,
				new Vector2(
					Resolution.ScreenWidth / 2f,
					startingPoint2
					),
				"resume", 1f, SoundPaths.GenericButton);
			_buttonBack = new MenuTextButton(
				game,
				new Vector2(
					Resolution.ScreenWidth / 2f,
					startingPoint2 + spacing
					),
				"back", 1f, SoundPaths.ButtonBack);
			_buttonBackWithoutResume = new MenuTextButton(
				game,
				new Vector2(
					Resolution.ScreenWidth / 2f,
					startingPoint2
					),
				"back", 1f, SoundPaths.ButtonBack);

			ResetTransition();

			// Clicks are dropped while the screen is hidden, so no event is raised for an
			// invisible menu.
			_buttonEasy.OnAction += () =>
			{
				if (!Visible) return;

				OnEasyClick();
			};
			_buttonMedium.OnAction += () =>
			{
				if (!Visible) return;

				OnMediumClick();
			};
			_buttonHard.OnAction += () =>
			{
				if (!Visible) return;

				OnHardClick();
			};
			_buttonResume.OnAction += () =>
			{
				if (!Visible) return;

				OnResumeClick();
			};
			_buttonBack.OnAction += () =>
			{
				if (!Visible) return;

				OnBackClick();
			};
			_buttonBackWithoutResume.OnAction += () =>
			{
				if (!Visible) return;

				OnBackClick();
			};

			_ih = new InputHandler();
		}

		public void LoadContent(ContentManager content)
		{
			_buttonEasy.LoadContent(content);
			_buttonMedium.LoadContent(content);
			_buttonHard.LoadContent(content);
			_buttonResume.LoadContent(content);
			_buttonBack.LoadContent(content);
			_buttonBackWithoutResume.LoadContent(content);

			ContentManager2 contentman = new ContentManager2(content);
			_medalBronze = contentman.Load<Texture2D2>("Assets/sudoku/medal_bronze");
			_medalSilver = contentman.Load<Texture2D2>("Assets/sudoku/medal_silver");
			_medalGold = contentman.Load<Texture2D2>("Assets/sudoku/medal_gold");
			font = new SpriteFontWithLetterSpacing("Kenney Future Narrow", 62, 400, 1f);
			font.LoadContent(content);
		}

		/// <summary>
		/// Recomputes the constructor's layout from the current Resolution; Show and ShowAfterPopup
		/// call it so the positions follow the current screen size.
		/// </summary>
		public void UpdatePos()
		{
			int startingPoint = (int)(Resolution.ScreenHeight / 2 - 55);
			int i = 0;
			const int spacing = 70;

			_buttonEasy.UpdatePos(new Vector2(
					Resolution.ScreenWidth / 2f,
					startingPoint + spacing * i++));
			_buttonMedium.UpdatePos(new Vector2(
					Resolution.ScreenWidth / 2f,
					startingPoint + spacing * i++));
			_buttonHard.UpdatePos(new Vector2(
					Resolution.ScreenWidth / 2f,
					startingPoint + spacing * i++));
			int startingPoint2 = (int)(Resolution.ScreenHeight / 2 - 55) + 230;
			_buttonResume.UpdatePos(new Vector2(
					Resolution.ScreenWidth / 2f,
					startingPoint2
					));
			_buttonBack.UpdatePos(new Vector2(
					Resolution.ScreenWidth / 2f,
					startingPoint2 + spacing
					));
			_buttonBackWithoutResume.UpdatePos(new Vector2(
					Resolution.ScreenWidth / 2f,
					startingPoint2
					));
		}

		public override void Show()
		{
			UpdatePos();

			// A resume option exists only when a save holds a puzzle; that puzzle's difficulty
			// picks the medal drawn beside the resume button.
			if (GameSaveFileInstance.GameSave != null && GameSaveFileInstance.GameSave.SudokuPuzzle != null)
			{
				_canResumeGame = true;
				_resumeGameDifficulty = GameSaveFileInstance.GameSave.SudokuPuzzle.GameDifficulty;
			}
			else
			{
				_canResumeGame = false;
			}

			ResetTransition();
			base.Show();
		}
		/// <summary>
		/// Works like Show but skips ResetTransition, so returning from a popup keeps the medals as
		/// they were instead of replaying the entrance; it calls base.Show to re-enable the screen.
		/// </summary>
		public override void ShowAfterPopup()
		{
			UpdatePos();

			if (GameSaveFileInstance.GameSave != null && GameSaveFileInstance.GameSave.SudokuPuzzle != null)
			{
				_canResumeGame = true;
				_resumeGameDifficulty = GameSaveFileInstance.GameSave.SudokuPuzzle.GameDifficulty;
			}
			else
			{
				_canResumeGame = false;
			}
			base.Show();
		}

		/// <summary>
		/// With TTL at zero, the next Update starts the first medal's countdown at once.
		/// </summary>
		void ResetTransition()
		{
			TTL = 0;
			_transitionIndex = 0;

			for (int i = 0; i < _transitionTrackerTTL.Length; i++)
			{
				_transitionTrackerTTL[i] = 0;
			}
		}

		public override void Update(GameTime gameTime)
		{
			// Multiplying elapsed seconds by 60 turns them into frames, so the timers run at the
			// same speed at any frame rate; both timers are clamped at zero.
			TTL -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
			TTL = Math.Max(0, TTL);

			for (int i = 0; i < _transitionTrackerTTL.Length; i++)
			{
				_transitionTrackerTTL[i] -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
				_transitionTrackerTTL[i] = Math.Max(0, _transitionTrackerTTL[i]);
			}

			// Trace: the first Update after a reset sets tracker 0 to 20 and TTL to 10; about 10
			// frames later tracker 1 starts, and so on until all four have started, after which
			// TTL just keeps cycling.
			if (TTL == 0)
			{
				TTL = maxTTL;

				if (_transitionIndex < _transitionTrackerTTL.Length)
				{
					_transitionTrackerTTL[_transitionIndex] = maxTTLTile;
					_transitionIndex++;
				}
			}

			_ih.Update();

			_buttonEasy.Update(gameTime);
			_buttonMedium.Update(gameTime);
			_buttonHard.Update(gameTime);

			// Only the buttons that Draw shows for the current resume state are updated.
			if (_canResumeGame)
			{
				_buttonResume.Update(gameTime);
				_buttonBack.Update(gameTime);
			}
			else
			{
				_buttonBackWithoutResume.Update(gameTime);
			}

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			StaticBackgroundFloatingBlocks.Draw(spriteBatch);

			int startingPoint = (int)(Resolution.ScreenHeight / 2 - 55);
			const int spacing = 70;

			int trackerIndex = 0;
			// Unstarted medals stay at 0, because their slot also holds 0 and would otherwise read
			// as fully shown. trackerIndex advances only for started medals, and the checks run in
			// order, so each started medal reads its own slot.
			float transitionPos1 = (_transitionIndex - 0) <= 0 ? 0 : (maxTTLTile - _transitionTrackerTTL[trackerIndex++]) / maxTTLTile;
			float transitionPos2 = (_transitionIndex - 1) <= 0 ? 0 : (maxTTLTile - _transitionTrackerTTL[trackerIndex++]) / maxTTLTile;
			float transitionPos3 = (_transitionIndex - 2) <= 0 ? 0 : (maxTTLTile - _transitionTrackerTTL[trackerIndex++]) / maxTTLTile;
			float transitionPos4 = (_transitionIndex - 3) <= 0 ? 0 : (maxTTLTile - _transitionTrackerTTL[trackerIndex++]) / maxTTLTile;

			// transitionPos sets both alpha and offset: at 0 the medal is invisible 95 px left of
			// centre, and at 1 it is opaque 125 px left; with tracker 10, pos is 0.5, giving half
			// alpha at 110 px left.
			spriteBatch.Draw(
					_medalBronze,
					new Vector2(Resolution.ScreenWidth / 2f - 125 - transitionPos1 * 30 + 30, startingPoint),
					null,
					Color.White * transitionPos1,
					0,
					new Vector2(_medalBronze.Texture.Width / 2f, _medalBronze.Texture.Height / 2f),
					1,
					SpriteEffects.None,
					0
				);
			spriteBatch.Draw(
					_medalSilver,
					new Vector2(Resolution.ScreenWidth / 2f - 125 - transitionPos2 * 30 + 30, startingPoint + spacing),
					null,
					Color.White * transitionPos2,
					0,
					new Vector2(_medalBronze.Texture.Width / 2f, _medalBronze.Texture.Height / 2f),
					1,
					SpriteEffects.None,
					0
				);
			spriteBatch.Draw(
					_medalGold,
					new Vector2(Resolution.ScreenWidth / 2f - 125 - transitionPos3 * 30 + 30, startingPoint + spacing * 2),
					null,
					Color.White * transitionPos3,
					0,
					new Vector2(_medalBronze.Texture.Width / 2f, _medalBronze.Texture.Height / 2f),
					1,
					SpriteEffects.None,
					0
				);

			_buttonEasy.Draw(spriteBatch, Color.White);
			_buttonMedium.Draw(spriteBatch, Color.White);
			_buttonHard.Draw(spriteBatch, Color.White);

			if (_canResumeGame)
			{
				Texture2D2 medalTexture;
				// The resume medal shows the saved puzzle's difficulty: gold for hard, silver for
				// medium, bronze for anything else.
				if (_resumeGameDifficulty == GameDifficulty.Hard)
				{
					medalTexture = _medalGold;
				}
				else if (_resumeGameDifficulty == GameDifficulty.Medium)
				{
					medalTexture = _medalSilver;
				}
				else
				{
					medalTexture = _medalBronze;
				}

				spriteBatch.Draw(
						medalTexture,
						new Vector2(Resolution.ScreenWidth / 2f - 125 - transitionPos4 * 30 + 30, Resolution.ScreenHeight / 2f + 175),
						null,
						Color.White * transitionPos4,
						0,
						new Vector2(_medalBronze.Texture.Width / 2f, _medalBronze.Texture.Height / 2f),
						1,
						SpriteEffects.None,
						0
					);
				_buttonResume.Draw(spriteBatch, Color.White);
				_buttonBack.Draw(spriteBatch, Color.White);
			}
			else
			{
				_buttonBackWithoutResume.Draw(spriteBatch, Color.White);
			}

			float Y = Resolution.ScreenHeight / 2f - 175;
			int xOffset = 10;

			// sudoku text
			{
				Color textColor = new Color(109, 84, 58);
				string text = "sudoku";

				// Subtracting the text height puts the title's bottom edge 175 px above centre;
				// the title is centred horizontally, then moved 10 px right.
				Vector2 position = new Vector2(Resolution.ScreenWidth / 2f - font.MeasureString(text).X * 0.5f + xOffset, -font.MeasureString(text).Y + Y);

				Color _textBorderColor = new Color(255, 255, 255);
				float _borderSize = 2f;

				// The white copy is drawn first, 2 px left and 2 px down, so it shows behind the
				// brown text as a shadow.
				font.DrawString(spriteBatch, text, position + new Vector2(-_borderSize, _borderSize), _textBorderColor, 0f, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0f);

				font.DrawString(spriteBatch, text, position, textColor, 0f, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0f);
			}

			base.Draw(gameTime);
		}
	}
}
