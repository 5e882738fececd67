using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lumberjack.Tests
{
    /// <summary>
    /// One running game for the whole test run, stepped a frame at a time, with its saves kept
    /// in a folder of its own.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "lumberjack-tests-" + Guid.NewGuid().ToString("N"));
        public readonly Lumberjack Game;

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("LUMBERJACK_SAVE_DIR", SaveFolder);
            Game = new Lumberjack();
            Game.RunOneFrame();
        }

        public ScreenManager Screens
        {
            get { return Game.Components.OfType<ScreenManager>().Single(); }
        }

        public GameScreen Top
        {
            get { return Screens.GetScreens().Last(); }
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        /// <summary>
        /// Runs frames until the condition holds, failing after the given seconds. Game time keeps
        /// up with the clock however slow the frames are, so the limit holds on any machine.
        /// </summary>
        public void FramesUntil(Func<bool> condition, double seconds = 20)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < seconds)
                Game.RunOneFrame();
            Assert.True(condition(), "condition not reached in " + seconds + " s");
        }

        public void FramesFor(double seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
                Game.RunOneFrame();
        }

        /// <summary>
        /// Hands the top screen one frame of input in which the given keys have just gone down.
        /// </summary>
        public void Press(params Keys[] keys)
        {
            InputState input = new InputState();
            input.CurrentKeyboardStates[0] = new KeyboardState(keys);
            Top.HandleInput(input, new GameTime());
            Frames(1);
        }

        /// <summary>
        /// Leaves the given screen alone on the stack, once it is on.
        /// </summary>
        public GameScreen ShowOnly(GameScreen shown)
        {
            foreach (GameScreen screen in Screens.GetScreens())
                Screens.RemoveScreen(screen);
            Screens.AddScreen(shown, PlayerIndex.One);
            FramesUntil(() => shown.ScreenState == ScreenState.Active);
            return shown;
        }

        /// <summary>
        /// Starts over from the main menu alone, as the game does at start.
        /// </summary>
        public GameScreen ResetToMainMenu()
        {
            return ShowOnly(new MainMenuScreen());
        }

        public static List<string> EntryTexts(GameScreen menu)
        {
            FieldInfo field = typeof(MenuScreen).GetField("menuEntries", BindingFlags.NonPublic | BindingFlags.Instance);
            return ((List<MenuEntry>)field.GetValue(menu)).Select(e => e.Text).ToList();
        }

        public void Dispose()
        {
            Game.Dispose();
            if (Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
