/*
 * Builds a background of nine numbered tiles placed near the screen edges, each rocking around its
 * own centre. FloatingBlockTexture is a single tile: it loads the panel texture for its digit and,
 * on each Update, sets its rotation from an oscillator plus a fixed base angle.
 * StaticBackgroundFloatingBlocks keeps one static set shared by all callers and re-places every
 * tile on each Update from the current Resolution. BackgroundFloatingBlocks is an instance with
 * the same layout, whose positions are fixed when LoadContent runs. In both, LoadContent must run
 * before Update or Draw.
 */
using System;
using System.Collections.Generic;
using DrareVik.Sudoku.Shared.ScreenManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace DrareVik.Sudoku.Shared.ScreenManagement {
    public class FloatingBlockTexture {
        private Vector2 _pos;
        private Texture2D2 _texture;
        private float _rot;
        private float _rotDir;
        private Random _rand;
        private readonly float _initialRotationDegree;
        private float _scale = 1f;
        private readonly string _tileValue;
        private Oscillator _oscillator;
        private bool _odd;
        /// <summary>
        /// The Random comes from the owner and is shared by all its tiles, so every random choice
        /// below draws from one sequence.
        /// </summary>
        public FloatingBlockTexture(Vector2 pos, Random rand, float initialRotationDegree, int tileValue) {
            this._rand = rand;
            _initialRotationDegree = initialRotationDegree;
            // The digit is kept as text because it is used only to build the texture asset name.
            _tileValue = tileValue.ToString();
            _pos = pos;
            // Placeholder rotation that the first Update overwrites.
            _rot = 1f;
            // Math.Round of a value in [0,1) gives 0 or 1, so this is -1 or +1, which sets the
            // sign of the tile's swing.
            _rotDir = (float)Math.Round(_rand.NextDouble()) * 2 - 1;
            _oscillator = new Oscillator(1.5f);
            // Randomly picks which of the oscillator's two outputs drives this tile's swing.
            _odd = (_rand.NextDouble() > 0.5f);
        }


        public void LoadContent(ContentManager content) {
            ContentManager2 cm = new ContentManager2(content);
            _texture = cm.Load<Texture2D2>("Assets/sudoku/largePanel" + _tileValue);
        }

        public void SetPos(Vector2 pos) {
            this._pos = pos;
        }

        public void Update(GameTime gameTime) {
            _oscillator.Update(gameTime);
            if (_odd)
                _rot = _oscillator.GetOscillation(0.08f) * _rotDir + MathHelper.ToRadians(_initialRotationDegree);
            else
                _rot = _oscillator.GetCosOscillation(0.08f) * _rotDir + MathHelper.ToRadians(_initialRotationDegree);
        }

        public void Draw(SpriteBatch spriteBatch) {
            // The origin is the texture centre, so _pos is the tile's centre and the tile rotates
            // in place.
            spriteBatch.Draw(this._texture, _pos, null, Color.White, _rot, new Vector2(_texture.Texture.Width / 2f, _texture.Texture.Height / 2f), _scale, SpriteEffects.None, 0);
        }
    }

    public static class StaticBackgroundFloatingBlocks {
        static readonly float _totalObjects = 15f;
        /// <summary>
        /// One Random for the static set, shared by every tile it creates.
        /// </summary>
        static Random _rand = new Random();
        private static List<FloatingBlockTexture> _objs;

        /// <summary>
        /// Creates a fresh list, so calling this again replaces the tiles instead of adding more.
        /// Coordinates tied to the right or bottom edge are subtracted from the screen size, and
        /// the offset scales stretch the rest. A base angle such as -344 degrees is the same as
        /// +16.
        /// </summary>
        public static void LoadContent(ContentManager content, int textureGroup = 1) {
            _objs = new List<FloatingBlockTexture>();
            AddBlock(new Vector2(42, 180 * Resolution.VerticalOffsetScale), -344, content, 1);
            AddBlock(new Vector2(190 * Resolution.HorizontalOffsetScale, 13 * Resolution.VerticalOffsetScale), -45, content, 9);
            AddBlock(new Vector2(Resolution.ScreenWidth - 70 * Resolution.HorizontalOffsetScale, 32 * Resolution.VerticalOffsetScale), -25, content, 3);
            AddBlock(new Vector2(Resolution.ScreenWidth - 40, 330 * Resolution.VerticalOffsetScale), -11, content, 2);
            AddBlock(new Vector2(40, Resolution.ScreenHeight - 360 * Resolution.VerticalOffsetScale), -14, content, 4);
            AddBlock(new Vector2(Resolution.ScreenWidth - 26, Resolution.ScreenHeight - 198 * Resolution.VerticalOffsetScale), -32, content, 7);
            AddBlock(new Vector2(40, Resolution.ScreenHeight - 128 * Resolution.VerticalOffsetScale), -349, content, 5);
            AddBlock(new Vector2(173 * Resolution.HorizontalOffsetScale, Resolution.ScreenHeight - 14), -36, content, 8);
            AddBlock(new Vector2(Resolution.ScreenWidth - 139 * Resolution.HorizontalOffsetScale, Resolution.ScreenHeight - 25), -16, content, 6);
        }

        /// <summary>
        /// LoadContent also uses this. Tiles added after the ninth are updated and drawn, but
        /// Update does not re-place them.
        /// </summary>
        public static void AddBlock(Vector2 vector, float initialRotationDegrees, ContentManager content, int tileValue) {
            var obj = new FloatingBlockTexture(vector, _rand, initialRotationDegrees, tileValue);
            obj.LoadContent(content);
            _objs.Add(obj);
        }

        public static void Update(GameTime gameTime) {
            // Indices 0 to 8 must follow the order of the AddBlock calls in LoadContent, and the
            // list needs at least nine tiles or this throws. Re-placing the tiles every frame
            // keeps them anchored after a resolution change.
            _objs[0].SetPos(new Vector2(42, 180 * Resolution.VerticalOffsetScale));
            _objs[1].SetPos(new Vector2(190 * Resolution.HorizontalOffsetScale, 13 * Resolution.VerticalOffsetScale));
            _objs[2].SetPos(new Vector2(Resolution.ScreenWidth - 70 * Resolution.HorizontalOffsetScale, 32 * Resolution.VerticalOffsetScale));
            _objs[3].SetPos(new Vector2(Resolution.ScreenWidth - 40, 330 * Resolution.VerticalOffsetScale));
            _objs[4].SetPos(new Vector2(40, Resolution.ScreenHeight - 360 * Resolution.VerticalOffsetScale));
            _objs[5].SetPos(new Vector2(Resolution.ScreenWidth - 26, Resolution.ScreenHeight - 198 * Resolution.VerticalOffsetScale));
            _objs[6].SetPos(new Vector2(40, Resolution.ScreenHeight - 128 * Resolution.VerticalOffsetScale));
            _objs[7].SetPos(new Vector2(173 * Resolution.HorizontalOffsetScale, Resolution.ScreenHeight - 14));
            _objs[8].SetPos(new Vector2(Resolution.ScreenWidth - 139 * Resolution.HorizontalOffsetScale, Resolution.ScreenHeight - 25));
            foreach (var block in _objs) {
                block.Update(gameTime);
            }
        }

        public static void Draw(SpriteBatch spriteBatch) {
            foreach (var block in _objs) {
                block.Draw(spriteBatch);
            }
        }
    }

    /// <summary>
    /// Instance version with its own Random. Its Update only rocks the tiles, so they keep the
    /// positions worked out at load time.
    /// </summary>
    public class BackgroundFloatingBlocks {
        readonly float _totalObjects = 15f;
        List<FloatingBlockTexture> _objs;
        private Random _rand;
        public BackgroundFloatingBlocks() {
            _rand = new Random();
        }

        /// <summary>
        /// Same layout as the static set, with positions taken from the Resolution values at the
        /// moment of this call.
        /// </summary>
        public void LoadContent(ContentManager content, int textureGroup = 1) {
            _objs = new List<FloatingBlockTexture>();
            AddBlock(new Vector2(42, 180 * Resolution.VerticalOffsetScale), -344, content, 1);
            AddBlock(new Vector2(190 * Resolution.HorizontalOffsetScale, 13 * Resolution.VerticalOffsetScale), -45, content, 9);
            AddBlock(new Vector2(Resolution.ScreenWidth - 70 * Resolution.HorizontalOffsetScale, 32 * Resolution.VerticalOffsetScale), -25, content, 3);
            AddBlock(new Vector2(Resolution.ScreenWidth - 40, 330 * Resolution.VerticalOffsetScale), -11, content, 2);
            AddBlock(new Vector2(40, Resolution.ScreenHeight - 360 * Resolution.VerticalOffsetScale), -14, content, 4);
            AddBlock(new Vector2(Resolution.ScreenWidth - 26, Resolution.ScreenHeight - 198 * Resolution.VerticalOffsetScale), -32, content, 7);
            AddBlock(new Vector2(40, Resolution.ScreenHeight - 128 * Resolution.VerticalOffsetScale), -349, content, 5);
            AddBlock(new Vector2(173 * Resolution.HorizontalOffsetScale, Resolution.ScreenHeight - 14), -36, content, 8);
            AddBlock(new Vector2(Resolution.ScreenWidth - 139 * Resolution.HorizontalOffsetScale, Resolution.ScreenHeight - 25), -16, content, 6);
        }

        public void AddBlock(Vector2 vector, float initialRotationDegrees, ContentManager content, int tileValue) {
            var obj = new FloatingBlockTexture(vector, _rand, initialRotationDegrees, tileValue);
            obj.LoadContent(content);
            _objs.Add(obj);
        }

        public void Update(GameTime gameTime) {
            foreach (var block in _objs) {
                block.Update(gameTime);
            }
        }

        public void Draw(SpriteBatch spriteBatch) {
            foreach (var block in _objs) {
                block.Draw(spriteBatch);
            }
        }
    }
}
