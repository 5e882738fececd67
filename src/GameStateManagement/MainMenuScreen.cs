/*
 * Builds the main menu entries, loads the logo and effect textures, and on every update adjusts
 * which entries are shown from the trial flag and the loaded save, retries loading the save until
 * it succeeds, and clears the scene manager once. Two selection markers beside the highlighted
 * entry ease toward targets that UpdateMenuEntryLocations computes; Draw calls that method before
 * rendering each frame. A timed shine sweeps across the logo and is followed by a rotating
 * sparkle, and TriggerSparkle restarts this cycle after a random delay. The selection handlers
 * push other screens, start a new game with intro story panels after an optional reset
 * confirmation, or exit, going through a sell screen in trial mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using Lumberjack;

namespace GameStateManagement
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        private ContentManager content;
        /// <summary>
        /// Set only once the scene manager has actually been cleared; while
        /// ScreenManager.SceneManager is null it stays false, so the clear is retried on later
        /// updates.
        /// </summary>
        bool m_SceneManagerCleared;
        /// <summary>
        /// True until the first UpdateMenuEntryLocations call, which snaps the markers onto their
        /// targets instead of sliding them from the origin.
        /// </summary>
        bool m_FirstEntryUpdate;

        /// <summary>
        /// Current and target positions of the two selection markers; each Update moves every
        /// current position 20% of the remaining distance toward its target.
        /// </summary>
        Vector2 m_NodeRightPosition;
        Vector2 m_NodeTargetRightPosition;
        Vector2 m_NodeLeftPosition;
        Vector2 m_NodeTargetLeftPosition;

        /// <summary>
        /// Kept as fields because Update inserts the continue entry and removes the unlock entry
        /// while the menu is running.
        /// </summary>
        MenuEntry continueGameMenuEntry;
        MenuEntry unlockGameMenuEntry;

        Texture2D logoTexture;
        Texture2D pelnozoLogo;

        Texture2D shine;
        Texture2D sparkle;

        /// <summary>
        /// Seconds until the next shine starts; it begins at 0.5 and TriggerSparkle later resets it
        /// from Globals.RandIntRange(6, 12).
        /// </summary>
        float shineCountdown;
        bool shineEffectTriggered;
        float shineSpeed;
        Vector2 shineTarget;
        Vector2 shinePosition;

        /// <summary>
        /// False while the shine is travelling and true once it passes its target; from then on the
        /// sparkle is updated and drawn instead of the shine.
        /// </summary>
        bool sparkleTriggered;
        Vector2 sparklePosition;
        /// <summary>
        /// Used both as the sparkle's rotation in radians and, multiplied by four, as its colour
        /// factor in Draw.
        /// </summary>
        float sparkleAngle;
        float sparkleAngleSpeed;
        /// <summary>
        /// Seconds accumulated since the sparkle began, fed to Math.Sin to swing the angle.
        /// </summary>
        float sparkleSine;

        bool loadedGameData;

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainMenuScreen()
            : base("Main Menu")
        {
            // Create our menu entries.
            unlockGameMenuEntry = new MenuEntry("Unlock full game");
            // The continue entry is created here but not added; Update inserts it at index 0 once
            // a non-trial save with a level above zero exists.
            continueGameMenuEntry = new MenuEntry("Continue");
            MenuEntry playGameMenuEntry = new MenuEntry("New Game");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            MenuEntry aboutMenuEntry = new MenuEntry("About");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            // Hook up menu event handlers.
            unlockGameMenuEntry.Selected += UnlockGameMenuEntrySelected;
            continueGameMenuEntry.Selected += ContinueGameMenuEntrySelected;
            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            aboutMenuEntry.Selected += AboutMenuEntrySelected;
            exitMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            if (Globals.TRIAL)
            {
                MenuEntries.Add(unlockGameMenuEntry);

                // In trial mode the unlock entry takes index 0, so starting the selection at 1
                // highlights New Game.
                selectedEntry = 1;
            }
            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(aboutMenuEntry);
            MenuEntries.Add(exitMenuEntry);

            m_SceneManagerCleared = false;
            m_FirstEntryUpdate = true;

            sparkleTriggered = false;
            // The first shine starts half a second after the menu appears.
            shineCountdown = 0.5f;
        }


        public override void LoadContent()
        {
            base.LoadContent();

            // Create our content manager to load content.
            content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Loaded through this screen's own content manager so that UnloadContent can release
            // exactly these textures.
            logoTexture = content.Load<Texture2D>("Textures/UI/logo");
            pelnozoLogo = content.Load<Texture2D>("Textures/pelnozo128");

            shine = content.Load<Texture2D>("Textures/shine");
            sparkle = content.Load<Texture2D>("Textures/sparkle");

            // The shine moves 15 pixels per update, regardless of elapsed time, from x 243 toward
            // x 977; TriggerSparkle replaces the target with 1000 for every later run.
            shinePosition = new Vector2(243.0f, 228.0f);
            shineTarget = new Vector2(977.0f, 228.0f);
            shineSpeed = 15.0f;

            sparkleAngleSpeed = 0.1f;
            sparklePosition = new Vector2(1035, 230);
        }


        public override void UnloadContent()
        {
            base.UnloadContent();

            content.Unload();
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (shineCountdown > 0.0f)
            {
                shineCountdown -= (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (shineCountdown <= 0.0f)
                {
                    // The effect restarts only when the sparkle angle is zero or below; otherwise
                    // the countdown is set to 0.01 so the check repeats on the next update.
                    // Because the angle is (sin + 0.1) * 0.25, this waits until sin drops to -0.1
                    // or lower. The angle starts at zero, so the first trigger happens at once.
                    if (sparkleAngle <= 0.0f)
                        TriggerSparkle();
                    else
                        shineCountdown = 0.01f;
                }
            }

            // The Contains check keeps this, which runs every frame, from inserting the continue
            // entry more than once; the null test covers updates before LoadGame has succeeded.
            if (!Globals.TRIAL && 
                Globals.CurrentSave != null && 
                Globals.CurrentSave.level > 0 && 
                !MenuEntries.Contains(continueGameMenuEntry))
            {
                MenuEntries.Insert(0, continueGameMenuEntry);
            }

            // Once the game is no longer in trial mode, the unlock entry is dropped from the live
            // menu.
            if (!Globals.TRIAL && 
                MenuEntries.Contains(unlockGameMenuEntry))
            {
                MenuEntries.Remove(unlockGameMenuEntry);
            }

            if (!loadedGameData)
            {
                // Retried on every update until LoadGame returns true, writing directly into
                // Globals.CurrentSave.
                if (Globals.LoadGame(out Globals.CurrentSave))
                {
                    loadedGameData = true;
                }
            }

            // clear the scene manager
            if (!m_SceneManagerCleared)
            {
                if (ScreenManager.SceneManager != null)
                {
                    m_SceneManagerCleared = true;

                    ScreenManager.SceneManager.Clear();
                }
            }

            // Easing example: a marker at x 100 with a target at 200 moves to 120, then 136, then
            // 148.8, and gets closer with each update without a fixed end time.
            float moveSpeed = 0.2f;

            m_NodeLeftPosition.X = MathHelper.Lerp(m_NodeLeftPosition.X, m_NodeTargetLeftPosition.X, moveSpeed);
            m_NodeLeftPosition.Y = MathHelper.Lerp(m_NodeLeftPosition.Y, m_NodeTargetLeftPosition.Y, moveSpeed);

            m_NodeRightPosition.X = MathHelper.Lerp(m_NodeRightPosition.X, m_NodeTargetRightPosition.X, moveSpeed);
            m_NodeRightPosition.Y = MathHelper.Lerp(m_NodeRightPosition.Y, m_NodeTargetRightPosition.Y, moveSpeed);

            // additional updates:

            if (shineEffectTriggered)
            {
                if (!sparkleTriggered)
                {
                    // update shine effect

                    Vector2 direction = shineTarget - shinePosition;
                    // Both points share y 228, so the direction normalises to (1, 0) and the shine
                    // steps straight right.
                    direction.Normalize();

                    shinePosition += direction * shineSpeed;

                    // From x 243 with 15-pixel steps, x passes the target of 1000 on the 51st
                    // update, at 1008.
                    if (shinePosition.X > shineTarget.X)
                    {
                        // reached target, end shine effect
                        sparkleTriggered = true;
                    }
                }
                else
                {
                    // update sparkle effect

                    sparkleSine += (float)gameTime.ElapsedGameTime.TotalSeconds;

                    // The angle swings between -0.225 and 0.275 radians as the sine runs.
                    sparkleAngle = (float)(Math.Sin(sparkleSine) + 0.1f) * 0.25f;
                    // C# remainder keeps the sign of the dividend, so this truncates toward zero
                    // to a multiple of 0.02, giving the rotation visible steps; for example, 0.275
                    // becomes 0.26 and -0.225 becomes -0.22.
                    sparkleAngle -= sparkleAngle % 0.02f;
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!IsExiting && !coveredByOtherScreen)
            {
                // Menu music is requested only while this screen is visible and not leaving.
                Audio.SetState(Lumberjack.MusicState.MenuMusic);
            }
        }


        protected override void UpdateMenuEntryLocations()
        {
            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2.0d);

            // Entries are centred horizontally and stacked downward from y 360.
            Vector2 position = new Vector2(0.0f, 360.0f);

            // update each menu entry's location in turn
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                position.X = Globals.SCREEN_WIDTH * 0.5f;
                // Squaring TransitionPosition gives the offset. The shift is applied to the
                // running position inside the loop, so it builds up: entry i moves by (i + 1)
                // times the offset times 256 upward while transitioning on, or times 640 downward
                // otherwise. At TransitionPosition 0.5 the offset is 0.25, so each entry sits 64
                // pixels higher than the one before while transitioning on.
                menuEntry.Scale = 0.75f;

                if (ScreenState == ScreenState.TransitionOn)
                    position.Y -= transitionOffset * 256.0f;
                else
                    position.Y += (transitionOffset * 640.0f);

                // set the entry's position
                menuEntry.Position = position;

                // move down for the next entry the size of this entry
                position.Y += menuEntry.GetHeight(this, true) * 1.50f;
            }

            // Markers sit 24 pixels beyond each horizontal edge of the selected entry and 4 pixels
            // above its centre; for an entry 200 wide, they are at plus and minus 124 in x and
            // minus 4 in y.
            if ((selectedEntry > -1) &&
                (selectedEntry < menuEntries.Count))
            {
                m_NodeTargetRightPosition = menuEntries[selectedEntry].Position +
                    new Vector2(24.0f + (menuEntries[selectedEntry].GetWidth(this, true) * 0.5f), -4.0f);

                m_NodeTargetLeftPosition = menuEntries[selectedEntry].Position -
                    new Vector2(24.0f + (menuEntries[selectedEntry].GetWidth(this, true) * 0.5f), 4.0f);
            }

            // On the first layout the current marker positions jump straight to their targets, so
            // the markers do not ease in from (0, 0).
            if (m_FirstEntryUpdate)
            {
                m_FirstEntryUpdate = false;

                if ((selectedEntry > -1) &&
                    (selectedEntry < menuEntries.Count))
                {
                    m_NodeTargetRightPosition = menuEntries[selectedEntry].Position +
                        new Vector2(24.0f + (menuEntries[selectedEntry].GetWidth(this, true) * 0.5f), -4.0f);

                    m_NodeTargetLeftPosition = menuEntries[selectedEntry].Position -
                        new Vector2(24.0f + (menuEntries[selectedEntry].GetWidth(this, true) * 0.5f), 4.0f);
                }

                m_NodeRightPosition = m_NodeTargetRightPosition;
                m_NodeLeftPosition = m_NodeTargetLeftPosition;
            }
        }


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Layout is recomputed here so that entry positions and marker targets match this
            // frame's transition state.
            UpdateMenuEntryLocations();

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // The scene is drawn before this screen's sprite batch begins, so the menu appears on
            // top of it.
            ScreenManager.SceneManager.Draw(spriteBatch, gameTime, false);

            // PointClamp sampling picks the nearest texel, with no smoothing between pixels.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.PointClamp,
                DepthStencilState.Default, RasterizerState.CullNone);

            // logo
            spriteBatch.Draw(pelnozoLogo, new Vector2(Globals.SCREEN_WIDTH * 0.5f, 145.0f), null, Color.White, 0.0f,
                new Vector2(pelnozoLogo.Width, pelnozoLogo.Height) * 0.5f, 1.0f, SpriteEffects.None, 0.0f);

            spriteBatch.Draw(logoTexture, new Vector2(Globals.SCREEN_WIDTH * 0.5f, 270.0f), null, Color.White, 0.0f,
                new Vector2(logoTexture.Width, logoTexture.Height) * 0.5f, 1.0f, SpriteEffects.None, 0.0f);

            // additional art

            if (shineEffectTriggered)
            {
                if (!sparkleTriggered)
                    spriteBatch.Draw(shine, shinePosition, Color.White);
                else
                {
                    Vector2 origin = new Vector2(86, 78);
                    // The origin (86, 78) is the pivot in texture pixels; scaling the colour by
                    // four times the angle ties the sparkle's brightness to its rotation.
                    spriteBatch.Draw(sparkle, sparklePosition, null, Color.White * sparkleAngle * 4, sparkleAngle, origin, 1.0f, SpriteEffects.None, 0.0f);
                }
            }

            if (selectedEntry != -1)
            {
                // Each marker is drawn with its origin at texel (8, 8) and scaled by two.
                spriteBatch.Draw(ScreenManager.SelectTexture, m_NodeLeftPosition, null, Color.White, 0.0f,
                    new Vector2(8.0f, 8.0f), 2.0f, SpriteEffects.None, 0.0f);

                spriteBatch.Draw(ScreenManager.SelectTexture, m_NodeRightPosition, null, Color.White, 0.0f,
                    new Vector2(8.0f, 8.0f), 2.0f, SpriteEffects.None, 0.0f);
            }


            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];
                // An entry is shown as selected only while this screen is active.
                bool isSelected = IsActive && (i == selectedEntry);
                menuEntry.Draw(this, isSelected, gameTime);
            }

            spriteBatch.End();
        }


        public override void HandleInput(InputState input, GameTime gameTime)
        {
            base.HandleInput(input, gameTime);
        }


        /// <summary>
        /// Event handler for when the unlock game menu entry is selected.
        /// </summary>
        void UnlockGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Globals.UnlockGame(e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the continue game menu entry is selected.
        /// </summary>
        void ContinueGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Loads gameplay directly and keeps the current save's progress.
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex,
                               new GameplayScreen());
        }

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // A save at level zero has no progress to lose, so the reset runs without asking. This
            // needs Globals.CurrentSave to be non-null and ControllingPlayer to have a value,
            // because reading .Value on an empty nullable throws InvalidOperationException.
            if (Globals.CurrentSave.level == 0)
            {
                ConfirmResetGameAccepted(null, new PlayerIndexEventArgs(ControllingPlayer.Value));
            }
            else
            {
                // Otherwise the reset happens only if the player accepts this message box.
                MessageBoxScreen confirmResetGameMessageBox = new MessageBoxScreen("Reset your game progress?", false);

                confirmResetGameMessageBox.Accepted += ConfirmResetGameAccepted;

                ScreenManager.AddScreen(confirmResetGameMessageBox, e.PlayerIndex);
            }
        }

        /// <summary>
        /// Event handler for when the Reset Game upon conformation.
        /// </summary>
        void ConfirmResetGameAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Clearing the level, revive and boosts starts a fresh run on the shared save object.
            Globals.CurrentSave.level = 0;            
            Globals.CurrentSave.hasRevive = false;
            Globals.CurrentSave.healthBoost = 0.0f;
            Globals.CurrentSave.speedBoost = 0.0f;

            // The seven panels are passed in order to a StoryScreen, which is loaded together with
            // the gameplay screen.
            List<StoryPanel> introStoryPanels = new List<StoryPanel>();
            introStoryPanels.Add(new StoryPanel("intro1", "There was once a man who lived quietly in the forest."));
            introStoryPanels.Add(new StoryPanel("intro2", "He had a beard. And his beard was a great beard.\nAlso, he was a lumberjack."));
            introStoryPanels.Add(new StoryPanel("intro3", "One day, he was sitting by the window, \nlooking outside, when he noticed something."));
            introStoryPanels.Add(new StoryPanel("intro4", ""));
            introStoryPanels.Add(new StoryPanel("intro5", "Not only did the foul creature defecate on his lawn, \nit stole his prized log."));
            introStoryPanels.Add(new StoryPanel("intro6", ""));
            introStoryPanels.Add(new StoryPanel("intro7", ""));

            LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new GameplayScreen(), new StoryScreen(introStoryPanels));
        }

        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the About menu entry is selected.
        /// </summary>
        void AboutMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new AboutScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // The Exit entry and the menu's cancel input both end here, so exiting always asks for
            // confirmation first.
            const string message = "Are you sure you want to exit?";

            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message, false);

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            if (Globals.TRIAL)
            {
                // In trial mode the sell screen is shown before quitting, and the game exits only
                // when it raises OnExit.
                SellScreen sellScreen = new SellScreen();
                sellScreen.OnExit += OnSellScreenExit;

                LoadingScreen.Load(ScreenManager, false, ControllingPlayer, sellScreen);
            }
            else
            {
                ScreenManager.Game.Exit();
            }
        }

        /// <summary>
        /// Event handler for when the user has selected exit on the sell screen.
        /// </summary>
        void OnSellScreenExit()
        {
            ScreenManager.Game.Exit();
        }

        /// <summary>
        /// Trigger the sparkle effect after a bit of time.
        /// </summary>
        private void TriggerSparkle()
        {
            // Resetting both flags restarts the shine, which must run to its target before the
            // sparkle shows again.
            shineEffectTriggered = true;
            sparkleTriggered = false;

            shinePosition = new Vector2(243.0f, 228.0f);
            shineTarget = new Vector2(1000.0f, 228.0f);
            shineSpeed = 15.0f;

            sparkleAngleSpeed = 0.1f;
            sparklePosition = new Vector2(1035, 230);

            sparkleSine = 0.0f;

            // Sets the delay in seconds before the next run; Update counts it down and waits for
            // the sparkle angle to reach zero or below before restarting.
            shineCountdown = Globals.RandIntRange(6, 12);
        }
    }
}
