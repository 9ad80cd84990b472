/*
 * Global settings and caches read across the game. The Sound flag gates the menu buttons' sounds.
 * The texture and font caches are dictionaries shared by name.
 */
namespace DrareVik.Sudoku.Shared
{
    using System;
    using System.Collections.Generic;


    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public static class Options
    {
        public static Dictionary<string, Texture2D> textureCache = new Dictionary<string, Texture2D>();
        public static Dictionary<string, SpriteFont> spriteFontCache = new Dictionary<string, SpriteFont>();

        public static bool IsMobile
        {
            get
            {
                // Always false here, so any branch that depends on it stays off.
                return false;
            }
        }

        public static int TextureScale { get; set; } = 2;

        /// <summary>
        /// Choices offered for TextureScale. Its default of 2 is among them.
        /// </summary>
        public static List<int> TextureScales = new List<int>() { 1, 2, 3, 4 };

        public static int FontScale { get; set; } = 2;


        public static List<int> FontScales = new List<int>() { 1, 2, 3 };

        public static bool DebugMode { get; set; } = false;

        public static bool IsFullScreen { get; set; } = false;

        public static bool Sound { get; set; } = true;

        public static bool Rainbow { get; set; } = false;


        public static string Version
        { get { return "v1.0.2"; } }
    }
}
