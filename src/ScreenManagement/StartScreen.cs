/*
 * Main menu screen that draws the "sudoku" title over the floating-block background and stacks
 * five buttons: play, scores, options, about and exit. Each button raises its own event when
 * clicked while the screen is visible. The exit button is built and positioned on every platform,
 * but it is only loaded, updated and drawn when Options.IsMobile is false. The layout is computed
 * both in the constructor and in UpdatePos, which Show calls, so the two must stay in step.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrareVik.Sudoku.Shared.ScreenManagement {
  public class StartScreen : GameScreen {
    private readonly MenuTextButton _buttonPlay;
    private readonly MenuTextButton _buttonScores;
    private readonly MenuTextButton _buttonAbout;
    private readonly MenuTextButton _buttonOptions;
    private readonly MenuTextButton _buttonExit;

    private SpriteFontWithLetterSpacing font;

    private readonly InputHandler _ih;

    public delegate void InputEvent ();
    public event InputEvent OnPlayClick = () => { };
    public event InputEvent OnAboutClick = () => { };
    public event InputEvent OnScoresClick = () => { };
    public event InputEvent OnOptionsClick = () => { };
    public event InputEvent OnExitClick = () => { };

    public StartScreen (Game game, SpriteBatch spriteBatch, ContentManager content) : base (game, spriteBatch) {
      // Buttons start 55 px above the screen centre and step 70 px down, with baseYGap++ giving 0
      // to 4 in construction order. On a 720 px high screen the rows fall at 305, 375, 445, 515
      // and 585.
      int baseY = (int)(Resolution.ScreenHeight / 2 - 55);
      int baseYGap = 0;
      int stepSize = 70;

      _buttonPlay = new MenuTextButton (game, new Vector2 (Resolution.ScreenWidth / 2, baseY + stepSize * (baseYGap++)), "play", 1f, SoundPaths.GenericButton);
      _buttonScores = new MenuTextButton (game, new Vector2 (Resolution.ScreenWidth / 2, baseY + stepSize * (baseYGap++)), "scores", 1f, SoundPaths.GenericButton);
      _buttonOptions = new MenuTextButton (game, new Vector2 (Resolution.ScreenWidth / 2, baseY + stepSize * (baseYGap++)), "options", 1f, SoundPaths.GenericButton);
      _buttonAbout = new MenuTextButton (game, new Vector2 (Resolution.ScreenWidth / 2, baseY + stepSize * (baseYGap++)), "about", 1f, SoundPaths.GenericButton);
      // Unlike the other buttons, exit is given no sound path.
      _buttonExit = new MenuTextButton (game, new Vector2 (Resolution.ScreenWidth / 2, baseY + stepSize * (baseYGap++)), "exit", 1f, null);

      // Each handler checks Visible, so clicks do nothing while the screen is hidden.
      _buttonPlay.OnAction += () => {
        if (!Visible) return;
        OnPlayClick.Invoke ();
      };
      _buttonScores.OnAction += () => {
        if (!Visible) return;
        OnScoresClick.Invoke ();
      };
      _buttonAbout.OnAction += () => {
        if (!Visible) return;
        OnAboutClick.Invoke ();
      };
      _buttonOptions.OnAction += () => {
        if (!Visible) return;
        OnOptionsClick.Invoke ();
      };
      _buttonExit.OnAction += () => {
        if (!Visible) return;
        OnExitClick.Invoke ();
      };

      _ih = new InputHandler ();
    }

    public void LoadContent (ContentManager content) {
      _buttonPlay.LoadContent (content);
      _buttonScores.LoadContent (content);
      _buttonAbout.LoadContent (content);
      _buttonOptions.LoadContent (content);

      // On mobile the exit button's content is not loaded. Update and Draw skip it under the same
      // condition, so it is never used without its content.
      if (!Options.IsMobile) {
        _buttonExit.LoadContent (content);
      }

      font = new SpriteFontWithLetterSpacing ("Kenney Future Narrow", 62, 400, 1f);
      font.LoadContent (content);
    }

    /// <summary>
    /// This must repeat the constructor's order and spacing exactly, or the buttons move to
    /// different rows when Show runs.
    /// </summary>
    public void UpdatePos () {
      int baseY = (int)(Resolution.ScreenHeight / 2 - 55);
      int baseYGap = 0;
      int stepSize = 70;

      _buttonPlay.UpdatePos (new Vector2 (Resolution.ScreenWidth / 2, baseY + stepSize * (baseYGap++)));
      _buttonScores.UpdatePos (new Vector2 (Resolution.ScreenWidth / 2, baseY + stepSize * (baseYGap++)));
      _buttonOptions.UpdatePos (new Vector2 (Resolution.ScreenWidth / 2, baseY + stepSize * (baseYGap++)));
      _buttonAbout.UpdatePos (new Vector2 (Resolution.ScreenWidth / 2, baseY + stepSize * (baseYGap++)));
      _buttonExit.UpdatePos (new Vector2 (Resolution.ScreenWidth / 2, baseY + stepSize * (baseYGap++)));
    }

    public override void Show () {
      UpdatePos ();
      base.Show ();
    }

    public override void Update (GameTime gameTime) {
      _ih.Update ();

      _buttonPlay.Update (gameTime);
      _buttonScores.Update (gameTime);
      _buttonAbout.Update (gameTime);
      _buttonOptions.Update (gameTime);
      // The same mobile test as in LoadContent and Draw keeps the exit button inactive on mobile.
      if (!Options.IsMobile) {
        _buttonExit.Update (gameTime);
      }

      base.Update (gameTime);
    }

    public override void Draw (GameTime gameTime) {
      StaticBackgroundFloatingBlocks.Draw (spriteBatch);

      _buttonPlay.Draw (spriteBatch, Color.White);
      _buttonScores.Draw (spriteBatch, Color.White);
      _buttonAbout.Draw (spriteBatch, Color.White);
      _buttonOptions.Draw (spriteBatch, Color.White);

      if (!Options.IsMobile) {
        _buttonExit.Draw (spriteBatch, Color.White);
      }

      // The title is drawn the same way as on the score screen. Its bottom edge is 175 px above
      // centre and it is centred then moved 10 px right. A white copy offset 2 px left and 2 px
      // down is drawn first as its shadow.
      var centerY = Resolution.ScreenHeight / 2 - 175;

      int fontShift = 10;

      var color = new Color (109, 84, 58);
      var str = "sudoku";
      var pos = new Vector2 (Resolution.ScreenWidth / 2 - font.MeasureString (str).X * 0.5f + fontShift, -font.MeasureString (str).Y + centerY);
      var shadowColor = new Color (255, 255, 255);
      float dev = 2;
      font.DrawString (spriteBatch, str, pos + new Vector2 (-dev, dev), shadowColor, 0, new Vector2 (0, 0), 1, SpriteEffects.None, 0);
      font.DrawString (spriteBatch, str, pos, color, 0, new Vector2 (0, 0), 1, SpriteEffects.None, 0);

      base.Draw (gameTime);
    }
  }
}
