/*
 * A modal Yes/No popup that darkens the screens behind it, draws a white panel with the message
 * and two labels, and raises Accepted or Cancelled before calling ExitScreen. In PC mode the mouse
 * drives it: CheckMouseOnMenuEntries hit-tests the two entries each input pass, and a left click
 * on one decides. Otherwise the menu select and cancel inputs decide, and the chosen label loses
 * its raised offset. Draw writes the entries' positions every frame, and the mouse hit test in the
 * next input pass reads them, so hover detection depends on Draw having run at least once.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Text shown in the panel; when usage text is requested it carries two extra lines, which
        /// makes the measured panel taller.
        /// </summary>
        string message;

        /// <summary>
        /// Holds Yes then No, so index 0 always means accept and index 1 cancel, both in
        /// HandleInput and in the mouse hit test.
        /// </summary>
        protected System.Collections.Generic.List<MenuEntry> menuEntries = new System.Collections.Generic.List<MenuEntry>();
        /// <summary>
        /// The black Yes and No labels are drawn this far above their gray copies to look raised; a
        /// gamepad or keyboard choice sets the chosen one to zero so it sits on its gray copy while
        /// the popup fades out.
        /// </summary>
        Vector2 yesOffset = new Vector2(0, -4);
        Vector2 noOffset = new Vector2(0, -4);

        /// <summary>
        /// Index of the entry under the mouse, or -1 for none; it is only set by the mouse hit test
        /// and is forced to -1 every pass in non-PC mode.
        /// </summary>
        int selectedEntry;
        #endregion

        #region Events

        /// <summary>
        /// Each event is raised before ExitScreen is called, so handlers see the popup before it
        /// begins closing.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        #region Initialization

        public MessageBoxScreen(string message)
            : this(message, false)
        { }

        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message, bool includeUsageText)
        {
            if (includeUsageText)
            {
                // Usage lines are appended after a newline, so MeasureString in Draw counts them
                // and the panel grows to fit.
                this.message = message + "\n" + "A button, Space, Enter = ok" + "\n" +
                         "B button, Esc = cancel";
            }
            else
            {
                this.message = message;
            }

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
            // The entries are never drawn as menu entries; Draw writes the labels itself and only
            // the entries' positions and sizes are used, for mouse hit testing.
            MenuEntry yes = new MenuEntry("Yes");
            MenuEntry no = new MenuEntry("No");
            yes.Color = Color.Black;
            no.Color = Color.Black;
            menuEntries.Add(yes);
            menuEntries.Add(no);
        }
        #endregion
        #region Handle Input

        /// <summary>
        /// Nothing to load: Draw uses the font, blank texture and button textures held by
        /// ScreenManager.
        /// </summary>
        public override void LoadContent()
        {

        }


        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            if (Lumberjack.Globals.PC_CONTROLS)
            {
                // Recomputed every pass so a click only counts when it lands on an entry; a click
                // elsewhere leaves the popup open.
                CheckMouseOnMenuEntries(input);
                if (input.IsLeftClick())
                {
                    if (selectedEntry == 0)
                    {
                        // Mouse input has no controller, so PlayerIndex.One is reported to
                        // handlers.
                        if (Accepted != null)
                            Accepted(this, new PlayerIndexEventArgs(PlayerIndex.One));
                        ExitScreen();
                    }
                    else if (selectedEntry == 1)
                    {
                        if (Cancelled != null)
                            Cancelled(this, new PlayerIndexEventArgs(PlayerIndex.One));
                        ExitScreen();
                    }
                }
            }
            else
            {
                // No hover highlight in this mode, so Draw shows both labels at normal size.
                selectedEntry = -1;

                PlayerIndex playerIndex;

                // We pass in our ControllingPlayer, which may either be null (to
                // accept input from any player) or a specific index. If we pass a null
                // controlling player, the InputState helper returns to us which player
                // actually provided the input. We pass that through to our Accepted and
                // Cancelled events, so they can tell which player triggered them.
                if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
                {
                    if (Accepted != null)
                        Accepted(this, new PlayerIndexEventArgs(playerIndex));
                    yesOffset = Vector2.Zero;
                    ExitScreen();
                }
                else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
                {
                    if (Cancelled != null)
                        Cancelled(this, new PlayerIndexEventArgs(playerIndex));
                    noOffset = Vector2.Zero;
                    ExitScreen();
                }
            }

        }
        #endregion
        #region Draw


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            // Shrinks the message text to 85% of the font size; the panel is measured from the
            // scaled size.
            float scale = 0.85f;
            Vector2 viewportSize = new Vector2(Lumberjack.Globals.SCREEN_WIDTH, Lumberjack.Globals.SCREEN_HEIGHT);
            Vector2 textSize = base.ScreenManager.Font.MeasureString(message) * scale;
            // Centers the scaled text on the screen; the panel adds 32 pixels on each side, and
            // its height is twice the text height plus 64, leaving room under the text for the
            // Yes/No row.
            Vector2 textPosition = (viewportSize - textSize) / 2;
            // Center the message text in the viewport.

            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 32,
                                                          (int)textPosition.Y - 32,
                                                          (int)textSize.X + 64,
                                                          (int)textSize.Y * 2 + 64);

            Color color = Color.White * TransitionAlpha;
            SpriteBatch spriteBatch = base.ScreenManager.SpriteBatch;
            // Fade the popup alpha during transitions.

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointWrap, DepthStencilState.Default, RasterizerState.CullNone);
            // A gray copy of the panel 4 pixels lower acts as a drop shadow, then the white panel
            // is drawn over it.
            spriteBatch.Draw(this.ScreenManager.BlankTexture,
                new Rectangle(backgroundRectangle.X, backgroundRectangle.Y + 4, backgroundRectangle.Width, backgroundRectangle.Height), new Color(128, 128, 128) * TransitionAlpha);

           spriteBatch.Draw(this.ScreenManager.BlankTexture,
                backgroundRectangle, color);

           // Same shadow trick for the text: gray 4 pixels down, black at the real position on
           // top.
           spriteBatch.DrawString(base.ScreenManager.Font, message, textPosition + new Vector2(0, 4),
                new Color(128, 128, 128) * TransitionAlpha, 0, Vector2.Zero, scale, 0, 0);


           spriteBatch.DrawString(base.ScreenManager.Font, message, textPosition,
                Color.Black * TransitionAlpha, 0, Vector2.Zero, scale, 0, 0);

            // These positions are not used for drawing; they place the hit rectangles near the
            // drawn labels for CheckMouseOnMenuEntries.
            menuEntries[0].Position = new Vector2(backgroundRectangle.Center.X, backgroundRectangle.Center.Y) + new Vector2(-145, 35);
            menuEntries[1].Position = new Vector2(backgroundRectangle.Center.X, backgroundRectangle.Center.Y) + new Vector2(117, 35);
                    
            if (!Lumberjack.Globals.PC_CONTROLS)
            {
                    // Button icons use origin (16, 16) so they are centered on their point at 1.65
                    // times size, just left of each label.
                    spriteBatch.Draw(base.ScreenManager.AButton, new Vector2(backgroundRectangle.Center.X, backgroundRectangle.Center.Y) + new Vector2(-198, 32), null, Color.White * TransitionAlpha, 0f, new Vector2(16, 16), 1.65f, 0, 0.0f);
                    spriteBatch.Draw(base.ScreenManager.BButton, new Vector2(backgroundRectangle.Center.X, backgroundRectangle.Center.Y) + new Vector2(50, 32), null, Color.White * TransitionAlpha, 0f, new Vector2(16, 16), 1.65f, 0, 0.0f);
            }


            float scaleYes = 1;
            float scaleNo = 1;

            // The label under the mouse is drawn 25% larger as a hover highlight.
            if (Lumberjack.Globals.PC_CONTROLS)
            {
                if (selectedEntry == 0)
                {
                    scaleYes = 1.25f;
                }
                else if (selectedEntry == 1)
                {
                    scaleNo = 1.25f;
                }
            }

            // Gray copy at the base position, then black copy shifted by yesOffset; with the
            // default (0, -4) the black text floats 4 pixels above its shadow.
            spriteBatch.DrawString(base.ScreenManager.Font, "Yes", new Vector2(backgroundRectangle.Center.X, backgroundRectangle.Center.Y) + new Vector2(-160, 22), new Color(128, 128, 128) * TransitionAlpha, 0, Vector2.Zero, .75f * scaleYes, 0, 0);
            spriteBatch.DrawString(base.ScreenManager.Font, "Yes", new Vector2(backgroundRectangle.Center.X, backgroundRectangle.Center.Y) + new Vector2(-160, 22) + yesOffset, Color.Black * TransitionAlpha, 0, Vector2.Zero, .75f * scaleYes, 0, 0);

            spriteBatch.DrawString(base.ScreenManager.Font, "No", new Vector2(backgroundRectangle.Center.X, backgroundRectangle.Center.Y) + new Vector2(92, 22), new Color(128, 128, 128) * TransitionAlpha, 0, Vector2.Zero, .75f * scaleNo, 0, 0);
            spriteBatch.DrawString(base.ScreenManager.Font, "No", new Vector2(backgroundRectangle.Center.X, backgroundRectangle.Center.Y) + new Vector2(92, 22) + noOffset, Color.Black * TransitionAlpha, 0, Vector2.Zero, .75f * scaleNo, 0, 0);
            spriteBatch.End();
                
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Sets selectedEntry from the mouse, leaving -1 when the pointer is over neither entry.
        /// </summary>
        private void CheckMouseOnMenuEntries(InputState input)
        {
            selectedEntry = -1;

            for (int i = 0; i < menuEntries.Count; ++i)
            {
                int height = menuEntries[i].GetHeight(ScreenManager.GetScreens()[0], true);
                int width = menuEntries[i].GetWidth(ScreenManager.GetScreens()[0], true);

                // The rectangle's left edge is at Position.X and it is vertically centered on
                // Position.Y, using the entry's own reported size.
                Rectangle r = new Rectangle((int)menuEntries[i].Position.X, (int)(menuEntries[i].Position.Y - height * 0.5f), width, height);

                if (r.Contains((int)input.MousePosition().X, (int)input.MousePosition().Y))
                {
                    // No break: if rectangles overlapped, the later entry would win.
                    selectedEntry = i;
                }
            }
        }

        #endregion

        
    }
}
