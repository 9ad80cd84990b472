/*
 * Checks the shared game right after loading: the start screen shows with the options from the
 * save written by GameFixture. Images and fonts report the same virtual size at every density in
 * Options.TextureScales.
 */
using DrareVik.Sudoku.Shared;
using DrareVik.Sudoku.Shared.ScreenManagement;
using Xunit;

namespace DrareVik.Sudoku.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture _fixture;

        public StartTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void LoadingEndsOnTheStartMenuWithTheSavedOptions()
        {
            _fixture.Run(() =>
            {
                Assert.True(_fixture.Screen<StartScreen>().Visible);
                Assert.False(_fixture.Screen<GameplayScreen>().Visible);
                // Sound false and Rainbow true are what the fixture saved before the game started.
                Assert.False(Options.Sound);
                Assert.True(Options.Rainbow);

                // the window's size from its width keeps the virtual aspect ratio
                Resolution.SetResolutionBasedOnWidth(Resolution.Width, false);
                Assert.Equal(800, Resolution.Height);
            });
        }

        [Fact]
        public void ImagesAndFontsAnswerInVirtualPixelsAtEveryDensity()
        {
            _fixture.Run(() =>
            {
                // Both scales are static options shared with later tests, so they are restored in
                // finally.
                int textureScale = Options.TextureScale, fontScale = Options.FontScale;
                var tile = new ContentManager2(_fixture.Game.Content).Load<Texture2D2>("Assets/sudoku/tile");
                var font = new ContentManager3(_fixture.Game.Content).Load<SpriteFont2>("Kenney Future Narrow27");
                // The reference height is measured with the 1x font.
                Options.FontScale = 1;
                float height = font.MeasureString("sudoku").Y;
                try
                {
                    foreach (int density in Options.TextureScales)
                    {
                        Options.TextureScale = density;
                        Options.FontScale = density;
                        // The raw texture grows with density while Width and Height stay 47 by 49.
                        Assert.Equal(47 * density, tile.Texture.Width);
                        Assert.Equal(47, tile.Width);
                        Assert.Equal(49, tile.Height);
                        // Font heights are allowed 2 pixels either way of the reference.
                        Assert.InRange(font.MeasureString("sudoku").Y, height - 2, height + 2);
                    }
                }
                finally
                {
                    Options.TextureScale = textureScale;
                    Options.FontScale = fontScale;
                }
            });
        }
    }
}
