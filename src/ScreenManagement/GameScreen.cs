/*
 * Base for the menu and gameplay screens: a drawable component that keeps the game and sprite
 * batch for subclasses, plus a list of child components. It updates and draws those children after
 * its own base call. Show and Hide switch the screen and every child on or off together, while
 * ShowAfterPopup does nothing unless a subclass overrides it.
 */
namespace DrareVik.Sudoku.Shared.ScreenManagement
{
	using System.Collections.Generic;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Graphics;

	public abstract class GameScreen : DrawableGameComponent
	{
		protected Game game;
		protected SpriteBatch spriteBatch;

		/// <summary>
		/// Callers add children directly to this list; the shown code never replaces it.
		/// </summary>
		public List<GameComponent> Components
		{
			get { return components; }
		}

		List<GameComponent> components = new List<GameComponent>();

		public GameScreen(Game game, SpriteBatch spriteBatch)
			: base(game)
		{
			this.game = game;
			this.spriteBatch = spriteBatch;
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// Only enabled children are updated, and Draw below skips children that are not
			// drawable or not visible.
			foreach (GameComponent gameComponent in components)
				if (gameComponent.Enabled)
					gameComponent.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);

			foreach (GameComponent gameComponent in components)
				if (gameComponent is DrawableGameComponent && (gameComponent as DrawableGameComponent).Visible)
					(gameComponent as DrawableGameComponent).Draw(gameTime);
		}

		public virtual void Show()
		{
			Visible = true;
			Enabled = true;

			foreach (GameComponent gameComponent in components)
			{
				gameComponent.Enabled = true;

				if (gameComponent is DrawableGameComponent)
				{
					(gameComponent as DrawableGameComponent).Visible = true;
				}
			}
		}

		public virtual void ShowAfterPopup()
		{

		}

		public virtual void Hide()
		{
			Visible = false;
			Enabled = false;

			foreach (GameComponent gameComponent in components)
			{
				gameComponent.Enabled = false;

				if (gameComponent is DrawableGameComponent)
				{
					(gameComponent as DrawableGameComponent).Visible = false;
				}
			}
		}
	}
}
