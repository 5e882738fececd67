using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using Lumberjack;

namespace GameStateManagement
{
    public class GameplayScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Created in LoadContent with the "Content" root, used only to load the HUD, and unloaded
        /// in UnloadContent.
        /// </summary>
        ContentManager content;

        /// <summary>
        /// Ranges from 0 to 1 and moves by 1/32 per Update: up while another screen covers this
        /// one, down otherwise, so it takes 32 frames to go fully dark or fully clear; Draw uses it
        /// to darken behind a pause menu.
        /// </summary>
        float pauseAlpha;
        HUD m_HUD;

        /// <summary>
        /// Every collider that DoCollision tests: colliders of all scene objects plus the terrain
        /// lines. Enemies and players added mid-level append theirs through AddEnemy and
        /// AddNewPlayer, and entries marked ToBeRemoved are dropped at the start of each
        /// DoCollision.
        /// </summary>
        List<Collider> m_Colliders;
        List<Player> m_Players;
        List<Enemy> m_Enemies;
        /// <summary>
        /// Per-segment limit points taken from the level. Update and CheckEnemies clamp against
        /// entry 0 of each list, so both must hold at least one point whenever a level is running.
        /// </summary>
        List<Vector2> m_TopLimits;
        List<Vector2> m_BottomLimits;
        /// <summary>
        /// Holds only the terrain line colliders; these are the ones UpdateColliders steps each
        /// frame.
        /// </summary>
        List<Collider> m_WorldColliders;

        /// <summary>
        /// Scripted camera positions copied from the level. m_CurrentCameraTarget is -1 while the
        /// camera follows the players and holds a list index while one of these targets holds the
        /// camera.
        /// </summary>
        List<CameraState> m_CameraTargets;
        int m_CurrentCameraTarget = 0;

        public List<Collider> Colliders
        {
            get { return m_Colliders; }
            set { m_Colliders = value; }
        }

        Level m_Level;

        /// <summary>
        /// X coordinate at or beyond which a player counts as having reached the end of the level
        /// in CheckLevelEnd.
        /// </summary>
        float m_LevelEnd;
        /// <summary>
        /// Left bound for the follow camera: SetCameraTarget never lets the target X drop below
        /// this value plus 640.
        /// </summary>
        float m_LevelStartLimit;
        /// <summary>
        /// Incremented each time a fade-out reaches full black in UpdateFade.
        /// </summary>
        int m_CurrentLevel;

        /// <summary>
        /// Recomputed in every active Update; it also becomes true when m_Players is empty, because
        /// the loop that clears it finds no living player.
        /// </summary>
        bool m_AllPlayersDead = false;

        /// <summary>
        /// Full-screen black overlay strength drawn last in Draw: 0 shows the scene and 1 is fully
        /// black. m_FadeSpeed is in units per second, so 0.5 gives a two second fade.
        /// </summary>
        float m_Fade = 0.0f;
        FadeState m_FadeState;
        float m_FadeSpeed;

        bool m_DrawColliders = false;

        /// <summary>
        /// Revive and boost values read from the save on the first level and then given to every
        /// player InitPlayers builds.
        /// </summary>
        bool playerHasRevive = false;
        float playerSpeedBoost;
        float playerHealthBoost;

        /// <summary>
        /// Boss-level state. m_BossWaveNumber is -1 before the first wave, 0 to 5 while waves run,
        /// and 7 once the stag has been released. m_WaveTimer counts down from m_WaveTime seconds
        /// between waves. LoadLevel resets all of these fields.
        /// </summary>
        bool m_BouldersDropped = false;
        int m_BossWaveNumber;
        float m_WaveTimer = 0.0f;
        float m_WaveTime;
        bool stagDead = false;

        #endregion

        /// <summary>
        /// The current state starts as NULL and the desired state as Playing, so the first active
        /// Update always runs OnEnterState(Playing) before anything is ticked or drawn.
        /// </summary>
        PlayState m_CurrentState = PlayState.NULL;
        PlayState m_DesiredState = PlayState.Playing;
        PlayState m_PreviousState;

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen()
        {
            // The long transition-on time lets the TransitionAlpha fade in Draw bring the level up
            // slowly from black after loading.
            TransitionOnTime = TimeSpan.FromSeconds(3.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            m_HUD = new HUD();
            m_HUD.Init();

            // Starts the per-level counters at zero for a new game; CreateInBetweenLevelScreen
            // zeroes them again after each finished level.
            Lumberjack.Stats.Reset();
            Lumberjack.Stats.SetStat("Kills", 0);
            Lumberjack.Stats.SetStat("Deaths", 0);
            Lumberjack.Stats.SetStat("LevelTime", 0.0f);
            playerHasRevive = false;

            playerHealthBoost = 0.0f;
            playerSpeedBoost = 0.0f;
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // Each screen instance gets its own ContentManager, so UnloadContent can release the
            // HUD assets without touching the scene manager's content.
            content = new ContentManager(ScreenManager.Game.Services, "Content");
            // Clears anything left from a previous screen before the level's objects are added.
            ScreenManager.SceneManager.Clear();
            ScreenManager.SceneManager.BloomEnabled = true;

            // Gives the scene manager a reference back to this screen.
            ScreenManager.SceneManager.GameplayScreen = this;

            m_AllPlayersDead = false;

            // The lists must exist before LoadLevel, which clears m_CameraTargets and m_Enemies
            // and fills them.
            m_Colliders = new List<Collider>();
            m_TopLimits = new List<Vector2>();
            m_BottomLimits = new List<Vector2>();
            m_WorldColliders = new List<Collider>();
            m_Players = new List<Player>();
            m_Enemies = new List<Enemy>();
            m_CameraTargets = new List<CameraState>();
            m_BossWaveNumber = -1;
            m_BouldersDropped = false;
            m_WaveTime = 2.0f;
            m_WaveTimer = 0.0f;

            // -1 means no scripted camera target, so SetCameraTarget drives the camera from the
            // start.
            m_CurrentCameraTarget = -1;

            m_FadeSpeed = 0.5f;

            // Outside trial mode the saved level index picks the file. In trial mode the level at
            // index 0 is always loaded.
            if (Globals.TRIAL == false)
            {
                LoadLevel(Globals.QueryLevelFilename(Globals.CurrentSave.level));
            }
            else
            {
                LoadLevel(Globals.QueryLevelFilename(0));
            }

            // Must run after LoadLevel because it reads m_Level.PlayerStarts and adds players to
            // the freshly cleared scene. UpdateColliderList comes after it so the new players'
            // colliders are gathered from the scene objects.
            InitPlayers(true);
            UpdateColliderList();

            m_HUD.Load(content);


            ScreenManager.SceneManager.Camera.XParallax = true;
            ScreenManager.SceneManager.Camera.SetZoom(1);
            ScreenManager.SceneManager.Camera.SetPosition(m_Players[0].Position + new Vector2(-512.0f, 640.0f));

            // Resets the game clock after the slow load so the next Update does not see one very
            // large ElapsedGameTime, which would jump the fade and the timers.
            ScreenManager.Game.ResetElapsedTime();
        }

        public override void UnloadContent()
        {
            // Writes the current save, including the level index AdvanceLevel stored, before the
            // screen's content is released.
            Lumberjack.Globals.SaveGame(Lumberjack.Globals.CurrentSave);
            content.Unload();
        }

        #endregion

        /// <summary>
        /// Runs once per state change, before m_CurrentState takes the new value. Entering Playing
        /// sets the zoom to 8 and then asks the camera to ease back to 1 with a lerp of 0.9, which
        /// gives a zoom-out as the level starts.
        /// </summary>
        void OnEnterState(PlayState state)
        {
            switch (state)
            {
                case PlayState.Playing:
                    ScreenManager.SceneManager.Camera.Zoom = 8.0f;
                    ScreenManager.SceneManager.Camera.SmoothZoom(1.0f);
                    ScreenManager.SceneManager.Camera.ZoomLerp = 0.9f;
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Per-frame work of the current state. In Playing, the camera target is chosen before the
        /// scene update so the camera moves toward a target based on the players' positions at the
        /// start of this frame; the elapsed seconds are then added to the LevelTime stat that the
        /// between-levels screen reports.
        /// </summary>
        void TickState(PlayState state, GameTime gameTime)
        {
            switch (state)
            {
                
                case PlayState.Playing:
                    
                    SetCameraTarget(gameTime);

                    

                    ScreenManager.SceneManager.Update(gameTime, true);

                    Lumberjack.Stats.IncrementStat("LevelTime", (float)gameTime.ElapsedGameTime.TotalSeconds);
                    break;
                
                default:
                    break;
            }
        }
        void OnExitState(PlayState state)
        {
            switch (state)
            {
                default:
                    break;
            }
        }

        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Music is chosen only while this screen is visible and not exiting: level 19 switches
            // to boss music once the boulders have dropped, and every other case uses level music.
            if (!IsExiting && !coveredByOtherScreen)
            {

                if (m_Level.LevelNumber == 19 && m_BouldersDropped)
                {
                    Audio.SetState(Lumberjack.MusicState.BossMusic);
                }
                else
                {
                    Audio.SetState(Lumberjack.MusicState.LevelMusic);
                }
            }



            // Passes false for coveredByOtherScreen so the base class does not transition this
            // screen off under a pause menu; darkening under the pause menu comes from pauseAlpha
            // instead.
            base.Update(gameTime, otherScreenHasFocus, false);

            // Kept equal to the live player count every frame, including frames spent under
            // another screen.
            Globals.NUMBER_OF_PLAYERS = m_Players.Count;

            // Gradually fade in or out depending on whether we are covered by the pause screen.
            if (coveredByOtherScreen)
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            else
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);
                

            // Gameplay below runs only while the screen has focus, so opening the pause menu
            // freezes the level.
            if (IsActive)
            {
                // State changes run the exit handler for the old state, remember it as the
                // previous state, and run the enter handler for the new one, in that order.
                if (m_DesiredState != m_CurrentState)
                {
                    OnExitState(m_CurrentState);
                    m_PreviousState = m_CurrentState;
                    OnEnterState(m_DesiredState);
                    m_CurrentState = m_DesiredState;
                }
                

                // The order below matters: terrain colliders are updated, then DoCollision sets
                // the IsColliding flags, and only then do the Check methods read those flags
                // within the same frame.
                TickState(m_CurrentState, gameTime);

                UpdateHUD(gameTime);

                m_DrawColliders = Globals.DEBUG;

                UpdateColliders(gameTime);
                DoCollision();

                CheckPickups(gameTime);
                CheckProjectiles(gameTime);
                CheckObstacles(gameTime);
                CheckCameraTargets(gameTime);

                CheckEnemies(gameTime);
                CheckLevelEnd(gameTime);

                // Keeps each player's Y between the first top limit and the first bottom limit,
                // with a one-unit margin. For example, with a bottom limit at Y 600, a player at Y
                // 610 is put back at 599. Players that are dropping in are skipped so they can
                // fall from above the top limit.
                for (int i = 0; i < m_Players.Count; ++i)
                {
                    if (m_Players[i].Dropping == false)
                    {
                        if (m_Players[i].Position.Y > m_BottomLimits[0].Y)
                            m_Players[i].Position = new Vector2(m_Players[i].Position.X, m_BottomLimits[0].Y - 1.0f);
                        if (m_Players[i].Position.Y < m_TopLimits[0].Y)
                            m_Players[i].Position = new Vector2(m_Players[i].Position.X, m_TopLimits[0].Y + 1.0f);
                    }
                }

                // Assumes everyone is dead and clears the flag as soon as any player is found in a
                // state other than Dead.
                m_AllPlayersDead = true;

                for(int i = 0; i < m_Players.Count; ++i)
                {
                    if(m_Players[i].CurrentState != PlayerState.Dead)
                    {
                        m_AllPlayersDead = false;
                        break;
                    }
                }

                // Runs after CheckLevelEnd, so a fade-out started in this frame already advances
                // in this frame.
                UpdateFade(gameTime);

                // Level 19 runs the extra boulder and wave logic in BossLevelUpdate on every
                // active frame.
                if (m_Level.LevelNumber == 19)
                {
                    BossLevelUpdate(gameTime);
                }
            }

        }

        /// <summary>
        /// Fills the four HUD slots. Slot i is paired with m_Players[i] by list position, and is
        /// filled only when that slot has a pad index and the list has that many players.
        /// </summary>
        void UpdateHUD(GameTime gameTime)
        {
            for (int i = 0; i < 4; ++i)
            {
                if (m_HUD.PlayerIndices[i] != null && m_Players.Count > i)
                {
                    PlayerIndex playerIndex = (PlayerIndex)m_HUD.PlayerIndices[i];

                    // The HUD's full bar is 100 plus the player's health boost, so a boost of 25
                    // shows a maximum of 125.
                    m_HUD.SetPlayerBaseHealth(playerIndex, (int)(100 + m_Players[i].HealthBoost));
                    
                    m_HUD.SetPlayerHealth(playerIndex, (int)(m_Players[i].Health));
                    m_HUD.SetHasRevive(playerIndex, m_Players[i].HasRevive);
                    

                    // When a player has both weapons, the chainsaw is shown.
                    if (m_Players[i].HasChainsaw)
                    {
                        m_HUD.SetWeaponState(playerIndex, WeaponState.Chainsaw);
                    }
                    else if (m_Players[i].HasAxe)
                    {
                        m_HUD.SetWeaponState(playerIndex, WeaponState.Axe);
                    }
                    else
                    {
                        m_HUD.SetWeaponState(playerIndex, WeaponState.None);
                    }


                    // Uses the gamertag of the signed-in gamer on the slot's pad, and falls back
                    // to "P1" for any slot with no signed-in gamer on that pad.
                    String playerName = "P1";

                    foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                    {
                        if (gamer.PlayerIndex == playerIndex)
                        {
                            playerName = gamer.Gamertag;
                            break;
                        }
                    }


                    m_HUD.SetPlayerName(playerIndex, playerName);
                }
            }

            // The HUD updates every frame even when no slot was filled.
            m_HUD.Update(gameTime);
        }

        /// <summary>
        /// Moves m_Fade toward its target at m_FadeSpeed per second and stops at the end. At 0.5
        /// per second and 60 frames per second it changes by about 0.0083 per frame, so a full fade
        /// takes about 120 frames. A fade-in ends at 0; a fade-out ends at 1 and increments
        /// m_CurrentLevel.
        /// </summary>
        void UpdateFade(GameTime gameTime)
        {
            switch (m_FadeState)
            {
                case FadeState.FadeIn:
                    m_Fade -= m_FadeSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_Fade < 0.0f)
                    {
                        m_Fade = 0.0f;
                        m_FadeState = FadeState.NoFade;
                    }
                    break;
                case FadeState.FadeOut:
                    m_Fade += m_FadeSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_Fade > 1.0f)
                    {
                        m_Fade = 1.0f;
                        m_FadeState = FadeState.NoFade;
                        m_CurrentLevel++;
                    }   
                    break;
                case FadeState.NoFade:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Requires ControllingPlayer to be set; its value indexes the per-pad keyboard and
            // gamepad state arrays.
            int playerIndexAsInt = (int)ControllingPlayer.Value;
            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndexAsInt];
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndexAsInt];

            // Counts as a disconnect only if a pad was seen connected on that slot earlier, so
            // keyboard play with no pad never pauses here.
            bool gamePadDisconnected = !gamePadState.IsConnected && input.GamePadWasConnected[playerIndexAsInt];

            // The game pauses either if the user presses the pause button, or if
            // they unplug the active gamepad. This requires us to keep track of
            // whether a gamepad was ever plugged in, because we don't want to pause
            // on PC if they are playing with a keyboard and have no gamepad at all!
            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
            }
            else
            {

                // Existing players read their own input before any join or leave is handled.
                for (int i = 0; i < m_Players.Count; ++i)
                {
                    m_Players[i].HandleInput(input, gameTime);
                }

                // Any exception in the join, leave and restart pass ends that pass for this frame
                // without any report.
                try
                {

                    // For each pad slot i, the inner loop looks for a player on pad i. A match
                    // sets j to int.MaxValue; otherwise j finishes equal to m_Players.Count. For
                    // example, with players on pads One and Two, slot i = 2 ends with j = 2, so it
                    // takes the join branch.
                    for (int i = 0; i < InputState.MaxInputs; ++i)
                    {
                        int j;
                        for (j = 0; j < m_Players.Count; ++j)
                        {
                            if ((int)m_Players[j].PlayerIndex == i)
                            {
                                j = int.MaxValue;
                                break;
                            }
                        }

                        PlayerIndex playerIndex;
                        if (j < 4)//4player support
                        {
                            // Start on a free pad while anyone is still alive adds a player for
                            // that pad if a gamer is signed in on it, and otherwise opens the
                            // sign-in guide. Any failure while opening the guide is ignored.
                            if (input.IsNewButtonPress(Buttons.Start, (PlayerIndex)i, out playerIndex) && !m_AllPlayersDead)
                            {
                                bool signedIn = false;
                                for (int k = 0; k < Gamer.SignedInGamers.Count; ++k)
                                {
                                    if ((int)Gamer.SignedInGamers[k].PlayerIndex == i)
                                    {
                                        signedIn = true;
                                        break;
                                    }
                                }
                                if (signedIn == false)
                                {
                                    try
                                    {
                                        // Display the sign-in screen.
                                        if (!Guide.IsVisible)
                                            Guide.ShowSignIn(1, false);
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    AddNewPlayer((PlayerIndex)i);
                                }
                            }
                        }
                        else
                        {
                            // Back on a joined pad opens the pause menu when it is the only player
                            // or the controlling pad; otherwise it removes that player from the
                            // game.
                            if (input.IsNewButtonPress(Buttons.Back, (PlayerIndex)i, out playerIndex))
                            {
                                if (m_Players.Count == 1 || (PlayerIndex)i == ControllingPlayer)
                                {
                                    ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
                                }
                                else
                                {
                                    RemovePlayer((PlayerIndex)i);
                                }
                            }

                            // On console controls, a joined player is removed as soon as their pad
                            // disconnects or no gamer is signed in on it.
                            if (!Globals.PC_CONTROLS)
                            {
                                bool signedIn = false;
                                for (int k = 0; k < Gamer.SignedInGamers.Count; ++k)
                                {
                                    if ((int)Gamer.SignedInGamers[k].PlayerIndex == i)
                                    {
                                        signedIn = true;
                                        break;
                                    }
                                }
                                if (GamePad.GetState((PlayerIndex)i).IsConnected == false || signedIn == false)
                                {
                                    RemovePlayer((PlayerIndex)i);
                                }
                            }
                            // Once every player is dead, A on a joined pad or Space on the
                            // controlling player's keyboard reloads the current level.
                            if (m_AllPlayersDead)
                            {
                                if (input.IsNewButtonPress(Buttons.A, (PlayerIndex)i, out playerIndex) || input.IsNewKeyPress(Keys.Space, ControllingPlayer, out playerIndex))
                                {
                                    RestartLevel();
                                }
                            }
                        }

                    }

                }
                catch
                {
                }
            }
        }

        #region Draw

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;


            // The scene, debug colliders and HUD are drawn only in Playing, so the first frame
            // before the first active Update draws nothing but the fades below.
            switch (m_CurrentState)
            {
                case PlayState.Playing:
                    ScreenManager.SceneManager.Draw(spriteBatch, gameTime, true);

                    if (m_DrawColliders)
                        DrawColliders();
                    DrawHUD(gameTime, spriteBatch);

                    break;
            }


            // If the game is transitioning from the main menu, fade out.
            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // Combines the screen transition with the pause darkening. For example, with
                // TransitionAlpha at 1 and pauseAlpha at 1 the result is Lerp(0, 1, 0.5) = 0.5,
                // half dark.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }

            // The level fade is applied on top of everything drawn by the screen, so at 1 the
            // whole screen is black.
            ScreenManager.FadeBackBufferToBlack(m_Fade);
        }

        private void DrawHUD(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // This batch has no camera matrix, so the HUD and the restart prompt are placed in
            // screen space.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend,
                SamplerState.PointWrap, DepthStencilState.Default,
                RasterizerState.CullNone);

            m_HUD.Draw(spriteBatch, m_AllPlayersDead);

            if (m_AllPlayersDead)
            {
                String messageText = "Press A to restart level";

                if (Globals.PC_CONTROLS)
                    messageText = "Press SPACE to restart level";

                // The origin is half the measured text size, so the text is centred on the
                // screen's middle point; it is drawn at half scale.
                spriteBatch.DrawString(
                    ScreenManager.Font,
                    messageText,
                    new Vector2(Globals.SCREEN_WIDTH, Globals.SCREEN_HEIGHT) * 0.5f,
                    Color.White,
                    0.0f,
                    ScreenManager.Font.MeasureString(messageText) * 0.5f,
                    0.5f,
                    SpriteEffects.None,
                    0.0f);

            }

            spriteBatch.End();
        }

        private void DrawColliders()
        {
            // Uses the camera's view matrix so the debug shapes line up with the world objects
            // they belong to.
            ScreenManager.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.Opaque,
                SamplerState.AnisotropicClamp, DepthStencilState.Default,
                RasterizerState.CullNone, null, ScreenManager.SceneManager.Camera.ViewMatrix);

            // One line helper is shared by all colliders; its colour, position and stored points
            // are reset before each collider so shapes are not joined to the previous one.
            PrimitiveLine primitiveLine = new PrimitiveLine(ScreenManager.BlankTexture);

            for (int l = 0; l < m_Colliders.Count; ++l)
            {
                primitiveLine.Colour = Color.White;
                primitiveLine.Position = Vector2.Zero;
                primitiveLine.ClearVectors();
                m_Colliders[l].Draw(ScreenManager.SpriteBatch, primitiveLine);

            }

            ScreenManager.SpriteBatch.End();

        }

        #endregion

        private void SetCameraTarget(GameTime gameTime)
        {
            try
            {

                // With every player dead the camera keeps its last target. This early return also
                // means only living players reach the loop below.
                if (m_AllPlayersDead)
                {
                    return;
                }

                Vector2 cameraTarget = new Vector2();
                // The target X is the midpoint between the leftmost living player and the
                // rightmost living player plus a 160 drift. Players at X 1000 and 1400 give right
                // 1560, left 1000 and target 1280; a lone player at 1000 gives 1080, so the camera
                // leads by 80.
                float rightLimit = float.MinValue;
                float leftLimit = float.MaxValue;
                float drift = 160.0f;

                for (int i = 0; i < m_Players.Count; ++i)
                {
                    if (m_Players[i].CurrentState != PlayerState.Dead || (m_Players[i].CurrentState == PlayerState.Dead && m_AllPlayersDead))
                    {
                        rightLimit = Math.Max(m_Players[i].Position.X + drift, rightLimit);
                        leftLimit = Math.Min(m_Players[i].Position.X, leftLimit);
                    }
                }

                cameraTarget.X = MathHelper.Lerp(rightLimit, leftLimit, 0.5f);

                float distance = float.MaxValue;
                int index = -1;

                // Picks the bottom limit point nearest in X to the first player in the list,
                // whether or not that player is alive, and sets the camera Y to that point's Y
                // minus 296 divided by the zoom. With a limit Y of 700 this gives 404 at zoom 1
                // and 552 at zoom 2.
                for (int i = 0; i < m_BottomLimits.Count; ++i)
                {
                    float tdist = Math.Abs(m_BottomLimits[i].X - m_Players[0].Position.X);
                    if (tdist < distance)
                    {
                        cameraTarget.Y = m_BottomLimits[i].Y - 296f / ScreenManager.SceneManager.Camera.Zoom;

                        distance = tdist;
                        index = i;
                    }
                }

                // Stops the follow camera at 640 past the level's start limit, so the target X
                // never goes lower.
                if (cameraTarget.X < m_LevelStartLimit + 640.0f)
                {
                    cameraTarget.X = m_LevelStartLimit + 640.0f;
                }

                // Gives every scene object the top and bottom limits at the chosen index. If
                // m_BottomLimits is empty, index stays -1 and this indexing throws, which the
                // catch below absorbs, leaving the camera target unchanged for that frame.
                foreach (SceneObject so in ScreenManager.SceneManager.SceneObjects)
                {
                    so.CurrentBottomLimit = m_BottomLimits[index].Y;
                    so.CurrentTopLimit = m_TopLimits[index].Y;
                }

                // While a scripted camera target holds the camera, the follow target is computed
                // but not applied.
                if (m_CurrentCameraTarget < 0)
                {
                    ScreenManager.SceneManager.Camera.SetTarget(cameraTarget);
                }
            }
            catch { }
        }

        void LoadLevel(string levelname)
        {
            // Boss-level state is reset before the load result is known, so it is reset even if
            // the level file fails to load.
            m_BossWaveNumber = -1;
            m_BouldersDropped = false;
            stagDead = false;
            m_WaveTime = 2.0f;
            m_WaveTimer = 0.0f;

            // On a successful load the scene is cleared, players included, so callers must run
            // InitPlayers and UpdateColliderList afterwards to put players and colliders back.
            if (Globals.LoadLevel(levelname, out m_Level) == true)
            {
                ScreenManager.SceneManager.Clear();
                // Parks the camera at -9999 on both axes until the caller sets its real starting
                // position.
                ScreenManager.SceneManager.Camera.Position = new Vector2(-9999.0f);
                m_CameraTargets.Clear();
                m_Enemies.Clear();

                if (m_Level.SceneObjects != null)
                {
                    foreach (SceneObject so in m_Level.SceneObjects)
                    {
                        so.Init();
                        ScreenManager.SceneManager.AddSceneObject(so);
                    }
                }
                if (m_Level.ItemList != null)
                {
                    foreach (Item i in m_Level.ItemList)
                    {
                        i.Init();
                        ScreenManager.SceneManager.AddSceneObject(i);
                    }
                }

                if (m_Level.BreakableList != null)
                {
                    foreach (Breakable b in m_Level.BreakableList)
                    {
                        b.Init();
                        ScreenManager.SceneManager.AddSceneObject(b);
                    }
                }

                // Enemies from the level are tracked in m_Enemies as well as the scene, because
                // CheckCameraTargets and BossLevelUpdate walk that list.
                if (m_Level.EnemyList != null)
                {
                    foreach (Enemy e in m_Level.EnemyList)
                    {
                        e.Init();
                        m_Enemies.Add(e);
                        ScreenManager.SceneManager.AddSceneObject(e);
                    }
                }

                if (m_Level.CameraTargets != null)
                {
                    foreach (CameraState s in m_Level.CameraTargets)
                    {
                        m_CameraTargets.Add(s);
                    }
                }

                // When the load fails, the end and start limits keep the previous level's values.
                m_LevelEnd = m_Level.LevelEnd;
                m_LevelStartLimit = m_Level.LevelStartLimit;
            }

            // Loads these textures into the scene manager's content cache now, so later loads of
            // the same names during play return the cached assets.
            ScreenManager.SceneManager.Content.Load<Texture2D>("Textures/Particles/drop1");
            ScreenManager.SceneManager.Content.Load<Texture2D>("Textures/Particles/mist1");
            ScreenManager.SceneManager.Content.Load<Texture2D>("Textures/Particles/mist2");
            ScreenManager.SceneManager.Content.Load<Texture2D>("Textures/Particles/mist3");
            ScreenManager.SceneManager.Content.Load<Texture2D>("Textures/Particles/mist4");
            ScreenManager.SceneManager.Content.Load<Texture2D>("Textures/Particles/splatter1");
            ScreenManager.SceneManager.Content.Load<Texture2D>("Textures/Particles/splatter2");
            ScreenManager.SceneManager.Content.Load<Texture2D>("Textures/Particles/splatter3");
            ScreenManager.SceneManager.Content.Load<Texture2D>("Textures/Particles/splatter4");
            ScreenManager.SceneManager.Content.Load<Texture2D>("Textures/Particles/splatter5");
            ScreenManager.SceneManager.Content.Load<Texture2D>("Textures/Objects/rock");
            ScreenManager.SceneManager.Content.Load<Texture2D>("Textures/Objects/arrow");
            ScreenManager.SceneManager.Content.Load<Texture2D>("Textures/UI/endLevelFrame");
            ScreenManager.SceneManager.Content.Load<Texture2D>("Textures/UI/missionComplete");

            // Every load, including a restart, starts fully black and fades in over two seconds at
            // the default fade speed.
            m_Fade = 1.0f;
            m_FadeState = FadeState.FadeIn;

            ScreenManager.Game.ResetElapsedTime();
        }

        void UpdateColliderList()
        {
            // Rebuilds every collider list from scratch from the current scene objects and level
            // points, so it must run after the players have been added to the scene.
            m_Colliders.Clear();
            m_WorldColliders.Clear();
            m_TopLimits.Clear();
            m_BottomLimits.Clear();

            for (int j = 0; j < ScreenManager.SceneManager.SceneObjects.Count; ++j)
            {
                for (int i = 0; i < ScreenManager.SceneManager.SceneObjects[j].m_Colliders.Count; ++i)
                {
                    m_Colliders.Add(ScreenManager.SceneManager.SceneObjects[j].m_Colliders[i]);
                }
            }

            // This first collider is replaced on every loop pass and never added to a list.
            LineCollider l = new LineCollider();

            if (m_Level.TopLimits != null)
            {
                // Top limits are walked from the last point down to index 1, each joined to the
                // point before it, so n points give n - 1 terrain lines. Index 0 is never added to
                // m_TopLimits.
                for (int i = m_Level.TopLimits.Count - 1; i > 0; i--)
                {
                    m_TopLimits.Add(m_Level.TopLimits[i]);

                    l = new LineCollider();
                    l.V1 = m_Level.TopLimits[i];
                    l.V2 = m_Level.TopLimits[i - 1];
                    l.GroupID = CollisionGroup.TERRAIN;

                    m_Colliders.Add(l);
                    m_WorldColliders.Add(l);
                }
            }

            // Bottom limits are walked forward, each point joined to the next. Four points P0 to
            // P3 give lines P0-P1, P1-P2 and P2-P3, and m_BottomLimits receives P0, P1 and P2, so
            // the last point is never added. Four top points T0 to T3 likewise give m_TopLimits
            // T3, T2 and T1.
            if (m_Level.BottomLimits != null)
            {
                for (int i = 0; i < m_Level.BottomLimits.Count - 1; i++)
                {
                    m_BottomLimits.Add(m_Level.BottomLimits[i]);

                    l = new LineCollider();
                    l.V1 = m_Level.BottomLimits[i];
                    l.V2 = m_Level.BottomLimits[i + 1];
                    l.GroupID = CollisionGroup.TERRAIN;

                    m_Colliders.Add(l);
                    m_WorldColliders.Add(l);
                }
            }
        }

        void DoCollision()
        {
            // Drops colliders marked ToBeRemoved; i is stepped back after each removal so the next
            // collider, which shifts into slot i, is not skipped.
            for (int i = 0; i < m_Colliders.Count; i++)
            {
                if (m_Colliders[i].ToBeRemoved)
                {
                    m_Colliders.RemoveAt(i);
                    i--;
                }
            }

            // One response object is reused. Its ValidCollision flag is cleared before each check,
            // and the value returned by CheckCollision then replaces it.
            CollisionResponse res = new CollisionResponse();

            // Every ordered pair is visited, so n colliders cost n times (n - 1) visits per frame;
            // 100 colliders mean 9,900 visits.
            for (int i = 0; i < m_Colliders.Count; ++i)
            {
                for (int j = 0; j < m_Colliders.Count; ++j)
                {
                    if (i != j)
                    {
                        // A pair is tested when the two colliders are in different groups, or when
                        // the first one's group is ALL or SENSOR, so those groups also hit
                        // members of their own group. Both (i, j) and (j, i) are visited, and
                        // ApplyCollision runs only on the first of each pair. Each side therefore
                        // gets its response on its own pass.
                        if (m_Colliders[i].GroupID != m_Colliders[j].GroupID || m_Colliders[i].GroupID == CollisionGroup.ALL || m_Colliders[i].GroupID == CollisionGroup.SENSOR)
                        {
                            if(res != null)
                            {
                                res.ValidCollision = false;
                            }

                            res = Collision.CheckCollision(m_Colliders[i], m_Colliders[j]);

                            if (res != null && res.ValidCollision)
                            {
                                // Both colliders are flagged as colliding, but only the first of
                                // the pair has the response applied on this visit.
                                m_Colliders[i].IsColliding = true;
                                m_Colliders[j].IsColliding = true;

                                m_Colliders[i].ApplyCollision(res);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Steps only the terrain line colliders held in m_WorldColliders.
        /// </summary>
        void UpdateColliders(GameTime gameTime)
        {
            for (int i = 0; i < m_WorldColliders.Count; ++i)
            {
                m_WorldColliders[i].Update(gameTime);
            }
        }

        /// <summary>
        /// A player collects an item when item collider 0 touches player collider 0, when item
        /// collider 1 touches player collider 0, or, for Bacon, Beer and Syrup only, when item
        /// collider 0 touches player collider 1. Any other item touching two players is given to
        /// each of them in the same pass.
        /// </summary>
        void CheckPickups(GameTime gameTime)
        {
            for (int i = 0; i < ScreenManager.SceneManager.SceneObjects.Count; ++i)
            {
                SceneObject s = ScreenManager.SceneManager.SceneObjects[i];
                if (s is Item)
                {
                    Item item = s as Item;
                    for (int j = 0; j < m_Players.Count; ++j)
                    {
                        if ((item.m_Colliders[0].IsColliding && item.m_Colliders[0].IsCollidingWith(m_Players[j].m_Colliders[0].ColliderID))
                            || ((item.Type == ItemType.Bacon || item.Type == ItemType.Beer || item.Type == ItemType.Syrup) && (item.m_Colliders[0].IsColliding && item.m_Colliders[0].IsCollidingWith(m_Players[j].m_Colliders[1].ColliderID)))
                            || (item.m_Colliders.Count > 1 && item.m_Colliders[1].IsColliding && item.m_Colliders[1].IsCollidingWith(m_Players[j].m_Colliders[0].ColliderID)))
                        {
                            m_Players[j].GiveItem(item);

                            // Bacon, Beer and Syrup are shared: every other player receives the
                            // item too, every item in the scene is marked for removal, and the
                            // method returns, so at most one shared pickup is handled per frame.
                            if (item.Type == ItemType.Bacon || item.Type == ItemType.Beer || item.Type == ItemType.Syrup)
                            {
                                for (int l = 0; l < m_Players.Count; ++l)
                                {
                                    if (l != j)
                                        m_Players[l].GiveItem(item);
                                }

                                RemoveAllPickups();

                                return;
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks every Item in the scene for removal, not only the one that was picked up.
        /// </summary>
        void RemoveAllPickups()
        {
            for (int i = 0; i < ScreenManager.SceneManager.SceneObjects.Count; ++i)
            {
                SceneObject s = ScreenManager.SceneManager.SceneObjects[i];
                if(s is Item)
                {
                    s.ToBeRemoved = true;
                }
            }

        }

        /// <summary>
        /// A breakable takes a hit when any of its colliders touches a player's collider 2, the
        /// same player collider whose contact damages enemies in CheckEnemies. The break stops
        /// after the first player per collider, but each collider of the same breakable can still
        /// register its own hit.
        /// </summary>
        void CheckObstacles(GameTime gameTime)
        {
            for (int i = 0; i < ScreenManager.SceneManager.SceneObjects.Count; ++i)
            {
                SceneObject s = ScreenManager.SceneManager.SceneObjects[i];
                if (s is Breakable)
                {
                    for (int j = 0; j < s.m_Colliders.Count; ++j)
                    {
                        for (int k = 0; k < m_Players.Count; ++k)
                        {
                            if (s.m_Colliders[j].IsColliding && s.m_Colliders[j].IsCollidingWith(m_Players[k].m_Colliders[2].ColliderID))
                            {
                                RumbleManager.AddRumbleEvent("TREE_HIT", new RumbleEvent(1.0f, 0.0f, 0.0f, 0.0f, 0.05f, m_Players[k].PlayerIndex));

                                (s as Breakable).Hit(m_Players[k].CurrentDamage(false));
                                break;
                            }
                        }
                    }

                    // Rolling logs take this check as well as the one above. Contact with a
                    // player's collider 0 pushes the player back on X by half their velocity limit
                    // (a limit of 400 gives a 200 push), deals 5 damage, and calls Hit with zero
                    // damage.
                    if (s is RollingLog)
                    {
                        for (int j = 0; j < s.m_Colliders.Count; ++j)
                        {
                            for (int k = 0; k < m_Players.Count; ++k)
                            {
                                if (s.m_Colliders[j].IsColliding && s.m_Colliders[j].IsCollidingWith(m_Players[k].m_Colliders[0].ColliderID))
                                {
                                    RumbleManager.AddRumbleEvent("TREE_HIT", new RumbleEvent(1.0f, 0.0f, 0.0f, 0.0f, 0.05f, m_Players[k].PlayerIndex));

                                    m_Players[k].Velocity -= new Vector2(m_Players[k].VelocityLimit * 0.5f, 0.0f);
                                    m_Players[k].Damage(5.0f);

                                    (s as Breakable).Hit(0.0f);
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (s is Boulder)
                {
                    // A boulder is triggered once, when the camera's InFrustum test with a margin
                    // of 64 accepts its position; the Triggered flag stops it from being triggered
                    // again.
                    if (!(s as Boulder).Triggered && ScreenManager.SceneManager.Camera.InFrustum((s as Boulder).Position, 64))
                    {
                        (s as Boulder).Trigger();
                    }
                }
            }
        }

        void CheckEnemies(GameTime gameTime)
        {
         
            // Drops enemies marked ToBeRemoved; i is stepped back after each removal so the
            // element that shifts into slot i is not skipped.
            for (int i = 0; i < m_Enemies.Count; ++i)
            {
                if (m_Enemies[i].ToBeRemoved)
                {
                    m_Enemies.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < ScreenManager.SceneManager.SceneObjects.Count; ++i)
            {
                if (ScreenManager.SceneManager.SceneObjects[i] is Enemy)
                {
                    Enemy enemy = (Enemy)ScreenManager.SceneManager.SceneObjects[i];

                   

                    // Keeps an enemy that is not dropping inside the first limit pair, using twice
                    // its circle radius as its height. With a top limit at 200 and radius 16, an
                    // enemy at Y 220 gives 220 - 32 = 188, which is above the limit, so it is
                    // moved to 232. This requires collider 0 to be a CircleCollider.
                    if (!enemy.Dropping)
                    {
                        if (enemy.Position.Y - (enemy.m_Colliders[0] as CircleCollider).Radius*2 < m_TopLimits[0].Y)
                        {
                            enemy.Position = new Vector2(enemy.Position.X, m_TopLimits[0].Y + (enemy.m_Colliders[0] as CircleCollider).Radius * 2);
                        }
                        else if (enemy.Position.Y > m_BottomLimits[0].Y)
                        {
                            enemy.Position = new Vector2(enemy.Position.X, m_BottomLimits[0].Y);
                        }
                    }
                    

                    Vector2 targetLocation = Vector2.Zero;
                    float distance = float.MaxValue;

                    for (int j = 0; j < m_Players.Count; ++j)
                    {
                        // An enemy whose collider 0 touches a player's collider 2 takes that
                        // player's CurrentDamage(true); breakables use CurrentDamage(false)
                        // instead.
                        if (enemy.m_Colliders[0].IsColliding && enemy.m_Colliders[0].IsCollidingWith(m_Players[j].m_Colliders[2].ColliderID))
                        {
                            enemy.Damage(m_Players[j].CurrentDamage(true));
                        }

                        // While attacking, enemy collider 1 touching player collider 1 damages
                        // that player. Outside an attack, only Porcupine and Sawbot hurt by body
                        // contact, and after such a hit every collider on the enemy is
                        // deactivated.
                        if (enemy.CurrentState == EnemyState.Attacking)
                        {
                            if (enemy.m_Colliders[1].IsColliding && enemy.m_Colliders[1].IsCollidingWith(m_Players[j].m_Colliders[1].ColliderID))
                            {
                                m_Players[j].Damage(enemy.CurrentDamage);
                            }
                        }
                        else
                        {
                            if (enemy.Type == EnemyType.Porcupine || enemy.Type == EnemyType.Sawbot)
                            {
                                if (enemy.m_Colliders[0].IsColliding && enemy.m_Colliders[0].IsCollidingWith(m_Players[j].m_Colliders[0].ColliderID))
                                {
                                    m_Players[j].Damage(enemy.CurrentDamage);

                                    for (int l = 0; l < enemy.m_Colliders.Count; ++l)
                                    {
                                        enemy.m_Colliders[l].Active = false;
                                    }
                                }
                            }
                        }

                        // The enemy targets the nearest living player, or the nearest of all
                        // players once everyone is dead. If no player qualifies, the target stays
                        // at Vector2.Zero.
                        if ((m_Players[j].CurrentState != PlayerState.Dead && Vector2.Distance(m_Players[j].Position, enemy.Position) < distance) || (m_AllPlayersDead && Vector2.Distance(m_Players[j].Position, enemy.Position) < distance))
                        {
                            distance = Vector2.Distance(m_Players[j].Position, enemy.Position);
                            targetLocation = m_Players[j].Position;
                        }

                        
                    }

                    enemy.SetTarget(targetLocation);

                }
            }

        }

        void CheckProjectiles(GameTime gameTime)
        {
            for (int i = 0; i < ScreenManager.SceneManager.SceneObjects.Count; ++i)
            {
                if (ScreenManager.SceneManager.SceneObjects[i] is Projectile)
                {
                    Projectile p = (Projectile)ScreenManager.SceneManager.SceneObjects[i];

                    for (int j = 0; j < m_Players.Count; ++j)
                    {
                        // A projectile hits through a player's collider 1. The push uses only the
                        // X part of the unit vector from projectile to player: a projectile at
                        // (100, 0) and a player at (103, 4) give (0.6, 0.8), so the player moves
                        // 36 units right. The loop carries on after a hit, so one projectile can
                        // hit several players in the same frame.
                        if (p.m_Colliders[0].IsColliding && p.m_Colliders[0].IsCollidingWith(m_Players[j].m_Colliders[1].ColliderID))
                        {
                            m_Players[j].Damage(p.Damage);

                            Vector2 normalised = (m_Players[j].Position - p.Position);
                            normalised.Normalize();
                            m_Players[j].Position += normalised * 60.0f * new Vector2(1.0f, 0.0f);


                            p.ToBeRemoved = true;
                        }
                    }


                }
            }
        }

        void CheckCameraTargets(GameTime gameTime)
        {
            // While the automated tester is enabled, scripted camera targets never take over.
            if (AutoTester.Enabled == true)
            {
                m_CurrentCameraTarget = -1;
                return;
            }

            // While a scripted target is active, the camera is held on it with its zoom each
            // frame. It is released, and switched off for good, only when every triggered enemy in
            // m_Enemies is dying.
            if (m_CurrentCameraTarget > -1)
            {
                ScreenManager.SceneManager.Camera.SetTarget(m_CameraTargets[m_CurrentCameraTarget].m_Target);
                ScreenManager.SceneManager.Camera.SmoothZoom(m_CameraTargets[m_CurrentCameraTarget].m_Zoom);

                for (int i = 0; i < m_Enemies.Count; ++i)
                {
                    if (m_Enemies[i].Triggered && m_Enemies[i].CurrentState != EnemyState.Dying)
                        return;
                }

                m_CameraTargets[m_CurrentCameraTarget].Active = false;
                m_CurrentCameraTarget = -1;
            }
            else
            {
                // Takes the first active target that is inside the view and whose X is below the
                // negated camera X. For example, a camera X of -1300 gives 1300, which takes a
                // target at X 1200.
                for (int i = 0; i < m_CameraTargets.Count; ++i)
                {
                    if (m_CameraTargets[i].Active)
                    {
                        if (ScreenManager.SceneManager.Camera.InFrustum(m_CameraTargets[i].m_Position, 0.0f))
                        {
                            if (-ScreenManager.SceneManager.Camera.Position.X > m_CameraTargets[i].m_Position.X)
                            {
                                m_CurrentCameraTarget = i;
                                break;
                            }
                        }
                    }
                }
            }
        }

        void CheckLevelEnd(GameTime gameTime)
        {
            // OnLevelEnd is called every frame for every player past the end, dead or alive, but
            // only living players count toward finishing.
            int playersAtEnd = 0;
            int playersAlive = 0;

            for(int i = 0; i < m_Players.Count; ++i)
            {
                if (m_Players[i].CurrentState != PlayerState.Dead)
                    playersAlive++;

                if (m_Players[i].Position.X >= m_LevelEnd)
                {
                    m_Players[i].OnLevelEnd();
                    if (m_Players[i].CurrentState != PlayerState.Dead)
                        playersAtEnd++;
                }
            }

            // The level ends when at least one player is alive, every living player is past the
            // end, and no fade-out is already running. For example, with three players of whom one
            // is dead, the two living players both passing the end is enough. The FadeOut state
            // set by CreateInBetweenLevelScreen keeps this from firing twice.
            if (playersAlive != 0 && playersAtEnd >= playersAlive && m_FadeState != FadeState.FadeOut)
            {
                CreateInBetweenLevelScreen();
            }
        }

        void CreateInBetweenLevelScreen()
        {
            for (int i = 0; i < m_Players.Count; ++i)
            {
                // Players run on by themselves while the screen fades to black over two seconds at
                // the default speed.
                m_Players[i].StartAutoRun();
            }

            m_FadeState = FadeState.FadeOut;
            m_Fade = 0;
            

            if (m_Level.LevelNumber != 19)
            {

                // The between-levels screen receives the players' pad indices in list order.
                List<PlayerIndex> players = new List<PlayerIndex>();

                for (int i = 0; i < m_Players.Count; ++i)
                {
                    players.Add(m_Players[i].PlayerIndex);
                }

                BetweenLevelsScreen betweenLevels = new BetweenLevelsScreen(players);
                betweenLevels.LevelNumber = m_Level.LevelNumber + 1;
                // The finished level's stats are copied to the screen and then zeroed, so the next
                // level counts from zero.
                betweenLevels.Kills = Stats.QueryIntStat("Kills");
                betweenLevels.TimeInSeconds = Stats.QueryFloatStat("LevelTime");
                betweenLevels.Deaths = Stats.QueryIntStat("Deaths");

                Stats.SetStat("Kills", 0);
                Stats.SetStat("Deaths", 0);
                Stats.SetStat("LevelTime", 0.0f);

                // The next level is loaded only when the between-levels screen has fully faded in,
                // so the load happens behind it.
                betweenLevels.OnFullyFadedIn += new BetweenLevelsScreen.OnFullyFadedInDelegate(LevelFadedOut);
                ScreenManager.AddScreen(betweenLevels, ControllingPlayer);
            }
            else
            {
                // After level 19, the loading screen replaces this screen with the main menu and a
                // story screen built from these panels; the save's level index is not advanced on
                // this path.
                List<StoryPanel> panels = new List<StoryPanel>();
                panels.Add(new StoryPanel("outro1", "The body of the cretinous beast lay bloody and broken."));
                panels.Add(new StoryPanel("outro2", "Retrieving his prized log, he comforted it, and held it close.\nHe returned home."));
                panels.Add(new StoryPanel("outro3", "But something caught his eye. \nLooking back at the dead beast, he noticed something gleaming \nfrom within its scattered entrails."));
                panels.Add(new StoryPanel("outro4", ""));
                panels.Add(new StoryPanel("outro5", "To be continued..."));
                
                LoadingScreen.Load(ScreenManager, false, ControllingPlayer, new GameScreen[] { new MainMenuScreen(), new StoryScreen(panels) });

            }

        }

        /// <summary>
        /// Loads the next level, rebuilds the same players on their pads, rebuilds colliders, and
        /// resets the camera, in that order, because each step needs the scene the previous one set
        /// up. The between-levels screen is then told to start showing its bullets.
        /// </summary>
        void LevelFadedOut(BetweenLevelsScreen screen)
        {
            AdvanceLevel();
            InitPlayers(false);
            UpdateColliderList();

            // Reset the camera.
            ScreenManager.SceneManager.Camera.XParallax = true;
            ScreenManager.SceneManager.Camera.SetZoom(1.0f);
            ScreenManager.SceneManager.Camera.SetPosition(m_Players[0].Position + new Vector2(256.0f, -192.0f));

            ScreenManager.Game.ResetElapsedTime();

            screen.StartBullets();
        }

        void AdvanceLevel()
        {
            // Loads the file for the next level number and stores the new level's number in the
            // current save; UnloadContent writes the save to storage.
            string filename = Globals.QueryLevelFilename(m_Level.LevelNumber + 1);

            LoadLevel(filename);
            Globals.CurrentSave.level = m_Level.LevelNumber;
        }

        /// <summary>
        /// Reloads the current level and clears any scripted camera target. The same pads are kept,
        /// but every player is built again from scratch by InitPlayers.
        /// </summary>
        void RestartLevel()
        {
            string filename = Globals.QueryLevelFilename(m_Level.LevelNumber);

            LoadLevel(filename);
            m_CurrentCameraTarget = -1;

            InitPlayers(false);
            UpdateColliderList();

            // Reset the camera.
            ScreenManager.SceneManager.Camera.XParallax = true;
            ScreenManager.SceneManager.Camera.SetZoom(1.0f);
            ScreenManager.SceneManager.Camera.SetPosition(m_Players[0].Position + new Vector2(256.0f, -192.0f));
            

            ScreenManager.Game.ResetElapsedTime();
        }

        void InitPlayers(bool firstLevel)
        {
            if (firstLevel == true)
            {
                #region firstlevel

                // On the first level the revive and boost values are read from the save once and
                // cached for later levels.
                playerHasRevive = Globals.CurrentSave.hasRevive;
                playerSpeedBoost = Globals.CurrentSave.speedBoost;
                playerHealthBoost = Globals.CurrentSave.healthBoost;

                // Only the controlling player is created at the start; further players join from
                // HandleInput.
                int playerCount = 1;

                m_Players.Clear();

                if (m_Level.PlayerStarts != null)
                {
                    for (int i = 0; i < playerCount; ++i)
                    {
                        // Every player starts at the level's first start point, shifted 32 units
                        // right per list position, so position 2 starts 64 units to the right.
                        PlayerStart p = m_Level.PlayerStarts[0];

                        // Pad index is the controlling pad plus the list position.
                        Player newPlayer = new Player(ControllingPlayer + i);
                        newPlayer.OrderInPlayerList = i;

                        newPlayer.Init();
                        newPlayer.HasRevive = playerHasRevive;
                        newPlayer.HealthBoost = playerHealthBoost;
                        newPlayer.SpeedBoost = playerSpeedBoost;

                        // On the first level the automated tester always gets the axe; later
                        // levels use only the level's flag.
                        newPlayer.HasAxe = m_Level.PlayerHasAxe || AutoTester.Enabled;
                        newPlayer.HasChainsaw = m_Level.PlayerHasChainsaw;

                        try
                        {
                            // The save values are applied again here; any exception while reading
                            // them is ignored and the cached values stay.
                            newPlayer.HasRevive = Globals.CurrentSave.hasRevive;
                            newPlayer.HealthBoost = Globals.CurrentSave.healthBoost;
                            newPlayer.SpeedBoost = Globals.CurrentSave.speedBoost;
                        }
                        catch { }

                        newPlayer.Position = p.Position + new Vector2(i * 32, 0.0f);
                        ScreenManager.SceneManager.AddSceneObject(newPlayer);
                        m_Players.Add(newPlayer);

                        m_HUD.PlayerIndices[i] = newPlayer.PlayerIndex;

                    }



                }
                #endregion
            }
            else
            {
                #region notfirstlevel

                // Reads the current players' pad indices before the list is cleared, so the same
                // pads come back in the same order.
                List<PlayerIndex> playerIndices = new List<PlayerIndex>();

                foreach (Player player in m_Players)
                {
                    playerIndices.Add(player.PlayerIndex);
                }

                int playerCount = playerIndices.Count;

                m_Players.Clear();

                if (m_Level.PlayerStarts != null)
                {
                    for (int i = 0; i < playerCount; ++i)
                    {
                        PlayerStart p = m_Level.PlayerStarts[0];

                        Player newPlayer = new Player(playerIndices[i]);
                        newPlayer.OrderInPlayerList = i;

                        newPlayer.Init();

                        newPlayer.HasRevive = playerHasRevive;
                        newPlayer.HealthBoost = playerHealthBoost;
                        newPlayer.SpeedBoost = playerSpeedBoost;

                        newPlayer.HasAxe = m_Level.PlayerHasAxe;
                        newPlayer.HasChainsaw = m_Level.PlayerHasChainsaw;

                        try
                        {
                            newPlayer.HasRevive = Globals.CurrentSave.hasRevive;
                            newPlayer.HealthBoost = Globals.CurrentSave.healthBoost;
                            newPlayer.SpeedBoost = Globals.CurrentSave.speedBoost;
                        }
                        catch { }

                        newPlayer.Position = p.Position + new Vector2(i * 32, 0.0f);
                        ScreenManager.SceneManager.AddSceneObject(newPlayer);
                        m_Players.Add(newPlayer);

                        m_HUD.PlayerIndices[i] = newPlayer.PlayerIndex;
                    }



                }

                #endregion
            }

            // Update items to keep track of the number of players
            foreach (SceneObject so in ScreenManager.SceneManager.SceneObjects)
            {
                if (so is Item)
                {
                    (so as Item).ItemCount = m_Players.Count;
                }
            }
        }

        /// <summary>
        /// Adds a player mid-level without a rebuild. The player copies the first player's weapons
        /// and drops from 512 units above a point 128 units behind the first player. Its colliders
        /// go straight into m_Colliders because UpdateColliderList is not run again. Revive and
        /// boost values from the save are not applied to a joining player here.
        /// </summary>
        void AddNewPlayer(PlayerIndex playerIndex)
        {
            Player newPlayer = new Player(playerIndex);
            newPlayer.OrderInPlayerList = m_Players.Count;

            newPlayer.Init();

            newPlayer.HasAxe = m_Players[0].HasAxe;
            newPlayer.HasChainsaw = m_Players[0].HasChainsaw;

            newPlayer.DropDestination = m_Players[0].Position + new Vector2(-128.0f, 0.0f);
            newPlayer.Position = m_Players[0].Position + new Vector2(-128.0f, -512.0f);
            newPlayer.Dropping = true;
            ScreenManager.SceneManager.AddSceneObject(newPlayer);
            m_Players.Add(newPlayer);
            // The new player's HUD slot is its list position, which keeps UpdateHUD's
            // slot-to-player pairing aligned.
            m_HUD.PlayerIndices[m_Players.Count-1] = newPlayer.PlayerIndex;

            for (int i = 0; i < newPlayer.m_Colliders.Count; ++i)
            {
                m_Colliders.Add(newPlayer.m_Colliders[i]);
            }

            // Update items to keep track of the number of players
            foreach (SceneObject so in ScreenManager.SceneManager.SceneObjects)
            {
                if (so is Item)
                {
                    (so as Item).ItemCount = m_Players.Count;
                }
            }
        }

        /// <summary>
        /// Marks the player's scene object for removal, drops it from m_Players, and clears every
        /// HUD slot that holds its pad.
        /// </summary>
        void RemovePlayer(PlayerIndex playerIndex)
        {
            for (int i = 0; i < m_Players.Count; ++i)
            {
                if (m_Players[i].PlayerIndex == playerIndex)
                {
                    m_Players[i].ToBeRemoved = true;
                    m_Players.RemoveAt(i);
                    
                    break;
                }
            }

            for (int i = 0; i < m_HUD.PlayerIndices.Length; ++i)
            {
                if (m_HUD.PlayerIndices[i] == playerIndex)
                {
                    m_HUD.PlayerIndices[i] = null;
                }
            }

            // When one player is left, control moves to that player's pad so the pause menu and
            // keyboard checks follow them.
            if (m_Players.Count == 1)
                ControllingPlayer = m_Players[0].PlayerIndex;

        }

        void BossLevelUpdate(GameTime gameTime)
        {
            // Base X for every wave spawn.
            float spawnPoint = 1750;

            if (m_BouldersDropped == false)
            {
                
                // The first player to reach X 2835 sets the flag and triggers every boulder. The
                // wave timer is set to two seconds, so the first wave comes two seconds later.
                for(int i = 0; i < m_Players.Count; ++i)
                {
                    if(m_Players[i].Position.X >= 2835)
                    {
                        m_BouldersDropped = true;

                        for (int j = 0; j < ScreenManager.SceneManager.SceneObjects.Count; ++j)
                        {
                            if (ScreenManager.SceneManager.SceneObjects[j] is Boulder)
                            {
                                (ScreenManager.SceneManager.SceneObjects[j] as Boulder).Trigger();
                                m_WaveTimer = m_WaveTime;
                            }

                        }
                    }
                }


                for(int i = 0; i < m_Enemies.Count; ++i)
                {
                    // Each Stag whose notStagTriggered flag is clear goes through this once: the
                    // flag is set, the stag is triggered, forced idle, updated once with an empty
                    // GameTime, stopped and untriggered.
                    if (m_Enemies[i] is Stag && !(m_Enemies[i] as Stag).notStagTriggered)
                    {

                        // Special stag cutscene.
                        (m_Enemies[i] as Stag).notStagTriggered = true;
                        m_Enemies[i].Trigger();
                        m_Enemies[i].SetState(EnemyState.Idle);
                        m_Enemies[i].Update(new GameTime());
                        m_Enemies[i].Velocity = Vector2.Zero;
                        (m_Enemies[i] as Stag).Untrigger();

                        
                    }
                }
            }


            if (m_BouldersDropped && m_BossWaveNumber < 6)
            {
                
                // Iterate through all enemies in the game.
                for (int i = 0; i < m_Enemies.Count; ++i)
                {
                    // Check to see if the enemy is a boss.
                    if (m_Enemies[i] is Stag)
                    {
                        // Reset the stag. 
                        if (m_Enemies[i].CurrentState != EnemyState.Attacking)
                        {
                            // A non-attacking stag is forced back to idle each frame, and its
                            // velocity is zeroed every frame, so it stays in place while the waves
                            // run.
                            m_Enemies[i].SetState(EnemyState.Idle);
                            m_Enemies[i].Update(new GameTime());
                        }
                        m_Enemies[i].Velocity = Vector2.Zero;
                    }
                }

                // Once the timer has run out, the next wave waits until every non-stag enemy is
                // dying; while the timer is still counting, no enemy check is made.
                bool gotoNextState = true;

                if (m_WaveTimer <= 0.0f)
                {
                    for (int i = 0; i < m_Enemies.Count; ++i)
                    {
                        if (m_Enemies[i].Type != EnemyType.Stag)
                            if (m_Enemies[i].CurrentState != EnemyState.Dying)
                            {
                                gotoNextState = false;
                                break;
                            }
                    }
                }

                // When the timer has run out and the field is clear, a fresh two second countdown
                // starts before the next wave.
                if (gotoNextState && m_WaveTimer <= 0.0f)
                {
                    m_WaveTimer = m_WaveTime;
                }


                if (m_WaveTimer > 0.0f)
                {
                    m_WaveTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                }

                // A wave spawns on the frame its countdown runs out. For example, after the
                // boulders drop the timer goes from 2 to 0 and wave 0 spawns; on later frames the
                // new enemies keep gotoNextState false until they are all dying.
                if (m_WaveTimer <= 0.0f)
                {
                    if (gotoNextState)
                    {
                        // Update boss enemies
                        m_BossWaveNumber++;

                        switch (m_BossWaveNumber)
                        {
                            case 0:
                                // Four raccoons spaced 256 apart drop from 512 above and land at Y
                                // 572 or 508, in turn. For example, i = 1 starts at (2006, -512)
                                // and lands at (2006, 508).
                                for (int i = 0; i < 4; ++i)
                                {
                                    Raccoon r = new Raccoon();
                                    r.Init();

                                    r.Position = new Vector2(spawnPoint, 0.0f) +  new Vector2(i * 256, -512.0f);
                                    r.Dropping = true;
                                    if (i % 2 == 0)
                                    {
                                        r.DropDestination = new Vector2(spawnPoint, 0.0f) + new Vector2(i * 256, 572);
                                        
                                    }
                                    else
                                    {
                                        r.DropDestination = new Vector2(spawnPoint, 0.0f) + new Vector2(i * 256, 508);
                                    }

                                    r.Trigger();
                                    AddEnemy(r);
                                }
                                break;
                            case 1:

                                // Six wolves spaced 192 apart land at Y 572 or 508, in turn.
                                for (int i = 0; i < 6; ++i)
                                {
                                    Wolf w = new Wolf();
                                    w.Init();

                                    w.Position = new Vector2(spawnPoint, 0.0f) + new Vector2(i * 192, -512.0f);
                                    w.Dropping = true;
                                    if (i % 2 == 0)
                                    {
                                        w.DropDestination = new Vector2(spawnPoint, 0.0f) + new Vector2(i * 192, 572);

                                    }
                                    else
                                    {
                                        w.DropDestination = new Vector2(spawnPoint, 0.0f) + new Vector2(i * 192, 508);
                                    }

                                    w.Trigger();
                                    AddEnemy(w);
                                }

                                break;
                            case 2:
                                {
                                    // Waves 2, 3 and 5 each drop eight enemies spaced 192 apart
                                    // onto Y 540; wave 4 drops its eight onto Y 508.
                                    for (int i = 0; i < 8; ++i)
                                    {
                                        Hobo h = new Hobo();
                                        h.Init();

                                        h.Position = new Vector2(spawnPoint, 0.0f) + new Vector2(i * 192, -512.0f);
                                        h.Dropping = true;
                                        h.DropDestination = new Vector2(spawnPoint, 0.0f) +  new Vector2(i * 192, 540);
                                        h.Trigger();
                                        AddEnemy(h);
                                    }
                                    break;
                                }
                            case 3:
                                {
                                    for (int i = 0; i < 8; ++i)
                                    {
                                        Shieldboy s = new Shieldboy();
                                        s.Init();

                                        s.Position = new Vector2(spawnPoint, 0.0f) + new Vector2(i * 192, -512.0f);
                                        s.Dropping = true;
                                        s.DropDestination = new Vector2(spawnPoint, 0.0f) +  new Vector2(i * 192, 540);
                                        s.Trigger();
                                        AddEnemy(s);
                                    }
                                    break;
                                }
                            case 4:
                                {
                                    for (int i = 0; i < 8; ++i)
                                    {
                                        Barbarian b = new Barbarian();
                                        b.Init();

                                        b.Position = new Vector2(spawnPoint, 0.0f) +  new Vector2(i * 192, -512.0f);
                                        b.Dropping = true;
                                        b.DropDestination = new Vector2(spawnPoint, 0.0f) + new Vector2(i * 192, 508);
                                        b.Trigger();
                                        AddEnemy(b);
                                    }
                                    break;
                                }
                            case 5:
                                {
                                    for (int i = 0; i < 8; ++i)
                                    {
                                        Bear b = new Bear();
                                        b.Init();

                                        b.Position = new Vector2(spawnPoint, 0.0f) + new Vector2(i * 192, -512.0f);
                                        b.Dropping = true;
                                        b.DropDestination = new Vector2(spawnPoint, 0.0f) +  new Vector2(i * 192, 540);
                                        b.Trigger();
                                        AddEnemy(b);
                                    }
                                    break;
                                }

                        }



                        // The increment after wave 5 is cleared reaches 6, which has no wave case;
                        // it moves straight to 7, and every stag is triggered with its
                        // notStagTriggered flag cleared.
                        if (m_BossWaveNumber == 6)
                        {
                            m_BossWaveNumber++;

                            for (int i = 0; i < m_Enemies.Count; ++i)
                            {
                                if (m_Enemies[i] is Stag)
                                {
                                    (m_Enemies[i] as Stag).notStagTriggered = false;
                                    m_Enemies[i].Trigger();
                                }
                            }

                            // Up to four boulders are marked for removal; counting stops at the
                            // fourth.
                            int boulderCount = 0;
                            for(int i = 0; i < ScreenManager.SceneManager.SceneObjects.Count; ++i)
                            {
                                if (ScreenManager.SceneManager.SceneObjects[i] is Boulder )
                                {
                                    boulderCount++;
                                    (ScreenManager.SceneManager.SceneObjects[i] as Boulder).ToBeRemoved = true;
                                }

                                if (boulderCount >= 4)
                                    break;
                            }
                        }
                    }
                }
            }
            else if (m_BossWaveNumber > 6)
            {
                // From wave number 7 on, a dying stag sets stagDead and marks every boulder in the
                // scene for removal on each such frame.
                for (int i = 0; i < m_Enemies.Count; ++i)
                {
                    if (m_Enemies[i] is Stag)
                    {
                        if (m_Enemies[i].CurrentState == EnemyState.Dying)
                        {
                            stagDead = true;

                            for (int j = 0; j < ScreenManager.SceneManager.SceneObjects.Count; ++j)
                            {
                                if (ScreenManager.SceneManager.SceneObjects[j] is Boulder)
                                {
                                    (ScreenManager.SceneManager.SceneObjects[j] as Boulder).ToBeRemoved = true;
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enemies spawned mid-level must be added in all three places: the scene draws and updates
        /// them, m_Enemies feeds the wave and camera checks, and m_Colliders lets DoCollision test
        /// them, because UpdateColliderList is not run again for them.
        /// </summary>
        void AddEnemy(Enemy enemy)
        {
            ScreenManager.SceneManager.AddSceneObject(enemy);
            m_Enemies.Add(enemy);
            for (int i = 0; i < enemy.m_Colliders.Count; i++)
            {
                  m_Colliders.Add(enemy.m_Colliders[i]);
            }
        }
    }
}
