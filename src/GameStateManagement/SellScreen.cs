#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lumberjack;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Shown to trial players after the demo's last level and when they exit: offers the full
    /// game, or a way out that raises OnExit for the screen that opened it to act on.
    /// </summary>
    class SellScreen : MenuScreen
    {
        const string message = "Thanks for playing the demo!\nUnlock the full game for all twenty levels,\nthe final boss and the end of the story.";

        public delegate void OnExitDelegate();
        public OnExitDelegate OnExit;

        bool exitRaised;

        public SellScreen()
            : base("Unlock full game")
        {
            MenuEntry unlockGameMenuEntry = new MenuEntry("Unlock full game");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            unlockGameMenuEntry.Selected += UnlockGameMenuEntrySelected;
            exitMenuEntry.Selected += OnCancel;

            MenuEntries.Add(unlockGameMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        /// <summary>
        /// The level that led here is done with, so the scene behind the offer is emptied, as the
        /// main menu does.
        /// </summary>
        public override void LoadContent()
        {
            ScreenManager.SceneManager.Clear();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!IsExiting && !coveredByOtherScreen)
            {
                Audio.SetState(Lumberjack.MusicState.MenuMusic);
            }
        }

        protected override void UpdateMenuEntryLocations()
        {
            base.UpdateMenuEntryLocations();

            foreach (MenuEntry menuEntry in MenuEntries)
            {
                menuEntry.Position += new Vector2(0.0f, 160.0f);
                menuEntry.Scale = 0.75f;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            ScreenManager.SceneManager.Draw(spriteBatch, gameTime, false);

            base.Draw(gameTime);

            spriteBatch.Begin();
            spriteBatch.DrawString(font, message, new Vector2(Globals.SCREEN_WIDTH * 0.5f, 300.0f), Color.White * TransitionAlpha,
                0.0f, font.MeasureString(message) * 0.5f, 0.5f, SpriteEffects.None, 0.0f);
            spriteBatch.End();
        }

        void UnlockGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Globals.UnlockGame(e.PlayerIndex);
        }

        /// <summary>
        /// Leaving is up to the screen that opened this one, so it is told once.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            if (!exitRaised && OnExit != null)
            {
                exitRaised = true;
                OnExit();
            }
        }
    }
}
