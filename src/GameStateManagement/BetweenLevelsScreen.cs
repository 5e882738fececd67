/*
 * Shows the end-of-level summary over the still-updating scene, then a short card for the next
 * level, using a per-frame state machine in Update whose flags and timers Draw only reads.
 * summaryAlpha fades the summary in. At full opacity, trial builds from level 4 start the
 * staggered reveal of the kills, deaths, time and random rows, while other levels except 20 invoke
 * OnFullyFadedIn, and the reveal itself waits for StartBullets. HandleInput accepts one
 * confirmation at full opacity: it sets summaryDismissed and resets the fade and timer, and Update
 * then reveals the next level number and name before calling ExitScreen. Trial builds past level 3
 * also load a sell screen on that press.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Lumberjack;
#endregion

namespace GameStateManagement
{
    class BetweenLevelsScreen : GameScreen
    {
        ContentManager content;
        /// <summary>
        /// False during the stats summary and true once the player confirms. It selects which half
        /// of Update runs, which music state is requested, whether the next-level text is drawn,
        /// and whether the last row still zooms.
        /// </summary>
        private bool summaryDismissed;
        /// <summary>
        /// Holds the sine of total game time times promptHoverSpeed, so it swings between -1 and 1.
        /// Draw multiplies it by promptHoverAmplitude to bob the prompt up to 4 pixels and reuses
        /// it to pulse the row icons. It is only refreshed while the summary is up.
        /// </summary>
        private float promptHover;
        private float promptHoverSpeed;
        private float promptHoverAmplitude;

        private Vector2 levelNumberPosition;
        private Vector2 levelNamePosition;
        private Vector2 levelNumberTarget;
        private Vector2 levelNameTarget;

        private int levelNumber;
        private string levelName;
        /// <summary>
        /// Seconds the next-level card stays after dismissal. It counts down from 2.5 only in the
        /// post-summary phase, and ExitScreen is called once it reaches zero.
        /// </summary>
        private float levelNameStayTime;
        private bool showingLevelNumber;
        private bool showingLevelName;

        /// <summary>
        /// Reveal flags for the four summary rows. Update sets them strictly in the order kills,
        /// deaths, time, random, and Draw treats the last one set as the row to zoom.
        /// </summary>
        private bool deathsShowing;
        private bool killsShowing;
        private bool timeShowing;
        private bool randomShowing;
        /// <summary>
        /// Text scale multiplier for the newest row. Each reveal sets it to 5 and it drops by
        /// zoomSpeed per second, so at 40 it is back to 1 after (5 - 1) / 40 = 0.1 s.
        /// </summary>
        private float zoom;
        private float zoomSpeed;

        /// <summary>
        /// Gates the row-reveal countdown; no summary row appears until StartBullets sets it.
        /// </summary>
        private bool startBullets;
        /// <summary>
        /// Seconds between successive reveals, shared by the summary rows and the next-level text.
        /// levelNameTimer holds the time left and is reset to this value after each tick.
        /// </summary>
        private float levelNameDelay;
        private float levelNameTimer;

        /// <summary>
        /// Fade factor from 0 to 1 for the summary. Draw scales every summary colour by it and
        /// draws the next-level text with 1 - summaryAlpha. Dismissal sets it back to 0 and nothing
        /// raises it again, so the summary disappears and the next-level text is drawn fully
        /// opaque.
        /// </summary>
        private float summaryAlpha;
        private float summaryFadeSpeed;

        /// <summary>
        /// Placeholders; LoadContent replaces both with a randomly picked word pair shown as the
        /// fourth summary row.
        /// </summary>
        private string loadingText1 = "???";
        private string loadingText2 = "FUCK";

        /// <summary>
        /// Must be assigned before LoadContent, which looks up levelName from it. It also decides
        /// the trial cutoff and the level-20 case in Update and HandleInput.
        /// </summary>
        public int LevelNumber
        {
            get { return levelNumber; }
            set { levelNumber = value; }
        }

        /// <summary>
        /// The stats are read on every Draw, so a value set after the screen is added still shows.
        /// </summary>
        public int Kills
        {
            get { return kills; }
            set { kills = value; }
        }
        public int Deaths
        {
            get { return deaths; }
            set { deaths = value; }
        }
        public float TimeInSeconds
        {
            get { return timeInSeconds; }
            set { timeInSeconds = value; }
        }

        /// <summary>
        /// Players whose controllers get a rumble on each row reveal: one event per entry, keyed
        /// "bullet_" plus its list index.
        /// </summary>
        private List<PlayerIndex> m_PlayerIndices;

        Texture2D frameTexture;
        Texture2D missionTexture;
        Texture2D confirmSummary;
        Texture2D skullTexture;
        Texture2D timeTexture;

        /// <summary>
        /// Wood-chip particles burst at the icon of each newly revealed row; updated and drawn
        /// every frame in both phases.
        /// </summary>
        Emitter woodEmitter;

        private int kills;
        private int deaths;
        private float timeInSeconds;

        /// <summary>
        /// Invoked on the single frame summaryAlpha first reaches 1, except on level 20 and on
        /// trial builds from level 4. Outside the trial path the rows only start revealing once
        /// something calls StartBullets, for example this handler.
        /// </summary>
        public delegate void OnFullyFadedInDelegate(BetweenLevelsScreen screen);
        public OnFullyFadedInDelegate OnFullyFadedIn;

        /// <summary>
        /// Only the player list comes through the constructor; level number and stats are set
        /// through properties. levelNameTimer starts at the full delay, so the first row appears
        /// 0.6 s after StartBullets.
        /// </summary>
        public BetweenLevelsScreen(List<PlayerIndex> players)
        {
            m_PlayerIndices = players;

            summaryDismissed = false;
            promptHover = 0.0f;
            promptHoverSpeed = 3.0f;
            summaryAlpha = 0.0f;
            levelNameStayTime = 2.5f;
            summaryFadeSpeed = 1.0f;
            promptHoverAmplitude = 4.0f;
            levelNameDelay = 0.6f;
            levelNameTimer = levelNameDelay;
            zoom = 1.0f;
            zoomSpeed = 40.0f;
            startBullets = false;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // Uses a ContentManager owned by this screen, so UnloadContent releases only what this
            // screen loaded.
            content = new ContentManager(ScreenManager.Game.Services, "Content");

            frameTexture = content.Load<Texture2D>("Textures/UI/endLevelFrame");
            missionTexture = content.Load<Texture2D>("Textures/UI/missionComplete");
            confirmSummary = content.Load<Texture2D>("Textures/UI/confirmSummary");
            timeTexture = content.Load<Texture2D>("Textures/UI/timeIcon");
            skullTexture = content.Load<Texture2D>("Textures/UI/skullIcon");

            // Candidate word pairs for the fourth summary row; one is chosen by random index on
            // each load.
            List<StringPair> camperPairs = new List<StringPair>();
            camperPairs.Add(new StringPair("WOOD", "CHOPPED"));
            camperPairs.Add(new StringPair("BEARD", "GROWN"));
            camperPairs.Add(new StringPair("SHOES", "WORN"));
            camperPairs.Add(new StringPair("HAT", "WARM"));
            camperPairs.Add(new StringPair("BODY", "READY"));
            camperPairs.Add(new StringPair("FACE", "RUGGED"));
            camperPairs.Add(new StringPair("HAIR", "SILKY"));
            camperPairs.Add(new StringPair("SKIN", "DRY"));
            camperPairs.Add(new StringPair("BEER", "DRUNK"));
            camperPairs.Add(new StringPair("SOCKS", "WET"));
            camperPairs.Add(new StringPair("SET UP US", "THE BOMB"));
            camperPairs.Add(new StringPair("EYES", "DRY"));
            camperPairs.Add(new StringPair("HOPES", "HIGH"));

            int index = Globals.RandIntRange(0, camperPairs.Count);
            loadingText1 = camperPairs[index].s1;
            loadingText2 = camperPairs[index].s2;

            levelName = Globals.QueryLevelFunnyName(levelNumber);

            // Clearing every reveal flag here means each load starts with no rows and no
            // next-level text shown.
            showingLevelName = false;
            showingLevelNumber = false;

            deathsShowing = false;
            killsShowing = false;
            timeShowing = false;
            randomShowing = false;

            woodEmitter = new Emitter(new string[7]{ 
                "Particles/wood1", 
                "Particles/wood2", 
                "Particles/wood3",
                "Particles/wood4", 
                "Particles/wood5",
                "Particles/wood6",
                "Particles/wood7"}, false, 33, 43, false);
            // The "hit" type configured here is what Update fires, four at a time, at a revealed
            // row's icon.
            woodEmitter.NewType("hit", new int[1] { 0 },false);
            woodEmitter.SetAlpha("hit", 1.0f, 0.0f);
            woodEmitter.SetColor("hit", Color.White, Color.White);
            woodEmitter.SetMotion("hit", -(float)Math.PI / 2.0f, 512.0f, 1.0f, 0.0f, (float)Math.PI / 4.0f, 0.0f, 0.0f, 0.1f);
            woodEmitter.SetGravity("hit", new Vector2(0.0f, 15.0f));
            woodEmitter.Load(content);
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
            // Releases everything loaded through this screen's content manager, including the wood
            // particle textures passed to the emitter.
            content.Unload();
        }
      
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Music is only driven while this screen is visible and not exiting: the level-clear
            // state during the summary, then the level state after dismissal.
            if (!IsExiting && !coveredByOtherScreen)
            {
                if (!summaryDismissed)
                {
                    Audio.SetState(Lumberjack.MusicState.LevelClearMusic);
                }
                else
                {
                    Audio.SetState(Lumberjack.MusicState.LevelMusic);
                }
            }

            ScreenManager.SceneManager.Update(gameTime, true);

            // Eases the newest row's text from 5 back to 1 and clamps it so it never shrinks below
            // normal size.
            if (zoom > 1.0f)
            {
                zoom -= (float)gameTime.ElapsedGameTime.TotalSeconds * zoomSpeed;
                if (zoom <= 1.0f)
                {
                    zoom = 1.0f;
                }
            }

            if (!summaryDismissed)
            {
                promptHover = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * promptHoverSpeed);

                // Row reveal: each time the countdown reaches zero it is reset to levelNameDelay
                // and the first hidden row is shown. With a 0.6 s delay, the rows appear 0.6, 1.2,
                // 1.8 and 2.4 s after StartBullets. Once all four show, the timer keeps cycling
                // with no effect.
                if (levelNameTimer >= 0)
                {
                    if (startBullets == true)
                    {
                        levelNameTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    }

                    if (levelNameTimer <= 0)
                    {
                        levelNameTimer = levelNameDelay;

                        // Every branch does the same four things for its row: restarts the zoom at
                        // 5, plays the hit sound, queues a rumble per player, and bursts four
                        // chips at that row's icon (y 368, 416, 464, 501).
                        if (!killsShowing)
                        {
                            zoom = 5.0f;
                            killsShowing = true;
                            Audio.PlaySound("hit_wood");
                            for (int i = 0; i < m_PlayerIndices.Count; i++)
                            {
                                RumbleManager.AddRumbleEvent("bullet_" + i, new RumbleEvent(1f, 1.0f, 0f, 0f, 0.05f, m_PlayerIndices[i]));
                            }
                            woodEmitter.m_Offset = new Vector2(449, 368);
                            for (int i = 0; i < 4; i++)
                            {
                                woodEmitter.Emit("hit", false);
                            }
                        }
                        else if (!deathsShowing)
                        {
                            zoom = 5.0f;
                            deathsShowing = true;
                            Audio.PlaySound("hit_wood");
                            for (int i = 0; i < m_PlayerIndices.Count; i++)
                            {
                                RumbleManager.AddRumbleEvent("bullet_" + i, new RumbleEvent(1f, 1.0f, 0f, 0f, 0.05f, m_PlayerIndices[i]));
                            }
                            woodEmitter.m_Offset = new Vector2(449, 416);
                            for (int i = 0; i < 4; i++)
                            {
                                woodEmitter.Emit("hit", false);
                            }
                        }
                        else if (!timeShowing)
                        {
                            zoom = 5.0f;
                            timeShowing = true;
                            Audio.PlaySound("hit_wood");
                            for (int i = 0; i < m_PlayerIndices.Count; i++)
                            {
                                RumbleManager.AddRumbleEvent("bullet_" + i, new RumbleEvent(1f, 1.0f, 0f, 0f, 0.05f, m_PlayerIndices[i]));
                            }
                            woodEmitter.m_Offset = new Vector2(449, 464);
                            for (int i = 0; i < 4; i++)
                            {
                                woodEmitter.Emit("hit", false);
                            }
                        }
                        else if (!randomShowing)
                        {
                            zoom = 5.0f;
                            randomShowing = true;
                            Audio.PlaySound("hit_wood");
                            for (int i = 0; i < m_PlayerIndices.Count; i++)
                            {
                                RumbleManager.AddRumbleEvent("bullet_" + i, new RumbleEvent(1f, 1.0f, 0f, 0f, 0.05f, m_PlayerIndices[i]));
                            }
                            woodEmitter.m_Offset = new Vector2(449, 501);
                            for (int i = 0; i < 4; i++)
                            {
                                woodEmitter.Emit("hit", false);
                            }
                        }
                    }
                }

                // Fades in at summaryFadeSpeed per second and clamps to exactly 1, so at speed 1
                // the fade takes one second.
                if (summaryAlpha < 1.0f)
                {
                    summaryAlpha += (float)gameTime.ElapsedGameTime.TotalSeconds * summaryFadeSpeed;
                    summaryAlpha = Math.Min(summaryAlpha, 1.0f);
                    // Exact equality is safe here because of the clamp. It holds on only one
                    // frame, since the enclosing check stops running once alpha is 1, so
                    // StartBullets or OnFullyFadedIn fires once.
                    if (summaryAlpha == 1.0f)
                    {
                        if (levelNumber != 20)
                        {
                            if (levelNumber >= 4 && Globals.TRIAL)
                            {
                                StartBullets();
                            }
                            else
                            {
                                OnFullyFadedIn(this);
                            }
                        }
                    }
                }
            }
            else
            {
                // After dismissal, except on level 20, the same timer runs without waiting for
                // StartBullets. It shows the next level number at 0.6 s and its name at 1.2 s, and
                // the screen exits once levelNameStayTime (2.5 s) runs out.
                if (levelNumber != 20)
                {
                    
                    if (levelNameTimer >= 0)
                    {
                        levelNameTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;

                        if (levelNameTimer <= 0)
                        {
                            levelNameTimer = levelNameDelay;

                            if (!showingLevelNumber)
                            {
                                showingLevelNumber = true;
                                Audio.PlaySound("hit_wood");

                            }
                            else if (!showingLevelName)
                            {
                                showingLevelName = true;
                                Audio.PlaySound("hit_wood");
                            }
                        }
                    }

                    levelNamePosition.X = MathHelper.Lerp(levelNamePosition.X, levelNameTarget.X, 0.99f);
                    levelNamePosition.Y = MathHelper.Lerp(levelNamePosition.Y, levelNameTarget.Y, 0.99f);
                    levelNumberPosition.X = MathHelper.Lerp(levelNumberPosition.X, levelNumberTarget.X, 0.99f);
                    levelNumberPosition.Y = MathHelper.Lerp(levelNumberPosition.Y, levelNumberTarget.Y, 0.99f);
                    levelNameStayTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (levelNameStayTime <= 0)
                    {
                        ExitScreen();
                    }
                }

            }

            // Particles keep moving in both phases so a burst can finish after the summary is
            // dismissed.
            woodEmitter.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Immediate sorting draws in call order, so each later draw lands on top of the
            // earlier ones; sampling is point-filtered.
            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);

            // Full-screen black overlay whose opacity follows summaryAlpha. Every tint below
            // scales RGB and alpha together by summaryAlpha, which is how XNA's premultiplied
            // AlphaBlend fades a sprite evenly.
            ScreenManager.SpriteBatch.Draw(ScreenManager.BlankTexture, Globals.SCREEN_RECT, new Color(0, 0, 0, (int)(255 * summaryAlpha)));
            
            ScreenManager.SpriteBatch.Draw(frameTexture,
                                    new Vector2(Globals.SCREEN_WIDTH, Globals.SCREEN_HEIGHT) * 0.5f,
                                    null,
                                    new Color((int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha)),
                                    0f,
                                    new Vector2(frameTexture.Width, frameTexture.Height) * 0.5f,
                                    1f,
                                    SpriteEffects.None,
                                    0f);

            ScreenManager.SpriteBatch.Draw(missionTexture,
                                    new Vector2(Globals.SCREEN_WIDTH * 0.5f, 156),
                                    null,
                                    new Color((int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha)),
                                    0f,
                                    new Vector2(missionTexture.Width, missionTexture.Height) * 0.5f,
                                    1f,
                                    SpriteEffects.None,
                                    0f);

            // Gamepad play gets the prompt texture, keyboard play gets half-scale text. Both bob
            // around y 598 by promptHover times the amplitude.
            if (Globals.PC_CONTROLS == false)
            {
                ScreenManager.SpriteBatch.Draw(confirmSummary,
                                        new Vector2(Globals.SCREEN_WIDTH * 0.5f, 598 + (int)(promptHover*promptHoverAmplitude)),
                                        null,
                                        new Color((int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha)),
                                        0f,
                                        new Vector2(confirmSummary.Width, confirmSummary.Height) * 0.5f,
                                        1f,
                                        SpriteEffects.None,
                                        0f);
            }
            else
            {
                string text = "Press SPACE to continue";
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font,
                                        text,
                                        new Vector2(Globals.SCREEN_WIDTH * 0.5f, 598 + (int)(promptHover*promptHoverAmplitude)), 
                                        new Color((int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha)), 
                                        0f, 
                                        ScreenManager.Font.MeasureString(text) * 0.5f, 
                                        0.5f, 
                                        SpriteEffects.None, 
                                        0f);
            }

            // Number of the level just completed, drawn yellow (red and green full, blue 0) and
            // faded with the summary.
            string levelNumbah = "LEVEL " + this.levelNumber;

            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, 
                levelNumbah, 
                new Vector2(Globals.SCREEN_WIDTH * 0.5f, 298),
                new Color((int)(255 * summaryAlpha), (int)(255 * summaryAlpha), 0, (int)(255 * summaryAlpha)), 0f, 
                ScreenManager.Font.MeasureString(levelNumbah) * 0.5f, 0.65f, 
                SpriteEffects.None, 0f);
            
            // A row's text uses zoom only while it is the newest row, that is, until the next flag
            // is set. The icon pulses between 1.0 and 1.2 through (promptHover + 1) * 0.5 * 0.2.
            if (killsShowing)
            {
                float scale = 1.0f;
                if (!deathsShowing)
                {
                    scale = zoom;
                }
                ScreenManager.SpriteBatch.Draw(skullTexture, new Vector2(449, 368), null, new Color((int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha)), 0f, new Vector2(8f, 8f), 1.0f + (promptHover + 1.0f) * 0.5f * 0.2f, SpriteEffects.None, 0f);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "KILLS:", new Vector2(474, 357), new Color((int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha)), 0f, Vector2.Zero, scale * 0.55f, SpriteEffects.None, 0f);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, kills.ToString(), new Vector2(690, 357), new Color((int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha)), 0f, Vector2.Zero, scale * 0.55f, SpriteEffects.None, 0f);
            }

            if (deathsShowing)
            {
                float scale = 1.0f;
                if (!timeShowing)
                {
                    scale = zoom;
                }
                // Same skull icon as the kills row, tinted red by zeroing green and blue.
                ScreenManager.SpriteBatch.Draw(skullTexture, new Vector2(449, 416), null, new Color((int)(255 * summaryAlpha), 0, 0, (int)(255 * summaryAlpha)), 0f, new Vector2(8f, 8f), 1.0f + (promptHover + 1.0f) * 0.5f * 0.2f, SpriteEffects.None, 0f);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "DEATHS:", new Vector2(474, 405), new Color((int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha)), 0f, Vector2.Zero, scale * 0.55f, SpriteEffects.None, 0f);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, deaths.ToString(), new Vector2(690, 405), new Color((int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha)), 0f, Vector2.Zero, scale * 0.55f, SpriteEffects.None, 0f);
            }

            if (timeShowing)
            {
                float scale = 1.0f;
                if (!randomShowing)
                {
                    scale = zoom;
                }
                ScreenManager.SpriteBatch.Draw(timeTexture, new Vector2(449, 464), null, new Color((int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha)), 0f, new Vector2(8f, 8f), 1.0f + (promptHover + 1.0f) * 0.5f * 0.2f, SpriteEffects.None, 0f);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "TIME:", new Vector2(474, 453), new Color((int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha)), 0f, Vector2.Zero, scale *0.55f, SpriteEffects.None, 0f);

                // Shows the minutes component and two-digit seconds; for example, 125 s gives
                // TimeSpan 2:05 and the string "2:05", with a leading zero added when seconds are
                // below 10.
                TimeSpan timeSpan = TimeSpan.FromSeconds(timeInSeconds);
                string timeString = timeSpan.Minutes + ":" + (timeSpan.Seconds > 9 ? "" : "0") + timeSpan.Seconds;
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, timeString, new Vector2(690, 453), new Color((int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha)), 0f, Vector2.Zero, scale* 0.55f, SpriteEffects.None, 0f);
            }

            if (randomShowing)
            {
                float scale = 1.0f;
                // Last row, so it keeps zooming until the summary is dismissed rather than until
                // another row appears.
                if (!summaryDismissed)
                {
                    scale = zoom;
                }
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, loadingText1 + ":", new Vector2(474, 501), new Color((int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha)), 0f, Vector2.Zero,scale * 0.55f, SpriteEffects.None, 0f);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, loadingText2, new Vector2(690, 501), new Color((int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha), (int)(255 * summaryAlpha)), 0f, Vector2.Zero, scale *0.55f, SpriteEffects.None, 0f);
            }

            // Next-level card: the number is levelNumber + 1 in orange (255, 192, 0). Both lines
            // use 1 - summaryAlpha, which is 1 once dismissal has reset alpha to 0.
            if (summaryDismissed)
            {
                if (showingLevelNumber)
                {
                    string levelNumberText = ". LEVEL " + (this.levelNumber + 1) + " .";
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, levelNumberText, new Vector2(Globals.SCREEN_WIDTH * 0.5f, 298), new Color((int)(255 * (1.0f - summaryAlpha)), (int)(192 * (1.0f - summaryAlpha)), 0, (int)(255 * (1.0f - summaryAlpha))), 0f, ScreenManager.Font.MeasureString(levelNumberText) * 0.5f, 0.55f, SpriteEffects.None, 0f);
                }
                if (showingLevelName)
                {
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, levelName, new Vector2(Globals.SCREEN_WIDTH * 0.5f, 340), new Color((int)(255 * (1.0f - summaryAlpha)), (int)(255 * (1.0f - summaryAlpha)), (int)(255 * (1.0f - summaryAlpha)), (int)(255 * (1.0f - summaryAlpha))), 0f, ScreenManager.Font.MeasureString(levelName) * 0.5f, 0.55f, SpriteEffects.None, 0f);
                }
            }

            // Particles are drawn last so chips appear over the rows they burst from.
            woodEmitter.Draw(null, ScreenManager.SpriteBatch);

            ScreenManager.SpriteBatch.End();
        }

        public override void HandleInput(InputState input, GameTime gameTime)
        {
            base.HandleInput(input, gameTime);

            // Input is ignored until the fade completes. Dismissal resets summaryAlpha to 0, which
            // also blocks every later press, so only one confirmation is handled.
            if (summaryAlpha >= 1.0f)
            {
                PlayerIndex playerIndex;

                // An enabled AutoTester counts as a press on every eligible frame.
                bool continuePressed =
                    input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex)
                    || input.IsNewKeyPress(Keys.Space, ControllingPlayer, out playerIndex)
                    || AutoTester.Enabled;

                if (continuePressed)
                {
                    if (!summaryDismissed)
                    {
                        summaryDismissed = true;
                        summaryAlpha = 0;
                        // Restarting the timer gives the full delay before the next level number
                        // appears.
                        levelNameTimer = levelNameDelay;
                    }

                    // Trial builds past level 3 load a sell screen on the same press; when it
                    // exits, OnSellScreenExit loads the main menu.
                    if (Globals.TRIAL && levelNumber > 3)
                    {
                        SellScreen screen = new SellScreen();
                        screen.OnExit += new SellScreen.OnExitDelegate(OnSellScreenExit);
                        LoadingScreen.Load(ScreenManager, false, this.ControllingPlayer, new GameScreen[] { screen });
                    }

                }
            }
        }

        /// <summary>
        /// Starts the row-reveal countdown in Update; calling it again changes nothing.
        /// </summary>
        public void StartBullets()
        {
            startBullets = true;
        }

        void OnSellScreenExit()
        {
            LoadingScreen.Load(ScreenManager, false, ControllingPlayer, new GameScreen[] { new MainMenuScreen() });
        }
    }
}
