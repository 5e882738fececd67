/*
 * Shows an "About" menu screen: it loads three textures into its own content manager, draws them
 * centred over the scene with a Back prompt, and keeps the menu music state set while the screen
 * is on top. Loading and unloading are paired, so the textures live only as long as the screen.
 * All drawing fades with the screen's transition alpha.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lumberjack;

namespace GameStateManagement
{
    class AboutScreen : MenuScreen
    {
        #region Fields

        ContentManager content;
        MenuEntry continueGameMenuEntry;
        MenuEntry unlockGameMenuEntry;
        Texture2D logoTexture;
        Texture2D pelnozoLogo;
        Texture2D creditsTexture;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public AboutScreen()

            : base("About")
        {
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            // A private ContentManager rooted at "Content" lets content.Unload free only what this
            // screen loaded. LoadContent must run before Draw, or the texture fields are still
            // null.
            content = new ContentManager(ScreenManager.Game.Services, "Content");

            logoTexture = content.Load<Texture2D>("Textures/UI/logo");
            pelnozoLogo = content.Load<Texture2D>("Textures/pelnozo128");
            creditsTexture = content.Load<Texture2D>("Textures/credits");
            
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();

            content.Unload();
        }


        #endregion


        #region Update and Draw

        /// <summary>
        /// Updates the screen and keeps the menu music playing while it is visible.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The music state is set only while this screen is not exiting and nothing covers it,
            // so a screen pushed on top, or the exit transition, can choose its own music.
            if(!IsExiting && !coveredByOtherScreen)
            {
                Audio.SetState(Lumberjack.MusicState.MenuMusic);
            }
        }

        /// <summary>
        /// Draws the about screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // The scene is drawn first so the logos and credits appear on top of it.
            ScreenManager.SceneManager.Draw(spriteBatch, gameTime, false);

            // Point sampling keeps the pixel art sharp, and one Begin/End pair wraps all of this
            // screen's sprites.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
            // Each texture uses half its size as its origin, so the given position is its centre.
            // Multiplying White by TransitionAlpha fades it with the screen.
            spriteBatch.Draw(pelnozoLogo, new Vector2(Globals.SCREEN_WIDTH * 0.5f, 145.0f), null, Color.White * TransitionAlpha, 0.0f, new Vector2(pelnozoLogo.Width, pelnozoLogo.Height) * 0.5f, 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.Draw(logoTexture, new Vector2(Globals.SCREEN_WIDTH * 0.5f, 270.0f), null, Color.White * TransitionAlpha, 0.0f, new Vector2(logoTexture.Width, logoTexture.Height) * 0.5f, 1.0f, SpriteEffects.None, 0.0f);
            // The credits sit 100 pixels below the vertical centre of the screen.
            spriteBatch.Draw(creditsTexture, new Vector2(Globals.SCREEN_WIDTH * 0.5f, Globals.SCREEN_HEIGHT * 0.5f  + 100.0f), null, Color.White * TransitionAlpha, 0.0f, new Vector2(creditsTexture.Width, creditsTexture.Height) * 0.5f, 1.0f, SpriteEffects.None, 0.0f);

            // The button icon and the Back label use fixed pixel positions, with the label drawn
            // at half scale.
            spriteBatch.Draw(ScreenManager.BButton, new Vector2(1000, 584), null, Color.White * TransitionAlpha, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(ScreenManager.Font, "Back", new Vector2(1040, 590), Color.White * TransitionAlpha, 0.00f, Vector2.Zero, 0.5f, SpriteEffects.None, 0.0f);

            spriteBatch.End();
        }


        

        #endregion

        #region Handle Input

        /// <summary>
        /// Input handling is left entirely to MenuScreen.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            base.HandleInput(input, gameTime);
        }

        #endregion
    }
}
