/*
 * Presents an options menu over the game scene, where the player sets sound volume, music volume
 * and, with pad controls, rumble. All three values live in static fields of Globals. The
 * constructor builds the entries. UpdateMenuEntryLocations lays them out and aims a selector
 * marker at the highlighted one, Update eases the marker toward that target, and Draw redoes the
 * layout every frame before drawing. HandleInput changes the values directly, by mouse position on
 * PC or by left/right steps on a pad, and OnCancel writes them to the save file on the way out.
 * The code addresses entries by index, so entry 0 must stay sound, 1 music and 2 rumble.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Lumberjack;


namespace GameStateManagement
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    internal class OptionsMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// Kept as fields so SetMenuEntryText can relabel them; the rumble entry is created even
        /// when it never gets added to the menu.
        /// </summary>
        MenuEntry soundVolumeEntry;
        MenuEntry musicVolumeEntry;
        MenuEntry rumbleEntry;

        /// <summary>
        /// True until the first layout pass, which snaps the marker straight onto its target
        /// instead of letting it glide in from the origin.
        /// </summary>
        bool m_FirstEntryUpdate;
        /// <summary>
        /// m_NodePosition is where the selector marker is drawn; m_NodeTargetPosition is where it
        /// is heading, recomputed from the selected entry on each layout pass.
        /// </summary>
        Vector2 m_NodePosition;
        Vector2 m_NodeTargetPosition;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsMenuScreen()
            : base("Options")
        {
            // Create our menu entries.
            soundVolumeEntry = new MenuEntry(string.Empty);
            musicVolumeEntry = new MenuEntry(string.Empty);
            rumbleEntry = new MenuEntry(string.Empty);

            // Labels are fixed strings; the current values are drawn beside them by
            // DrawOptionsBars rather than put into the text.
            SetMenuEntryText();

            MenuEntry backMenuEntry = new MenuEntry("Back");

            // Hook up menu event handlers.
            soundVolumeEntry.Selected += SoundMenuEntrySelected;
            musicVolumeEntry.Selected += MusicMenuEntrySelected;
            rumbleEntry.Selected += RumbleMenuEntrySelected;

            backMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(soundVolumeEntry);
            MenuEntries.Add(musicVolumeEntry);
            // With PC controls the rumble entry is left out, so Back becomes entry 2.
            // DrawOptionsBars returns before touching entry 2 in that case, and HandleInput
            // handles case 2 only for pad input.
            if (!Globals.PC_CONTROLS)
            {
                MenuEntries.Add(rumbleEntry);
            }
            MenuEntries.Add(backMenuEntry);

            soundVolumeEntry.OverrideWidth = 780;
            musicVolumeEntry.OverrideWidth = 780;
            rumbleEntry.OverrideWidth = 780;

            // Consumed by the first UpdateMenuEntryLocations call.
            m_FirstEntryUpdate = true;
        }

        /// <summary>
        /// Fills in the latest values for the options screen menu text.
        /// </summary>
        void SetMenuEntryText()
        {
            soundVolumeEntry.Text = "Sound";
            musicVolumeEntry.Text = "Music";
            rumbleEntry.Text = "Rumble ";
        }


        /// <summary>
        /// Stacks the entries down a column at a fixed X and slides them during transitions. The
        /// offset is applied to the running Y, not per entry, so each entry moves one step further
        /// than the one above it. With TransitionPosition 0.5 the offset is 0.25, so while
        /// transitioning on the first entry rises 64 pixels, the second 128 and the third 192, on
        /// top of the normal spacing.
        /// </summary>
        protected override void UpdateMenuEntryLocations()
        {
            // Squaring shrinks small positions more than large ones: 0.5 becomes 0.25, 0.1 becomes
            // 0.01.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            Vector2 position = new Vector2(0, 360);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                var menuEntry = menuEntries[i];

                // With the default 1280-pixel width this is 656 for every entry.
                position.X = Globals.SCREEN_WIDTH - 624;

                // Entries are pulled up while transitioning on; in any other state they are pushed
                // down, by twice as much per step.
                if (ScreenState == ScreenState.TransitionOn)
                    position.Y -= transitionOffset * 256;
                else
                    position.Y += transitionOffset * 512;

                menuEntry.Position = position;

                // Spacing between rows is one and a half times the entry's height as reported by
                // GetHeight.
                position.Y += menuEntry.GetHeight(this, true) * 1.5f;

                // Every entry but the last (Back) is drawn at 0.75 scale; the last keeps whatever
                // scale it already has.
                if (i != menuEntries.Count - 1)
                    menuEntry.Scale = 0.75f;
            }

            // The target sits left of the selected entry by half its scaled width plus 48 pixels,
            // and 8 pixels above it. For example, a 200-pixel-wide entry at 0.75 scale gives a
            // horizontal offset of 75 + 48 = 123.
            if (selectedEntry != -1)
            {
                m_NodeTargetPosition = menuEntries[selectedEntry].Position - new Vector2(menuEntries[selectedEntry].Scale * (menuEntries[selectedEntry].GetWidth(this, false) * 0.5f) + 48, 8);
            }


                 // Only on the first pass is the marker placed exactly on the target, so it
                 // already sits beside the entry when the screen opens.
                 if (m_FirstEntryUpdate)
                 {
                     m_FirstEntryUpdate = false;
                     m_NodeTargetPosition = menuEntries[selectedEntry].Position - new Vector2(menuEntries[selectedEntry].Scale * (menuEntries[selectedEntry].GetWidth(this, false) * 0.5f) + 48, 8);
                     m_NodePosition = m_NodeTargetPosition;
                 }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Switches to menu music while this screen is uncovered and not exiting, then eases the
        /// marker before the base update runs.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (!IsExiting && !coveredByOtherScreen)
                Audio.SetState(Lumberjack.MusicState.MenuMusic);


            // Moves the marker a fifth of the remaining distance each update, so it slows as it
            // arrives: a 100-pixel gap becomes 80, then 64, then 51.2.
            m_NodePosition.X = MathHelper.Lerp(m_NodePosition.X, m_NodeTargetPosition.X, 0.2f);
            m_NodePosition.Y = MathHelper.Lerp(m_NodePosition.Y, m_NodeTargetPosition.Y, 0.2f);

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        public override void Draw(GameTime gameTime)
        {
            // Layout is rebuilt on every draw, so positions follow the current transition and
            // selection.
            UpdateMenuEntryLocations();
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;

            // The game scene is drawn first as a backdrop, then covered with a black rectangle at
            // alpha 128 of 255, so the menu stands out above a dimmed scene.
            ScreenManager.SceneManager.Draw(spriteBatch, gameTime, false);

            // Point sampling keeps the marker texture sharp when it is drawn at twice its size.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);

            spriteBatch.Draw(ScreenManager.BlankTexture, Globals.SCREEN_RECT, new Color(0, 0, 0, 128));

            // Origin (8,8) is the texture point placed at m_NodePosition, and the texture is
            // scaled by 2.
            if(selectedEntry != -1)
                spriteBatch.Draw(this.ScreenManager.SelectTexture, m_NodePosition, null, Color.White, 0, new Vector2(8), 2, SpriteEffects.None, 0);

            DrawOptionsBars();


            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];


                // An entry is drawn highlighted only while IsActive is true.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, isSelected, gameTime);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Draws two rows of 20 bars, for sound and music, and for pad controls an On/Off label for
        /// rumble. Bar i is lit when i/20 is below the volume: 0.5 lights bars 0 to 9, 0 lights
        /// none and 1 lights all 20.
        /// </summary>
        private void DrawOptionsBars()
        {
            for (int i = 0; i < 20; ++i)
            {
                Color c = (i / 20.0f < Globals.SOUND_VOLUME) ? Color.White : new Color(64, 64, 64);

                // Each bar is 6 pixels wide and 32 tall, 15 pixels from the next, starting 100
                // pixels right of the entry and 14 above it. The last bar ends at 100 + 15 × 19 +
                // 6 = 391, a 291-pixel span that HandleInput uses to turn mouse X into a volume.
                this.ScreenManager.SpriteBatch.Draw(ScreenManager.BlankTexture, new Rectangle((int)menuEntries[0].Position.X + 100 + 15 * i, (int)menuEntries[0].Position.Y - 14, 6, 32), c);
            }


            for (int i = 0; i < 20; ++i)
            {
                Color c = (i / 20.0f < Globals.MUSIC_VOLUME) ? Color.White : new Color(64, 64, 64);

                this.ScreenManager.SpriteBatch.Draw(ScreenManager.BlankTexture, new Rectangle((int)menuEntries[1].Position.X + 100 + 15 * i, (int)menuEntries[1].Position.Y - 14, 6, 32), c);
            }

            // Without pad controls the menu has no rumble entry and menuEntries[2] is Back, so
            // nothing more is drawn.
            if (Globals.PC_CONTROLS)
                return;

            Vector2 msgDrawPos;

            // The current state is drawn white and the other one dark grey; the slash stays white
            // either way.
            if (Globals.RUMBLE_ACTIVE)
            {
                msgDrawPos = menuEntries[2].Position + new Vector2(120, -14);

                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "On", msgDrawPos, Color.White, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "/", msgDrawPos + new Vector2(72, 0), Color.White, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "Off", msgDrawPos + new Vector2(97, 0), new Color(64, 64, 64), 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
            }
            else
            {
                msgDrawPos = menuEntries[2].Position + new Vector2(120, -14);

                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "On", msgDrawPos, new Color(64, 64, 64), 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "/", msgDrawPos + new Vector2(72, 0), Color.White, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "Off", msgDrawPos + new Vector2(97, 0), Color.White, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
            }
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Adjusts volume and rumble settings from the menu input.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // On PC a click on a volume row sets the level from the mouse X across the 291-pixel
            // bar span. A click 145.5 pixels past the start of the first bar gives 0.5, and the
            // result is clamped to 0..1, so a click left of the bars gives 0.
            if(Globals.PC_CONTROLS)
            {
                PlayerIndex playerIndex;

                if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
                {
                    switch (selectedEntry)
                    {
                        case 0:
                            Globals.SOUND_VOLUME = (input.MousePosition().X - (menuEntries[0].Position.X + 100)) / 291;

                            Globals.SOUND_VOLUME = Math.Min(1, Math.Max(0, Globals.SOUND_VOLUME));

                            // The sound effect plays only for sound volume, after the new level is
                            // set.
                            Audio.PlaySound("hit_flesh");
                            break;
                        case 1:
                            Globals.MUSIC_VOLUME = (input.MousePosition().X - (menuEntries[1].Position.X + 100)) / 291;

                            Globals.MUSIC_VOLUME = Math.Min(1, Math.Max(0, Globals.MUSIC_VOLUME));
                            break;
                    }
                }
            }

            // Pad left and right step a volume by 0.1 with clamping, or flip rumble. Every rumble
            // change also queues a MenuRumble event for the controlling player.
            if (!Globals.PC_CONTROLS && input.IsMenuLeft(ControllingPlayer))
            {
                switch (selectedEntry)
                {
                    case 0:
                        Globals.SOUND_VOLUME -= 0.1f;
                        Globals.SOUND_VOLUME = Math.Max(0, Globals.SOUND_VOLUME);

                        Audio.PlaySound("hit_flesh");
                        break;
                    case 1:
                        Globals.MUSIC_VOLUME -= 0.1f;
                        Globals.MUSIC_VOLUME = Math.Max(0, Globals.MUSIC_VOLUME);
                        break;
                    case 2:
                        Globals.RUMBLE_ACTIVE = !Globals.RUMBLE_ACTIVE;
                        Lumberjack.RumbleManager.AddRumbleEvent("MenuRumble",
                                                                new Lumberjack.RumbleEvent(0.5f,
                                                                                            0.5f,
                                                                                            0.0f,
                                                                                            0.0f,
                                                                                            0.1f,
                                                                                            (PlayerIndex)ControllingPlayer));
                        break;
                }
            }

            // Mirrors the left branch; on the rumble row both directions simply toggle.
            if (!Globals.PC_CONTROLS && input.IsMenuRight(ControllingPlayer))
            {
                switch (selectedEntry)
                {
                    case 0:
                        Globals.SOUND_VOLUME += 0.1f;
                        Globals.SOUND_VOLUME = Math.Min(1, Globals.SOUND_VOLUME);

                        Audio.PlaySound("hit_flesh");
                        break;
                    case 1:
                        Globals.MUSIC_VOLUME += 0.1f;
                        Globals.MUSIC_VOLUME = Math.Min(1, Globals.MUSIC_VOLUME);
                        break;
                    case 2:
                        Globals.RUMBLE_ACTIVE = !Globals.RUMBLE_ACTIVE;
                        Lumberjack.RumbleManager.AddRumbleEvent("MenuRumble",
                                                                new Lumberjack.RumbleEvent(0.5f,
                                                                                            0.5f,
                                                                                            0.0f,
                                                                                            0.0f,
                                                                                            0.1f,
                                                                                            (PlayerIndex)ControllingPlayer));
                        break;
                }
            }

            // Let the base Screen handle any inherited button presses.
            base.HandleInput(input, gameTime);
        }

        /// <summary>
        /// Selecting sound or music only reapplies the fixed labels; their values change through
        /// HandleInput.
        /// </summary>
        void SoundMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            SetMenuEntryText();
        }
        void MusicMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            SetMenuEntryText();
        }
        /// <summary>
        /// Selecting the rumble row toggles it and queues the same MenuRumble event that left and
        /// right do.
        /// </summary>
        void RumbleMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Globals.RUMBLE_ACTIVE = !Globals.RUMBLE_ACTIVE;

            Lumberjack.RumbleManager.AddRumbleEvent("MenuRumble", 
                                                    new Lumberjack.RumbleEvent(0.5f, 
                                                                                0.5f, 
                                                                                0.0f, 
                                                                                0.0f, 
                                                                                0.1f, 
                                                                                (PlayerIndex)ControllingPlayer));

            SetMenuEntryText();
        }

        /// <summary>
        /// Sets the current save's level field back to 0.
        /// </summary>
        void ConfirmResetGameAccepted(object sender, PlayerIndexEventArgs e)
        {
            Globals.CurrentSave.level = 0;
        }
        /// <summary>
        /// Saves the settings before leaving the options screen.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Save the game
            Globals.SaveGame(Globals.CurrentSave);

            // Settings are written first: Globals.SaveGame copies the volumes and rumble flag into
            // CurrentSave before writing it. Its result is ignored, so the screen closes even when
            // nothing was saved.
            base.OnCancel(playerIndex);
        }
        #endregion
    }
}
