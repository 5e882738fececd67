/*
 * Draws small scenes through the running game's graphics device and reads the pixels back. The
 * checks cover PrimitiveLine segments and circles, Utils.SplitString wrapping, Camera parallax,
 * SpriteSheet animation replacement, Emitter loading, Utils.TakeScreenCap files and the bloom
 * postprocess.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Lumberjack.Tests
{
    [Collection("Game")]
    public class DrawingTests
    {
        readonly GameFixture game;
        readonly GraphicsDevice device;

        public DrawingTests(GameFixture game)
        {
            this.game = game;
            device = game.Game.GraphicsDevice;
        }

        /// <summary>
        /// Pixels are stored row by row, so (x, y) sits at y * width + x; only the red byte is
        /// returned, which is enough for black, grey and white.
        /// </summary>
        static byte At(Color[] pixels, int width, int x, int y)
        {
            return pixels[y * width + x].R;
        }

        [Fact]
        public void PrimitiveLineDrawsItsSegmentsAndCircles()
        {
            Color[] pixels = new Color[64 * 64];
            using (RenderTarget2D target = new RenderTarget2D(device, 64, 64))
            using (SpriteBatch batch = new SpriteBatch(device))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                batch.Begin();

                PrimitiveLine line = new PrimitiveLine(game.Screens.BlankTexture);
                line.AddVector(new Vector2(10, 10));
                line.AddVector(new Vector2(50, 10));
                line.Render(batch);

                // The circle that follows is expected around Position (32, 40), as the checks
                // below show.
                line.Position = new Vector2(32, 40);
                line.CreateCircle(12, 16);
                line.Render(batch);

                batch.End();
                device.SetRenderTarget(null);
                target.GetData(pixels);
            }

            // The segment runs along y = 10 from x = 10 to 50: its middle is lit, while four
            // pixels below it and five past its end stay black.
            Assert.Equal(255, At(pixels, 64, 30, 10));
            Assert.Equal(0, At(pixels, 64, 30, 14));
            Assert.Equal(0, At(pixels, 64, 55, 10));
            // The ring passes 12 pixels right of and below its centre, which stays empty.
            Assert.Contains(Enumerable.Range(42, 4), x => At(pixels, 64, x, 40) == 255);
            // The ranges 42 to 45 and 50 to 53 hold 32 + 12 = 44 and 40 + 12 = 52, with a pixel or
            // two of slack either side.
            Assert.Contains(Enumerable.Range(50, 4), y => At(pixels, 64, 32, y) == 255);
            Assert.Equal(0, At(pixels, 64, 32, 40));
        }

        [Fact]
        public void SplitStringBreaksBeforeALastWordThatOverflows()
        {
            SpriteFont font = game.Screens.Font;
            // One pixel wider than "aa bb", so those two words fit on a line and adding " cc" does
            // not.
            int width = (int)font.MeasureString("aa bb").X + 1;

            // The break goes in before the space, so the second line keeps its leading space; text
            // that fits comes back unchanged.
            Assert.Equal("aa bb\n cc", Utils.SplitString("aa bb cc", font, 1, width));
            Assert.Equal("aa bb", Utils.SplitString("aa bb", font, 1, width));
        }

        [Fact]
        public void ScreenToWorldOnAParallaxLayerMovesOnlyAlongTheParallaxAxis()
        {
            Camera camera = new Camera(1280, 720);
            camera.XParallax = true;
            camera.Update(new GameTime());

            // The second argument is the layer: with only X parallax on, layers 0 and 1 must give
            // a different X but the same Y.
            Vector2 flat = camera.ScreenToWorld(new Vector2(100, 100), 0);
            Vector2 deep = camera.ScreenToWorld(new Vector2(100, 100), 1);
            Assert.NotEqual(flat.X, deep.X);
            Assert.Equal(flat.Y, deep.Y);
        }

        [Fact]
        public void SpriteSheetsAndEmittersKeepTheirStateWhenRebuilt()
        {
            SpriteSheet sheet = new SpriteSheet("blank", 1, 1);
            sheet.AddAnimation("idle", new[] { 0 }, 1, OnFinishAnimation.Loop);
            sheet.AddAnimation("walk", new[] { 0 }, 1, OnFinishAnimation.Loop);
            sheet.PlayAnimation("walk", true);
            // The trailing true redefines an existing animation; redefining either the idle one or
            // the playing one must leave walk current.
            sheet.AddAnimation("idle", new[] { 0 }, 2, OnFinishAnimation.Loop, true);
            Assert.Equal("walk", sheet.CurrentAnimation.Name);
            sheet.AddAnimation("walk", new[] { 0 }, 2, OnFinishAnimation.Loop, true);
            Assert.Equal("walk", sheet.CurrentAnimation.Name);

            // An emitter as deserialization makes it has no particle textures yet still loads.
            Assert.True(new Emitter().Load(game.Game.Content));
        }

        [Fact]
        public void ScreenCapWritesTheBackBufferToANewPngEachTime()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "screenshots");
            // The folder may already hold earlier shots, so only the increase of two is checked.
            int before = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.png").Length : 0;

            device.SetRenderTarget(null);
            device.Clear(Color.Blue);
            using (SpriteBatch batch = new SpriteBatch(device))
            {
                batch.Begin();
                batch.Draw(game.Screens.BlankTexture, new Rectangle(100, 50, 20, 20), Color.White);
                batch.End();
            }
            Utils.TakeScreenCap(device);
            Utils.TakeScreenCap(device);

            // Sorting by name is taken to put the newest capture last.
            string[] files = Directory.GetFiles(folder, "*.png").OrderBy(f => f).ToArray();
            Assert.Equal(before + 2, files.Length);

            using (Texture2D shot = Texture2D.FromFile(device, files.Last()))
            {
                Color[] pixels = new Color[shot.Width * shot.Height];
                shot.GetData(pixels);
                // (110, 60) lies inside the white square drawn over 100 to 120 by 50 to 70; (10,
                // 10) is the blue clear colour.
                Assert.Equal(Color.White, pixels[60 * shot.Width + 110]);
                Assert.Equal(Color.Blue, pixels[10 * shot.Width + 10]);
            }
        }

        [Fact]
        public void BloomSpreadsABrightPixelAndLeavesADarkOneDark()
        {
            BloomPostprocess.BloomComponent bloom = game.Screens.SceneManager.Bloom;
            bloom.Visible = true;

            // BeginDraw comes before the scene and Draw after it, so the bloom works on the white
            // and grey squares drawn in between.
            bloom.BeginDraw();
            device.Clear(Color.Black);
            using (SpriteBatch batch = new SpriteBatch(device))
            {
                batch.Begin();
                batch.Draw(game.Screens.BlankTexture, new Rectangle(200, 200, 16, 16), Color.White);
                batch.Draw(game.Screens.BlankTexture, new Rectangle(600, 400, 16, 16), new Color(64, 64, 64));
                batch.End();
            }
            bloom.Draw(new GameTime());

            Color[] pixels = new Color[device.PresentationParameters.BackBufferWidth * device.PresentationParameters.BackBufferHeight];
            device.GetBackBufferData(pixels);
            int width = device.PresentationParameters.BackBufferWidth;

            // Four pixels past the white square's edge at 216 still glow. The grey square keeps
            // about its 64 with no glow beside it, and a pixel far from both stays black.
            Assert.True(At(pixels, width, 208, 208) > 200);
            Assert.True(At(pixels, width, 220, 208) > 10, "the glow reaches past the bright square");
            Assert.InRange(At(pixels, width, 608, 408), 50, 80);
            Assert.True(At(pixels, width, 620, 408) < 3, "no glow around the dark square");
            Assert.Equal(0, At(pixels, width, 900, 100));
        }
    }
}
