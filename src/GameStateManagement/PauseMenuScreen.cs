/*
 * Shows a menu over the paused game with resume, options and quit entries, plus an unlock entry
 * that is added first only when Globals.TRIAL is set. Two selector markers flank the highlighted
 * entry. UpdateMenuEntryLocations, called from Draw each frame, lays out the entries and computes
 * the markers' targets. Update then eases the drawn marker positions toward those targets. Quit
 * opens a confirmation box whose acceptance loads the background and main menu screens, and unlock
 * reloads the main menu when Globals.UnlockGame succeeds.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lumberjack;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        /// <summary>
        /// Position where the right-hand selector marker is drawn; Update moves it toward
        /// m_NodeTargetRightPosition.
        /// </summary>
        Vector2 m_NodeRightPosition;
        Vector2 m_NodeTargetRightPosition;

        /// <summary>
        /// Left-hand counterpart of the right marker pair, eased the same way.
        /// </summary>
        Vector2 m_NodeLeftPosition;
        Vector2 m_NodeTargetLeftPosition;

        /// <summary>
        /// Set in the constructor so that the first layout pass puts the markers straight onto
        /// their targets instead of letting them slide in from the zero vector.
        /// </summary>
        bool m_FirstEntryUpdate;

        /// <summary>
        /// Kept as a field, unlike the other entries, but it is added to MenuEntries only in trial
        /// mode.
        /// </summary>
        MenuEntry unlockGameMenuEntry;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen() : base("Paused")
        {
            // Create our menu entries.
            unlockGameMenuEntry = new MenuEntry("UNLOCK FULL GAME");
            MenuEntry resumeGameMenuEntry = new MenuEntry("RESUME");
            MenuEntry optionsMenuEntry = new MenuEntry("OPTIONS");
            MenuEntry quitGameMenuEntry = new MenuEntry("QUIT");

            // Hook up menu event handlers.
            unlockGameMenuEntry.Selected += UnlockGameMenuEntrySelected;
            // Resume is wired straight to OnCancel, so choosing it acts as a cancel of this menu.
            resumeGameMenuEntry.Selected += OnCancel;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            // In trial mode the unlock entry takes index 0 and selectedEntry is set to 1 so the
            // cursor starts on RESUME; otherwise RESUME is index 0.
            if (Globals.TRIAL)
            {
                MenuEntries.Add(unlockGameMenuEntry);
                selectedEntry = 1;
            }

            // Add entries to the menu.
            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);

            m_FirstEntryUpdate = true;
        }

        protected override void UpdateMenuEntryLocations()
        {
            // Squaring eases the slide: a transition position of 0.5 gives 0.25, so entries move
            // slowly near rest and faster further out.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // Entries stack downward from y = 260, each centred horizontally on the screen.
            Vector2 position = new Vector2(0.0f, 260.0f);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                position.X = Globals.SCREEN_WIDTH * 0.5f;

                // The offset is applied to the running Y, so it accumulates per entry and the list
                // fans out. With an offset of 0.25 while transitioning on, entry 0 moves up 64 and
                // entry 1 moves up 128 from where it would rest.
                if (ScreenState == ScreenState.TransitionOn)
                {
                    position.Y -= transitionOffset * 256;
                }
                else
                {
                    position.Y += transitionOffset * 512;
                }

                menuEntry.Position = position;

                // The next entry starts 1.5 entry heights below this one.
                position.Y += menuEntry.GetHeight(this, true) * 1.5f;
            }

            // Markers sit 48 pixels beyond each side of the selected entry's half-width and 8
            // pixels above it. A 200-wide entry at (640, 260) gives targets (788, 252) and (492,
            // 252). The range check skips this when no valid entry is selected.
            if (selectedEntry > -1 && selectedEntry < menuEntries.Count)
            {
                m_NodeTargetRightPosition = menuEntries[selectedEntry].Position + new Vector2(48 + menuEntries[selectedEntry].GetWidth(this, true) * 0.5f, -8);
                m_NodeTargetLeftPosition = menuEntries[selectedEntry].Position - new Vector2(48 + menuEntries[selectedEntry].GetWidth(this, true) * 0.5f, 8);
            }
            // On the first layout only, the targets are copied into the drawn positions so the
            // markers appear in place.
            if (m_FirstEntryUpdate)
            {
                m_FirstEntryUpdate = false;

                if (selectedEntry > -1 && selectedEntry < menuEntries.Count)
                {
                    m_NodeTargetRightPosition = menuEntries[selectedEntry].Position + new Vector2(48 + menuEntries[selectedEntry].GetWidth(this, true) * 0.5f, -8);
                    m_NodeTargetLeftPosition = menuEntries[selectedEntry].Position - new Vector2(48 + menuEntries[selectedEntry].GetWidth(this, true) * 0.5f, 8);
                }
                m_NodeRightPosition = m_NodeTargetRightPosition;
                m_NodeLeftPosition = m_NodeTargetLeftPosition;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Each frame moves the markers 20% of the remaining distance, so a 100-pixel gap
            // becomes 80 and then 64. The rate is per frame and is not scaled by elapsed time.
            m_NodeLeftPosition.X = MathHelper.Lerp(m_NodeLeftPosition.X, m_NodeTargetLeftPosition.X, 0.2f);
            m_NodeLeftPosition.Y = MathHelper.Lerp(m_NodeLeftPosition.Y, m_NodeTargetLeftPosition.Y, 0.2f);
            m_NodeRightPosition.X = MathHelper.Lerp(m_NodeRightPosition.X, m_NodeTargetRightPosition.X, 0.2f);
            m_NodeRightPosition.Y = MathHelper.Lerp(m_NodeRightPosition.Y, m_NodeTargetRightPosition.Y, 0.2f);

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the pause menu screen. This darkens down the gameplay screen
        /// that is underneath us, and then draws the menu entries.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Layout runs here in Draw, so the targets that Update eases toward come from the
            // latest draw.
            UpdateMenuEntryLocations();

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // The game scene is drawn first so the overlay and menu composite on top of it.
            ScreenManager.SceneManager.Draw(spriteBatch, gameTime, false);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
            // An alpha of 128 out of 255 darkens the scene underneath by about half.
            spriteBatch.Draw(ScreenManager.BlankTexture, Globals.SCREEN_RECT, new Color(0, 0, 0, 128));
            spriteBatch.Draw(ScreenManager.SelectTexture, m_NodeLeftPosition, null, Color.White, 0, new Vector2(8, 8), 2.0f, SpriteEffects.None, 0);
            spriteBatch.Draw(ScreenManager.SelectTexture, m_NodeRightPosition, null, Color.White, 0, new Vector2(8, 8), 2.0f, SpriteEffects.None, 0);

            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                // An entry is highlighted only while IsActive is true.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, isSelected, gameTime);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Quitting needs confirmation: the box is pushed on top of this screen, and only its
            // Accepted event carries the quit on.
            const string message = "Are you sure you want to quit?";

            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(message);

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);

        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This uses the loading screen to
        /// transition from the game back to the main menu screen.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Loads the background and main menu screens for the player who accepted the box.
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex,
                               new BackgroundScreen(),
                               new MainMenuScreen());
        }

        /// <summary>
        /// Event handler for when the user selects the Options menu entry.
        /// </summary>
        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Options opens on top of this screen for the player who selected it.
            ScreenManager.AddScreen(new OptionsMenuScreen(), e.PlayerIndex);
        }

        void UnlockGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The main menu is reloaded only when the unlock succeeds; a false result leaves the
            // pause menu as it was. This load uses ControllingPlayer rather than e.PlayerIndex.
            if (Globals.UnlockGame(e.PlayerIndex))
            {
                LoadingScreen.Load(ScreenManager, false, ControllingPlayer,
                   new MainMenuScreen());
            }
        }
    }
}
