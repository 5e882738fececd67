#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    class MenuEntry
    {
        #region Fields

        /// <summary>
        /// The text rendered for this entry.
        /// </summary>
        string text;

        /// <summary>
        /// Tracks a fading selection effect on the entry.
        /// </summary>
        /// <remarks>
        /// The entries transition out of the selection effect when they are deselected.
        /// </remarks>
        float selectionFade;

        /// <summary>
        /// The position at which the entry is drawn. This is set by the MenuScreen
        /// each frame in Update.
        /// </summary>
        Vector2 position;

        /// <summary>
        /// Colour used only while the entry is selected. When it is white, the selected entry gets
        /// the red, green and blue split effect instead.
        /// </summary>
        Color color;

        #endregion

        #region Properties


        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }


        /// <summary>
        /// Gets or sets the position at which to draw this menu entry.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Multiplies the drawn size on top of the selection growth of up to 5 percent.
        /// </summary>
        float scale = 1.0f;

        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }
        #endregion

        #region Initialization
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }


        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.text = text;
            this.color = Color.White;
        }
        #endregion

        #region Events
        float overrideHeight;

        public float OverrideHeight
        {
            get { return overrideHeight; }
            set { overrideHeight = value; }
        }

        float overrideWidth;

        public float OverrideWidth
        {
            get { return overrideWidth; }
            set { overrideWidth = value; }
        }
        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;


        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }


        #endregion

        #region Update and Draw



        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // when the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            // At 4 per second, a full fade in either direction takes 0.25 seconds; the value is
            // clamped to the range 0 to 1.
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }


        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(GameScreen screen, bool isSelected, GameTime gameTime)
        {
            // Draw text, centered on the middle of each line.
            if (isSelected == false)
            {
                Color color = Color.White;

                float pulsate = 0.0f;

                // An unselected entry may still be fading out, so its size keeps shrinking back
                // from the selected size.
                float scale = 1 + pulsate + 0.05f * selectionFade;
                scale *= this.scale;

                // Modify the alpha to fade text out during transitions.
                color *= screen.TransitionAlpha;

                // Draw text, centered on the middle of each line.
                ScreenManager screenManager = screen.ScreenManager;
                SpriteBatch spriteBatch = screenManager.SpriteBatch;
                SpriteFont font = screenManager.Font;

                // The origin is the centre of the text line, so position marks the middle of the
                // entry.
                Vector2 origin = new Vector2(font.MeasureString(text).X * 0.5f, font.LineSpacing / 2);

                spriteBatch.DrawString(font, text, position, color,
                    0, origin, scale, SpriteEffects.None, 0);
            }
            else
            {
                Color color = this.color;
                float pulsate = 0.0f;
                float scale = 1 + pulsate + 0.05f * selectionFade;
                scale *= this.scale;

                // Modify the alpha to fade text out during transitions.
                color *= screen.TransitionAlpha;

                // Draw text, centered on the middle of each line.
                ScreenManager screenManager = screen.ScreenManager;
                SpriteBatch spriteBatch = screenManager.SpriteBatch;
                SpriteFont font = screenManager.Font;

                Vector2 origin = new Vector2(font.MeasureString(text).X * 0.5f, font.LineSpacing / 2);

                // A white entry is drawn as "Red", "Green" and "Blue" copies using Add.
                if (this.color == Color.White)
                {
                    // Restart spritebatch to use a different blend mode
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);

                    // Draw
                    float distance = 4;
                    spriteBatch.DrawString(font, text, position + new Vector2(-(distance), 0), Color.Red * screen.TransitionAlpha,
                        0, origin, scale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, text, position + new Vector2(0, 0), Color.Lime * screen.TransitionAlpha,
                        0, origin, scale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, text, position + new Vector2((distance), 0), Color.Blue * screen.TransitionAlpha,
                        0, origin, scale, SpriteEffects.None, 0);

                    // Restart spritebatch to use default mode
                    spriteBatch.End();
                    spriteBatch.Begin();
                    return;
                }

                spriteBatch.DrawString(font, text, position, color,
                    0, origin, scale, SpriteEffects.None, 0);
            }
        }
        #endregion

        #region Layout
        /// <summary>
        /// The override is used only when it is non-zero and the caller asks for it; otherwise the
        /// font's line spacing is returned.
        /// </summary>
        public virtual int GetHeight(GameScreen screen, bool useOverrideHeight)
        {
            if (overrideHeight != 0.0f)
            {
                if (useOverrideHeight)
                {
                    return (int)this.overrideHeight;
                }
            }
            ScreenManager screenManager = screen.ScreenManager;
            SpriteFont font = screenManager.Font;
            return font.LineSpacing;
        }

        /// <summary>
        /// As with GetHeight, a zero override width falls back to the measured width of the text.
        /// </summary>
        public virtual int GetWidth(GameScreen screen, bool useOverrideWidth)
        {
            if (overrideWidth != 0.0f)
            {
                if (useOverrideWidth)
                {
                    return (int)this.overrideWidth;
                }
            }
            ScreenManager screenManager = screen.ScreenManager;
            SpriteFont font = screenManager.Font;
            return (int)font.MeasureString(this.Text).X;
        }
        #endregion
    }
}
