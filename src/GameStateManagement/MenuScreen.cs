#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lumberjack;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can move up and down to
    /// select an entry, or point at one with the mouse under PC controls, and choose it or cancel
    /// to back out of the screen.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        protected List<MenuEntry> menuEntries = new List<MenuEntry>();
        protected int selectedEntry = 0;
        string menuTitle;

        #endregion

        #region Properties

        /// <summary>
        /// Derived classes add their entries here; the order is the order they are drawn and
        /// stepped through.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        #endregion

        #region Initialization

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Moves the selection with the keys, the pad or the mouse, and chooses or cancels it.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            int entryUnderMouse = -1;

            if (Globals.PC_CONTROLS)
            {
                entryUnderMouse = EntryAt(input.MousePosition());

                // Only a moving mouse takes the selection, so a resting pointer does not undo the
                // keys.
                if (entryUnderMouse != -1 && input.MouseDelta() != Vector2.Zero)
                    selectedEntry = entryUnderMouse;
            }

            if (input.IsMenuUp(ControllingPlayer) && menuEntries.Count > 0)
            {
                selectedEntry--;

                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            if (input.IsMenuDown(ControllingPlayer) && menuEntries.Count > 0)
            {
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // A click chooses only the entry it lands on.
                bool clickedBesideEntries = Globals.PC_CONTROLS && input.IsLeftClick() && entryUnderMouse == -1;

                if (!clickedBesideEntries && selectedEntry >= 0 && selectedEntry < menuEntries.Count)
                    OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// The entry whose drawn box holds the point, or -1. Entries are drawn centred on their
        /// position, as MenuEntry.Draw does.
        /// </summary>
        int EntryAt(Vector2 point)
        {
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry entry = menuEntries[i];
                int width = entry.GetWidth(this, true);
                int height = entry.GetHeight(this, true);

                Rectangle box = new Rectangle((int)(entry.Position.X - width * 0.5f), (int)(entry.Position.Y - height * 0.5f), width, height);

                if (box.Contains((int)point.X, (int)point.Y))
                    return i;
            }

            return -1;
        }

        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }

        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// Lets an entry's Selected event back out of the screen, as a Back or Exit entry does.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Stacks the entries down the middle of the screen, sliding them in and out with the
        /// transition.
        /// </summary>
        protected virtual void UpdateMenuEntryLocations()
        {
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            Vector2 position = new Vector2(Globals.SCREEN_WIDTH * 0.5f, 300.0f);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                if (ScreenState == ScreenState.TransitionOn)
                    position.X = Globals.SCREEN_WIDTH * 0.5f - transitionOffset * 256;
                else
                    position.X = Globals.SCREEN_WIDTH * 0.5f + transitionOffset * 512;

                menuEntries[i].Position = position;

                position.Y += menuEntries[i].GetHeight(this, true) * 1.5f;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        /// <summary>
        /// Draws the title and the entries over whatever is below.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            UpdateMenuEntryLocations();

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            spriteBatch.Begin();

            for (int i = 0; i < menuEntries.Count; i++)
            {
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Draw(this, isSelected, gameTime);
            }

            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            Vector2 titlePosition = new Vector2(Globals.SCREEN_WIDTH * 0.5f, 160 - transitionOffset * 100);
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;

            spriteBatch.DrawString(font, menuTitle, titlePosition, Color.White * TransitionAlpha, 0,
                                   titleOrigin, 1.0f, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        #endregion
    }
}
