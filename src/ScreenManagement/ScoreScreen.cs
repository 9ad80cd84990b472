/*
 * Shows the best score and best time for the easy, medium and hard levels beneath a "sudoku"
 * title, with a back button that raises OnBackClick. Show copies the best values from the save
 * into fields and restarts the medal animation. Update runs frame-based countdowns, and Draw reads
 * them to fade and slide each medal in, one after another. LoadContent must run before Draw,
 * because the medal textures and the fonts are created there.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrareVik.Sudoku.Shared.ScreenManagement {
  public class ScoreScreen : GameScreen {
    private readonly MenuTextButton _button;
    private readonly InputHandler _ih;

    private Texture2D2 _medalBronze;
    private Texture2D2 _medalSilver;
    private Texture2D2 _medalGold;

    /// <summary>
    /// Countdown in frames (60 per second) until the next medal starts its animation. When it
    /// reaches 0 it is reloaded with maxTTL.
    /// </summary>
    private float TTL;
    /// <summary>
    /// Number of medals whose animation has started, from 0 to 3. Draw keeps a medal fully
    /// transparent until this index has moved past it.
    /// </summary>
    private int _transitionIndex;
    /// <summary>
    /// These six best values are copied from the save in Show. They stay 0 until a save exists, and
    /// they keep the last loaded values if the save is null later.
    /// </summary>
    private int EasyBestScore;
    private int EasyBestTime;
    private int MediumBestScore;
    private int MediumBestTime;
    private int HardBestScore;
    private int HardBestTime;

    private SpriteFontWithLetterSpacing font;
    private SpriteFontWithLetterSpacing spriteFont20;
    private SpriteFontWithLetterSpacing spriteFont32;
    /// <summary>
    /// maxTTL is the gap in frames between medal starts (10 frames). maxTTLTile is the length of
    /// each medal's own fade and slide (20 frames).
    /// </summary>
    private float maxTTL = 10f;
    private float maxTTLTile = 20f;

    /// <summary>
    /// One countdown per medal, indexed easy, medium, hard. A value equal to maxTTLTile means that
    /// medal's animation has just started, and 0 means it has finished.
    /// </summary>
    private float[] _transitionTrackerTTL = new float[3];
    public delegate void InputEvent ();
    public event InputEvent OnBackClick = () => { };

    public ScoreScreen (Game game, SpriteBatch spriteBatch, ContentManager content) : base (game, spriteBatch) {
      _button = new MenuTextButton (game, new Vector2 (Resolution.ScreenWidth / 2, Resolution.ScreenHeight / 2 + 200f), "back", 1f, SoundPaths.ButtonBack);
      // The Visible check keeps a click from raising OnBackClick while the screen is hidden.
      _button.OnAction += () => {
        if (!Visible) return;
        OnBackClick.Invoke ();
      };
      _ih = new InputHandler ();
    }

    public void LoadContent (ContentManager content) {
      _button.LoadContent (content);
      var contentManager = new ContentManager2 (content);
      _medalBronze = contentManager.Load<Texture2D2>("Assets/sudoku/medal_bronze");
      _medalSilver = contentManager.Load<Texture2D2>("Assets/sudoku/medal_silver");
      _medalGold = contentManager.Load<Texture2D2>("Assets/sudoku/medal_gold");

      font = new SpriteFontWithLetterSpacing ("Kenney Future Narrow", 62, 400, 1f);
      font.LoadContent (content);

      spriteFont20 = new SpriteFontWithLetterSpacing ("Kenney Future Narrow", 20, 400, 0.85f);
      spriteFont20.LoadContent (content);

      spriteFont32 = new SpriteFontWithLetterSpacing ("Kenney Future Narrow", 32, 400, 0.85f);
      spriteFont32.LoadContent (content);
    }

    /// <summary>
    /// Recomputes the button position from the current Resolution values: centred horizontally and
    /// 200 px below the vertical centre.
    /// </summary>
    public void UpdatePos () => _button.UpdatePos (new Vector2 (Resolution.ScreenWidth / 2, Resolution.ScreenHeight / 2 + 200f));

    public override void Show () {
      UpdatePos ();
      // Setting TTL to 0 here makes the very first Update start the easy medal at once.
      ResetTransition ();
      // With no save the fields keep what they already held, which is 0 on the first show.
      if (GameSaveFileInstance.GameSave != null) {
        EasyBestScore = GameSaveFileInstance.GameSave.EasyBestScore;
        EasyBestTime = GameSaveFileInstance.GameSave.EasyBestTime;
        MediumBestScore = GameSaveFileInstance.GameSave.MediumBestScore;
        MediumBestTime = GameSaveFileInstance.GameSave.MediumBestTime;
        HardBestScore = GameSaveFileInstance.GameSave.HardBestScore;
        HardBestTime = GameSaveFileInstance.GameSave.HardBestTime;
      }
      base.Show ();
    }

    void ResetTransition () {
      TTL = 0;
      _transitionIndex = 0;
      for (int idx = 0; idx < _transitionTrackerTTL.Length; idx++) {
        _transitionTrackerTTL[idx] = 0;
      }

    }

    public override void Update (GameTime gameTime) {
      // Multiplying elapsed seconds by 60 turns real time into frames, so the animation keeps the
      // same speed at any frame rate.
      TTL -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
      // Clamping to 0 lets the exact equality test below fire once the countdown runs out.
      TTL = Math.Max (0, TTL);

      for (int idx = 0; idx < _transitionTrackerTTL.Length; idx++) {
        _transitionTrackerTTL[idx] -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
        _transitionTrackerTTL[idx] = Math.Max (0, _transitionTrackerTTL[idx]);
      }

      // Each time the gap runs out, the next medal's countdown is loaded, so medals start 10
      // frames apart. Once all three have started, the index stays at 3 and the reload of TTL
      // changes nothing else.
      if (TTL == 0) {
        TTL = maxTTL;
        if (_transitionIndex < _transitionTrackerTTL.Length) {
          _transitionTrackerTTL[_transitionIndex] = maxTTLTile;
          _transitionIndex++;
        }
      }

      _ih.Update ();

      _button.Update (gameTime);
      base.Update (gameTime);
    }

    public override void Draw (GameTime gameTime) {
      // The background is drawn first so the button, title and scores appear on top of it.
      StaticBackgroundFloatingBlocks.Draw (spriteBatch);

      _button.Draw (spriteBatch, Color.White);
      DrawTitle ();
      DrawScores ();
      base.Draw (gameTime);
    }

    void DrawTitle () {
      // The title's bottom edge sits 175 px above the screen centre. The text is centred
      // horizontally and then moved 10 px right.
      var centerY = Resolution.ScreenHeight / 2 - 175;

      int fontShift = 10;

      var color = new Color (109, 84, 58);
      var str = "sudoku";
      var pos = new Vector2 (Resolution.ScreenWidth / 2 - font.MeasureString (str).X * 0.5f + fontShift, -font.MeasureString (str).Y + centerY);
      var shadowColor = new Color (255, 255, 255);
      float dev = 2;
      // The white copy, drawn 2 px left and 2 px down, goes first so it shows as a shadow behind
      // the brown title drawn next.
      font.DrawString (spriteBatch, str, pos + new Vector2 (-dev, dev), shadowColor, 0, new Vector2 (0, 0), 1, SpriteEffects.None, 0);
      font.DrawString (spriteBatch, str, pos, color, 0, new Vector2 (0, 0), 1, SpriteEffects.None, 0);
    }

    void DrawScores () {
      var centerY = Resolution.ScreenHeight / 2 - 125;
      var color = new Color (109, 84, 58);

      var scale = 0.6f;
      var medalPaddingShift = new Vector2 (0, 17);
      // Each value is progress from 0 to 1 as that medal's countdown falls from 20 to 0; a
      // countdown of 15 gives 0.25. It is used as opacity and, times 20, as a leftward offset, so
      // the medal fades in while sliding 20 px left. Medals that have not started stay at 0.
      float easyMedalShiftX = _transitionIndex <= 0 ? 0 : (maxTTLTile - _transitionTrackerTTL[0]) / maxTTLTile;
      float mediumMedalShiftX = _transitionIndex <= 1 ? 0 : (maxTTLTile - _transitionTrackerTTL[1]) / maxTTLTile;
      float hardMedalShiftX = _transitionIndex <= 2 ? 0 : (maxTTLTile - _transitionTrackerTTL[2]) / maxTTLTile;

      // Each label is right-aligned so it ends 40 px right of the screen centre, and its value
      // starts where the label ends.
      int scoreShiftX = 40;

      var str = "Easy";
      var pos = new Vector2 (Resolution.ScreenWidth / 2 - spriteFont32.MeasureString (str).X * 0.5f, -spriteFont32.MeasureString (str).Y + centerY);
      DrawShadowedString (spriteFont32, str, pos, color);

      spriteBatch.Draw (_medalBronze, pos + medalPaddingShift + new Vector2(-easyMedalShiftX * 20, 0), null, Color.White * easyMedalShiftX, 0, new Vector2 (_medalBronze.Texture.Width / 2f, _medalBronze.Texture.Height / 2f), scale, SpriteEffects.None, 0);

      centerY += 25;
      str = "Best Score  :  ";
      // The label's right edge lands at ScreenWidth/2 + scoreShiftX. The next pos update moves
      // forward by the label width, so the value begins at that edge.
      pos = new Vector2 (Resolution.ScreenWidth / 2 - spriteFont20.MeasureString (str).X + scoreShiftX, -spriteFont20.MeasureString (str).Y + centerY);
      DrawShadowedString (spriteFont20, str, pos, color);
      pos += new Vector2 (spriteFont20.MeasureString (str).X, 0);
      str = EasyBestScore.ToString ();
      // Only the values get the white 1 px shadow; labels are drawn with the shadow flag off.
      DrawShadowedString (spriteFont20, str, pos, color, true);

      centerY += 25;
      str = "Best Time  :  ";
      pos = new Vector2 (Resolution.ScreenWidth / 2 - spriteFont20.MeasureString (str).X + scoreShiftX, -spriteFont20.MeasureString (str).Y + centerY);
      DrawShadowedString (spriteFont20, str, pos, color);
      pos += new Vector2 (spriteFont20.MeasureString (str).X, 0);
      // Treats the stored time as seconds and shows two-digit minutes and seconds, so 125 becomes
      // "02:05". From 6000 upward the minutes part grows to three digits.
      str = (EasyBestTime / 60).ToString ("D2") + ":" + (EasyBestTime % 60).ToString ("D2");
      DrawShadowedString (spriteFont20, str, pos, color, true);


      // A 58 px step separates each level's block, while rows inside a block step by 25 px.
      centerY += 58;
      str = "Medium";
      pos = new Vector2 (Resolution.ScreenWidth / 2 - spriteFont32.MeasureString (str).X * 0.5f, -spriteFont32.MeasureString (str).Y + centerY);
      DrawShadowedString (spriteFont32, str, pos, color);
      spriteBatch.Draw (_medalSilver, pos + medalPaddingShift + new Vector2(-mediumMedalShiftX * 20, 0), null, Color.White * mediumMedalShiftX, 0, new Vector2 (_medalBronze.Texture.Width / 2f, _medalBronze.Texture.Height / 2f), scale, SpriteEffects.None, 0);

      centerY += 25;
      str = "Best Score  :  ";
      pos = new Vector2 (Resolution.ScreenWidth / 2 - spriteFont20.MeasureString (str).X + scoreShiftX, -spriteFont20.MeasureString (str).Y + centerY);
      DrawShadowedString (spriteFont20, str, pos, color);
      pos += new Vector2 (spriteFont20.MeasureString (str).X, 0);
      str = MediumBestScore.ToString ();
      DrawShadowedString (spriteFont20, str, pos, color, true);

      centerY += 25;
      str = "Best Time  :  ";
      pos = new Vector2 (Resolution.ScreenWidth / 2 - spriteFont20.MeasureString (str).X + scoreShiftX, -spriteFont20.MeasureString (str).Y + centerY);
      DrawShadowedString (spriteFont20, str, pos, color);
      pos += new Vector2 (spriteFont20.MeasureString (str).X, 0);
      str = (MediumBestTime / 60).ToString ("D2") + ":" + (MediumBestTime % 60).ToString ("D2");
      DrawShadowedString (spriteFont20, str, pos, color, true);

      centerY += 58;
      str = "Hard";
      pos = new Vector2 (Resolution.ScreenWidth / 2 - spriteFont32.MeasureString (str).X * 0.5f, -spriteFont32.MeasureString (str).Y + centerY);
      DrawShadowedString (spriteFont32, str, pos, color);
      spriteBatch.Draw (_medalGold, pos + medalPaddingShift + new Vector2(-hardMedalShiftX * 20, 0), null, Color.White * hardMedalShiftX, 0, new Vector2 (_medalBronze.Texture.Width / 2f, _medalBronze.Texture.Height / 2f), scale, SpriteEffects.None, 0);

      centerY += 25;
      str = "Best Score  :  ";
      pos = new Vector2 (Resolution.ScreenWidth / 2 - spriteFont20.MeasureString (str).X + scoreShiftX, -spriteFont20.MeasureString (str).Y + centerY);
      DrawShadowedString (spriteFont20, str, pos, color);
      pos += new Vector2 (spriteFont20.MeasureString (str).X, 0);
      str = HardBestScore.ToString ();
      DrawShadowedString (spriteFont20, str, pos, color, true);

      centerY += 25;
      str = "Best Time  :  ";
      pos = new Vector2 (Resolution.ScreenWidth / 2 - spriteFont20.MeasureString (str).X + scoreShiftX, -spriteFont20.MeasureString (str).Y + centerY);
      DrawShadowedString (spriteFont20, str, pos, color);
      pos += new Vector2 (spriteFont20.MeasureString (str).X, 0);
      str = (HardBestTime / 60).ToString ("D2") + ":" + (HardBestTime % 60).ToString ("D2");
      DrawShadowedString (spriteFont20, str, pos, color, true);
    }

    /// <summary>
    /// Draws the value in the given colour. When shadow is true, a white copy offset 1 px right and
    /// 1 px down is drawn first so it sits underneath.
    /// </summary>
    private void DrawShadowedString (SpriteFontWithLetterSpacing font, string value, Vector2 position, Color color, bool shadow = false) {
      if (shadow) {
        font.DrawString (spriteBatch, value, position + new Vector2 (1, 1), Color.White);
      }
      font.DrawString (spriteBatch, value, position, color);
    }
  }
}
