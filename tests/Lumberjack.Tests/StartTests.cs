/*
 * Checks the state the shared game starts in: with no gamepad, PC controls are on and the main
 * menu is the bottom screen.
 */
using System.Linq;
using GameStateManagement;
using Xunit;

namespace Lumberjack.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture game;

        public StartTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void WithNoGamepadTheGameOpensOnTheMainMenuInPcControls()
        {
            Assert.True(Globals.PC_CONTROLS);
            Assert.IsType<MainMenuScreen>(game.Screens.GetScreens().First());
        }
    }
}
