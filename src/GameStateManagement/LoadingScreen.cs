#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lumberjack;
#endregion

namespace GameStateManagement
{
	/// <summary>
	/// The loading screen coordinates transitions between the menu system and the
	/// game itself. Normally one screen will transition off at the same time as
	/// the next screen is transitioning on, but for larger transitions that can
	/// take a longer time to load their data, we want the menu system to be entirely
	/// gone before we start loading the game. This is done as follows:
	/// 
	/// - Tell all the existing screens to transition off.
	/// - Activate a loading screen, which will transition on at the same time.
	/// - The loading screen watches the state of the previous screens.
	/// - When it sees they have finished transitioning off, it activates the real
	///   next screen, which may take a long time to load its data. The loading
	///   screen will be the only thing displayed while this load is taking place.
	/// </summary>
	class LoadingScreen : GameScreen
	{
		#region Fields


		/// <summary>
		/// When true, Draw shows the loading message. Quick loads skip it to avoid a one-frame
		/// flash.
		/// </summary>
		bool loadingIsSlow;
		/// <summary>
		/// Set in Draw and acted on in the next Update, so at least one frame is drawn with only
		/// this screen.
		/// </summary>
		bool otherScreensAreGone;
		GameScreen[] screensToLoad;

		#endregion

		#region Initialization

		/// <summary>
		/// The constructor is private: loading screens should
		/// be activated via the static Load method instead.
		/// </summary>
		private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
							  GameScreen[] screensToLoad)
		{
			this.loadingIsSlow = loadingIsSlow;
			this.screensToLoad = screensToLoad;

			// Half-second fade-in, running alongside the old screens' fade-out.
			this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
		}


		/// <summary>
		/// Activates the loading screen.
		/// </summary>
		public static void Load(ScreenManager screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
		{
			// Tell all the current screens to transition off.
			foreach( GameScreen screen in screenManager.GetScreens( ) )
				screen.ExitScreen( );

			// Create and activate the loading screen.
			LoadingScreen loadingScreen = new LoadingScreen( screenManager, loadingIsSlow, screensToLoad );
			// Added after ExitScreen is called on every screen, so this screen survives the
			// clear-out.
			screenManager.AddScreen( loadingScreen, controllingPlayer );
			// Shared static texture for every loading screen. Draw expects Load to have run first,
			// because the constructor is private.
			playerIdleSheet = screenManager.Game.Content.Load<Texture2D>( "Textures/Actors/Player/red/base_idle_sheet" );
		}

		#endregion

		#region Update and Draw
		/// <summary>
		/// Updates the loading screen.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			if( otherScreensAreGone )
			{
				// Removed before the new screens are added, so they never see it in the screen
				// list.
				ScreenManager.RemoveScreen(this);

				foreach (GameScreen screen in screensToLoad)
				{
					if (screen != null)
					{
						// Null entries in screensToLoad are skipped, so callers may pass optional
						// screens.
						ScreenManager.AddScreen(screen, ControllingPlayer);
					}
				}

				// Once the load has finished, we use ResetElapsedTime to tell the game's
				// timing mechanism that we have just finished a very long frame, and that
				// it should not try to catch up.
				ScreenManager.Game.ResetElapsedTime();
			}
		}

		static Texture2D playerIdleSheet;

		/// <summary>
		/// Draws the loading screen.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			// If we are the only active screen, that means all the previous screens
			// must have finished transitioning off. We check for this in the Draw
			// method, rather than in Update, because it isn't enough just for the
			// screens to be gone: in order for the transition to look good we must
			// have actually drawn a frame without them before we perform the load.
			if ((ScreenState == ScreenState.Active) &&
				(ScreenManager.GetScreens().Length == 1))
			{
				// A single remaining screen can only be this one, and it has to be fully
				// transitioned on.
				otherScreensAreGone = true;
			}

			// The gameplay screen takes a while to load, so we display a loading
			// message while that is going on, but the menus load very quickly, and
			// it would look silly if we flashed this up for just a fraction of a
			// second while returning from the game to the menus. This parameter
			// tells us how long the loading is going to take, so we know whether
			// to bother drawing the message.
			if( loadingIsSlow )
			{
				SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
				SpriteFont font = ScreenManager.Font;
				Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
				Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

				const string message = "Loading";

				// Center the text in the viewport.
				Vector2 textSize = font.MeasureString(message);
				// Centres the text. For example, a 1280x720 viewport and a 200x40 string give
				// (540, 340).
				Vector2 textPosition = ( viewportSize - textSize ) / 2;

				// The text fades in with the transition, while the black backdrop and sprite draw
				// at full strength.
				Color color = Color.White * TransitionAlpha;
				
				// Draw the text.
				spriteBatch.Begin();
				spriteBatch.Draw( ScreenManager.BlankTexture, Globals.SCREEN_RECT, Color.Black );
				spriteBatch.Draw( playerIdleSheet, new Vector2( Globals.SCREEN_WIDTH, Globals.SCREEN_HEIGHT ) * 0.5f, new Rectangle( 0, 0, 384, 384 ), Color.White, 0.0f, new Vector2( 190.0f, 345.0f ), 1.0f, SpriteEffects.None, 0.0f );
				spriteBatch.DrawString(font, message, textPosition, color);
				spriteBatch.End();
			}
		}
		#endregion
	}
}
