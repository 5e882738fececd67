/*
 * Runs the game loop. The constructor sizes the back buffer. Initialize picks keyboard or gamepad
 * mode, builds the sprite batch and screen manager, queues the first screen, and starts audio,
 * stats, the auto tester and gamer services. LoadContent preloads shared textures, and Update
 * ticks the global audio, rumble and test systems after the screen manager. Draw adds a debug
 * overlay and a screenshot key on top of the screens, and exiting saves the current game.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GameStateManagement;

namespace Lumberjack
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Lumberjack : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch m_SpriteBatch;
        ScreenManager m_ScreenManager;

        bool m_ScreenshotKeyPressed;

        #region interface properties

        public GraphicsDeviceManager Graphics
        {
            get { return graphics; }
            set { graphics = value; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return m_SpriteBatch; }
            set { m_SpriteBatch = value; }
        }

        #endregion

        #region constructor

        public Lumberjack()
        {
            graphics = new GraphicsDeviceManager(this);
            // The window size comes from global constants, so the safe border and debug label use
            // the same dimensions.
            graphics.PreferredBackBufferWidth = Globals.SCREEN_WIDTH;
            graphics.PreferredBackBufferHeight = Globals.SCREEN_HEIGHT;
            Content.RootDirectory = "Content";
        }

        #endregion

        #region initialize

        protected override void Initialize()
        {
            // Pushes the requested trial flag into the Guide simulation and reads back the
            // effective mode, so Globals.TRIAL ends up holding what Guide reports.
            Guide.SimulateTrialMode = Globals.TRIAL;
            Globals.TRIAL = Guide.IsTrialMode;

            // Keyboard controls are chosen only when no gamepad is connected at startup.
            Globals.PC_CONTROLS = !CheckForAnyControllers();

            m_SpriteBatch = new SpriteBatch( GraphicsDevice );
            m_ScreenManager = new ScreenManager(this);

            // With keyboard controls the save device is set up for player one here and the splash
            // screen is skipped; otherwise the splash screen runs first.
            if (Globals.PC_CONTROLS)
            {
                if (!Globals.SaveDeviceInitialized)
                {
                    Globals.InitSaveDevice(PlayerIndex.One, this);
                }
                m_ScreenManager.AddScreen(new MainMenuScreen(), PlayerIndex.One);
            }
            else
            {
                m_ScreenManager.AddScreen(new SplashScreen(), PlayerIndex.One);
            }
            // Registering the manager as a component lets base.Update and base.Draw drive it each
            // frame.
            Components.Add(m_ScreenManager);
            
            Audio.Init("Content\\Audio\\Lumberjack.xgs", "Content\\Audio\\Wave Bank.xwb", "Content\\Audio\\Sound Bank.xsb");
            
            Stats.Init();

            AutoTester.Init();

            // Guide calls, such as the trial check in Update, depend on this component being
            // registered.
            Components.Add(new GamerServicesComponent(this));

            Globals.GraphicsDevice = graphics.GraphicsDevice;
            
            // Called last so the components added above are initialized by the base class, which
            // then also calls LoadContent.
            base.Initialize();
        }

        #endregion

        #region content

        /// <summary>
        /// The loaded textures are discarded; the calls only fill the content manager's cache, so
        /// later loads of the same asset names return the cached copies.
        /// </summary>
        protected override void LoadContent()
        {
            // particle textures
            Content.Load<Texture2D>("Textures/Particles/drop1");
            Content.Load<Texture2D>("Textures/Particles/mist1");
            Content.Load<Texture2D>("Textures/Particles/mist2");
            Content.Load<Texture2D>("Textures/Particles/mist3");
            Content.Load<Texture2D>("Textures/Particles/mist4");
            Content.Load<Texture2D>("Textures/Particles/splatter1");
            Content.Load<Texture2D>("Textures/Particles/splatter2");
            Content.Load<Texture2D>("Textures/Particles/splatter3");
            Content.Load<Texture2D>("Textures/Particles/splatter4");
            Content.Load<Texture2D>("Textures/Particles/splatter5");

            Content.Load<Texture2D>("Textures/Objects/rock");
            Content.Load<Texture2D>("Textures/Objects/arrow");

            Content.Load<Texture2D>("Textures/UI/endLevelFrame");
            Content.Load<Texture2D>("Textures/UI/missionComplete");

            Content.Load<Texture2D>("Textures/Panels/intro1");
            Content.Load<Texture2D>("Textures/Panels/intro2");
            Content.Load<Texture2D>("Textures/Panels/intro3");
            Content.Load<Texture2D>("Textures/Panels/intro4");
            Content.Load<Texture2D>("Textures/Panels/intro5");
            Content.Load<Texture2D>("Textures/Panels/intro6");
            Content.Load<Texture2D>("Textures/Panels/intro7");

            Content.Load<Texture2D>("Textures/Panels/outro1");
            Content.Load<Texture2D>("Textures/Panels/outro2");
            Content.Load<Texture2D>("Textures/Panels/outro3");
            Content.Load<Texture2D>("Textures/Panels/outro4");
            Content.Load<Texture2D>("Textures/Panels/outro5");

        }

        protected override void UnloadContent()
        {
        }

        #endregion

        #region Pc supporT

        /// <summary>
        /// Checks slots 0 up to InputState.MaxInputs minus one, each cast to a PlayerIndex, and
        /// returns true at the first connected gamepad.
        /// </summary>
        bool CheckForAnyControllers ()
        {
            for (int i = 0; i < InputState.MaxInputs; i++)
            {
                if(GamePad.GetCapabilities((PlayerIndex)i).IsConnected)
                    return true;
            }
            return false;
        }
        #endregion
        #region update / draw

        protected override void Update(GameTime gameTime)
        {
            // The base call runs the screen manager and the other components before the global
            // systems below.
            base.Update(gameTime);

            Audio.Update(gameTime);

            RumbleManager.Update(gameTime);

            AutoTester.Update(gameTime);

            // see if we should still be in trial mode
            Globals.TRIAL = Guide.IsTrialMode;

            return;
        }


        protected override void Draw(GameTime gameTime)
        {
            // Screens are drawn first, so the debug overlay and label land on top.
            base.Draw(gameTime);

            if (Globals.DEBUG)
            {
                DrawSafeBorder();
                m_SpriteBatch.Begin();

                string debugText = "DEBUG";
                // The 0.25 scale applies to both size and offset, which right-aligns the label;
                // e.g. a measured width of 200 becomes 50 and is drawn 50 pixels left of the right
                // edge.
                m_SpriteBatch.DrawString(m_ScreenManager.Font, debugText,
                    new Vector2(Globals.SCREEN_WIDTH - (m_ScreenManager.Font.MeasureString(debugText).X * 0.25f), 0),
                    Color.Red, 0.0f, Vector2.Zero, 0.25f, SpriteEffects.None, 0.0f);
                m_SpriteBatch.End();
            }
            // Edge-triggered: a capture happens only on the frame P goes down, and holding P does
            // not repeat it until the key is released.
            if (Keyboard.GetState().IsKeyDown(Keys.P))
            {
                if (!m_ScreenshotKeyPressed)
                {
                    Utils.TakeScreenCap(GraphicsDevice);
                }
                m_ScreenshotKeyPressed = true;
            }
            else
            {
                m_ScreenshotKeyPressed = false;
            }
        }

        /// <summary>
        /// Shades everything outside the title safe area with four translucent strips: full-width
        /// bands above and below it, then left and right bands spanning only its height so the
        /// corners are not shaded twice.
        /// </summary>
        private void DrawSafeBorder()
        {
            m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            
            m_SpriteBatch.Draw(m_ScreenManager.BlankTexture,
                new Rectangle(0, 0,
                    Globals.SCREEN_WIDTH, GraphicsDevice.Viewport.TitleSafeArea.Top),
                new Color(64, 64, 0, 64));

            m_SpriteBatch.Draw(m_ScreenManager.BlankTexture,
                new Rectangle(0, GraphicsDevice.Viewport.TitleSafeArea.Bottom,
                    Globals.SCREEN_WIDTH, Globals.SCREEN_HEIGHT - GraphicsDevice.Viewport.TitleSafeArea.Bottom),
                new Color(64, 64, 0, 64));

            m_SpriteBatch.Draw(m_ScreenManager.BlankTexture,
                new Rectangle(0, GraphicsDevice.Viewport.TitleSafeArea.Top,
                    GraphicsDevice.Viewport.TitleSafeArea.Left, GraphicsDevice.Viewport.TitleSafeArea.Height),
                new Color(64, 64, 0, 64));

            // The width is the gap from the safe area's right edge to the screen edge; e.g. a
            // right edge of 1216 on a 1280-wide screen gives a 64-pixel strip.
            m_SpriteBatch.Draw(m_ScreenManager.BlankTexture,
                new Rectangle(GraphicsDevice.Viewport.TitleSafeArea.Right, GraphicsDevice.Viewport.TitleSafeArea.Top,
                    Globals.SCREEN_WIDTH - GraphicsDevice.Viewport.TitleSafeArea.Right, GraphicsDevice.Viewport.TitleSafeArea.Height),
                new Color(64, 64, 0, 64));

            m_SpriteBatch.End();
        }

        #endregion

        #region exit

        protected override void OnExiting(Object sender, ExitingEventArgs args)
        {
            base.OnExiting(sender, args);
            // Saves the current slot after the base exit handling.
            Globals.SaveGame(Globals.CurrentSave);
        }

        #endregion
    }
}
