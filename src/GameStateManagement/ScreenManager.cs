#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Lumberjack;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen instances. It keeps
    /// a stack of screens, calls their Update and Draw methods at the right times, and routes
    /// input to the topmost screen that has the focus. It also owns what every screen shares:
    /// the sprite batch, the menu font, the UI textures and the scene manager.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        InputState input = new InputState();

        SpriteBatch spriteBatch;
        SpriteFont font;
        Texture2D blankTexture;
        Texture2D selectTexture;
        Texture2D aButton;
        Texture2D bButton;
        Texture2D leftMouse;
        Texture2D rightMouse;

        SceneManager sceneManager;

        bool isInitialized;

        #endregion

        #region Properties

        /// <summary>
        /// Shared by all screens, so each of them need not make its own.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public SpriteFont Font
        {
            get { return font; }
        }

        /// <summary>
        /// The white pixel that screens tint for fades, bars and panels.
        /// </summary>
        public Texture2D BlankTexture
        {
            get { return blankTexture; }
        }

        public Texture2D SelectTexture
        {
            get { return selectTexture; }
        }

        public Texture2D AButton
        {
            get { return aButton; }
        }

        public Texture2D BButton
        {
            get { return bButton; }
        }

        public Texture2D LeftMouse
        {
            get { return leftMouse; }
        }

        public Texture2D RightMouse
        {
            get { return rightMouse; }
        }

        /// <summary>
        /// The game scene, made and initialised when the content loads, before any screen loads
        /// its own.
        /// </summary>
        public SceneManager SceneManager
        {
            get { return sceneManager; }
        }

        #endregion

        #region Initialization

        public ScreenManager(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }

        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = content.Load<SpriteFont>("Fonts/menufont");
            blankTexture = content.Load<Texture2D>("Textures/blank");
            selectTexture = content.Load<Texture2D>("Textures/UI/select");
            aButton = content.Load<Texture2D>("Textures/UI/aButton");
            bButton = content.Load<Texture2D>("Textures/UI/bButton");
            leftMouse = content.Load<Texture2D>("Textures/UI/leftMouse");
            rightMouse = content.Load<Texture2D>("Textures/UI/rightMouse");

            sceneManager = new SceneManager(Game);
            sceneManager.Init();

            // Screens added before the content was ready load theirs now.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Reads the input once, updates every screen from the top down, and gives the input to
        /// the topmost screen that is on.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            input.Update();

            // A copy, so screens can add or remove screens while being updated.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            while (screensToUpdate.Count > 0)
            {
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // The first screen on gets the input; the ones below it have lost the focus.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input, gameTime);

                        otherScreenHasFocus = true;
                    }

                    // A popup leaves the screens below it on.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        #endregion

        #region Public Methods

        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        /// <summary>
        /// Removes the screen at once; ExitScreen is the way to let it transition off first.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            screensToUpdate.Remove(screen);
        }

        /// <summary>
        /// A copy of the stack, bottom first, for walking it while it changes.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Darkens what has been drawn so far; alpha 1 leaves it black.
        /// </summary>
        public void FadeBackBufferToBlack(float alpha)
        {
            spriteBatch.Begin();

            spriteBatch.Draw(blankTexture, Globals.SCREEN_RECT, Color.Black * alpha);

            spriteBatch.End();
        }

        #endregion
    }
}
