/*
 * Runs one game on a thread of its own for the whole test run and hands it work from the test
 * threads. A module initializer first points the save folder at a new temporary directory. The
 * fixture then writes a save with chosen options, starts the thread that creates Game2, and steps
 * frames until the start screen shows. Run queues an action, blocks until the game thread has run
 * it and rethrows its exception; Render and Field are used inside such actions.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using DrareVik.Sudoku.Shared;
using DrareVik.Sudoku.Shared.ScreenManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace DrareVik.Sudoku.Tests
{
    public static class TestDataFolder
    {
        // the save file lives under LocalApplicationData, which follows XDG_DATA_HOME: never the user's own
        [ModuleInitializer]
        public static void Init()
        {
            // A new GUID per run gives each run an empty folder with no earlier save.
            string folder = Path.Combine(Path.GetTempPath(), "sudoku-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        }
    }

    /// <summary>
    /// one Game2 for the whole run, created, loaded and driven on its own thread (MonoGame's GL context belongs to it)
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();

        public Game2 Game { get; private set; }

        public GameFixture()
        {
            // a save from an earlier run: sound off, animation on
            new GameSaver().SaveGame(new GameSaveFile { Sound = false, Rainbow = true });

            // Game is created on this thread before the queue is read, so every queued action sees
            // it.
            new Thread(() =>
            {
                Game = new Game2();
                foreach (Action work in _work.GetConsumingEnumerable())
                {
                    work();
                }
                // Once Dispose closes the queue the loop ends, and the game is disposed on its own
                // thread.
                Game.Dispose();
            }).Start();

            Run(() =>
            {
                // At most 600 frames; ?. covers the start screen not yet being a component.
                for (int frame = 0; frame < 600 && Screen<StartScreen>()?.Visible != true; frame++)
                {
                    Game.RunOneFrame();
                }
            });
        }

        public T Screen<T>() where T : GameScreen
        {
            return Game.Components.OfType<T>().FirstOrDefault();
        }

        public void Run(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    // done is set even after a failure, so the caller is not left blocked by a
                    // throwing action.
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                // The game thread's exception is kept as the inner one.
                throw new Exception("on the game thread", error);
            }
        }

        // what the draw leaves on a cleared target of the given size, row by row
        public Color[] Render(int width, int height, Action<SpriteBatch> draw)
        {
            var device = Game.GraphicsDevice;
            using (var target = new RenderTarget2D(device, width, height))
            using (var spriteBatch = new SpriteBatch(device))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Transparent);
                spriteBatch.Begin();
                draw(spriteBatch);
                spriteBatch.End();
                device.SetRenderTarget(null);
                var pixels = new Color[width * height];
                target.GetData(pixels);
                return pixels;
            }
        }

        public static T Field<T>(object owner, string name)
        {
            // GetType().GetField finds only fields declared on the runtime type itself, not
            // private fields of base classes.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public void Dispose()
        {
            _work.CompleteAdding();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
