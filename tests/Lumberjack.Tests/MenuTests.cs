/*
 * Drives the shared game's menu screens with simulated key presses and frames from GameFixture,
 * then checks which screen is on top, its state and the entry texts it shows. The private members
 * of MessageBoxScreen, its menuEntries list and its Accepted event, are read by reflection. That
 * lets a click or a Yes be simulated directly.
 */
using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Lumberjack.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture game;

        public MenuTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void TrialMainMenuOffersTheUnlockFirstAndSelectsNewGame()
        {
            GameScreen menu = game.ResetToMainMenu();

            Assert.True(Globals.TRIAL);
            // In the trial the unlock entry sits above New Game, which starts selected.
            Assert.Equal(new[] { "Unlock full game", "New Game", "Options", "About", "Exit" }, GameFixture.EntryTexts(menu));

            // Up lands on the unlock entry; choosing it buys nothing.
            game.Press(Keys.Up);
            game.Press(Keys.Enter);
            // Two frames let the choice play out before the checks that the trial flags are
            // unchanged and the menu is still on top.
            game.Frames(2);
            Assert.True(Guide.IsTrialMode);
            Assert.True(Globals.TRIAL);
            Assert.Same(menu, game.Top);
        }

        [Fact]
        public void OptionsAndAboutOpenOverTheMainMenuAndEscapeComesBack()
        {
            GameScreen menu = game.ResetToMainMenu();

            // From New Game, Down selects Options.
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.IsType<OptionsMenuScreen>(game.Top);
            // Escape is sent only after the screen has finished its transition and is Active.
            game.FramesUntil(() => game.Top.ScreenState == ScreenState.Active);
            game.Press(Keys.Escape);
            game.FramesUntil(() => game.Top == menu);

            // The menu keeps Options selected after returning, so one more Down reaches About.
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.IsType<AboutScreen>(game.Top);
            game.FramesUntil(() => game.Top.ScreenState == ScreenState.Active);
            game.Press(Keys.Escape);
            game.FramesUntil(() => game.Top == menu);
            // Both opened screens are gone, leaving only the main menu.
            Assert.Single(game.Screens.GetScreens());
        }

        [Fact]
        public void ExitAsksAndInTheTrialGoesThroughTheSellScreen()
        {
            game.ResetToMainMenu();

            // Escape on the main menu opens a confirmation box as a popup.
            game.Press(Keys.Escape);
            MessageBoxScreen box = Assert.IsType<MessageBoxScreen>(game.Top);
            Assert.True(box.IsPopup);

            // The popup leaves the menu below it on.
            game.Frames(5);
            // Index 0 is the main menu at the bottom of the stack.
            Assert.Equal(ScreenState.Active, game.Screens.GetScreens()[0].ScreenState);

            // Confirming exit in the trial leads to the sell screen, which offers only unlock and
            // exit.
            Accept(box);
            game.FramesUntil(() => game.Top is SellScreen);
            Assert.Equal(new[] { "Unlock full game", "Exit" }, GameFixture.EntryTexts(game.Top));
        }

        [Fact]
        public void AClickOnYesClosesTheBox()
        {
            game.ResetToMainMenu();
            MessageBoxScreen box = new MessageBoxScreen("Sure?");
            game.Screens.AddScreen(box, Microsoft.Xna.Framework.PlayerIndex.One);
            game.FramesUntil(() => box.ScreenState == ScreenState.Active);

            // The press lands two pixels right of the first entry's position, on its Y, with only
            // the left button down. HandleInput is called directly, so no frame runs between the
            // press and the check.
            var entries = (System.Collections.Generic.List<MenuEntry>)typeof(MessageBoxScreen).GetField("menuEntries", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
            InputState input = new InputState();
            input.CurrentMouseState = new MouseState((int)entries[0].Position.X + 2, (int)entries[0].Position.Y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            box.HandleInput(input, new Microsoft.Xna.Framework.GameTime());
            Assert.True(box.IsExiting);
        }

        [Fact]
        public void AStoryWithNoPanelsEndsOnTheFirstClick()
        {
            // With an empty panel list the first left press ends the story; frames then run until
            // the screen manager no longer holds it.
            StoryScreen story = (StoryScreen)game.ShowOnly(new StoryScreen(new System.Collections.Generic.List<StoryPanel>()));
            InputState input = new InputState();
            input.CurrentMouseState = new MouseState(0, 0, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            story.HandleInput(input, new Microsoft.Xna.Framework.GameTime());
            game.FramesUntil(() => !game.Screens.GetScreens().Contains(story));
        }

        /// <summary>
        /// Raises the box's Accepted event, as a click on Yes does.
        /// </summary>
        internal static void Accept(MessageBoxScreen box)
        {
            // A field-like event keeps its delegate in a private field of the same name, which is
            // what GetField finds.
            var field = typeof(MessageBoxScreen).GetField("Accepted", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // The delegate is null when nothing is subscribed, and calling it would then throw, so
            // the box must already have an Accepted handler.
            var handler = (System.EventHandler<PlayerIndexEventArgs>)field.GetValue(box);
            handler(box, new PlayerIndexEventArgs(Microsoft.Xna.Framework.PlayerIndex.One));
        }
    }
}
