/*
 * Shows a title screen that holds a large fading logo, then the logos with a bobbing Press START
 * prompt drawn over the scene manager's output. Update runs a two-second hold, then lowers
 * logoFade. It polls the pads through DetectInput and, once the fade has finished, passes a
 * pressing, signed-in player to LoadingScreen.Load, which exits this screen and adds a background
 * and main menu screen. A press before the fade ends only speeds the fade up. Draw reads the same
 * logoFade, so Update and Draw both switch to the full title once it reaches zero.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Lumberjack;
#endregion

namespace GameStateManagement
{
	internal class SplashScreen : MenuScreen
	{
		#region Fields

		// Contents
		ContentManager content;
		
		// Title
		bool m_SceneManagerCleared;

		// Input
		GamePadState state;
		/// <summary>
		/// Last polled state per pad, sized to InputState.MaxInputs, so DetectInput reacts only to
		/// a button going from up to down, not to one held.
		/// </summary>
		GamePadState[] prev;

		// Logos
		Texture2D pelnozoLogo;
		Texture2D logoTexture;

		// Logo transition
		float logoTime;
		float logoTimer;

		// Lerp to alpha.
		float logoFade;
		float logoFadeSpeed;
		/// <summary>
		/// Phase of the prompt's bob: total game seconds times 3, so one bob takes about 2.1
		/// seconds.
		/// </summary>
		float sinetracker;

		#endregion

		#region Initialization


		/// <summary>
		/// Constructor for the main menu screen
		/// </summary>
		public SplashScreen( ) : base("Main Menu")
		{
			m_SceneManagerCleared = false;

			// Logo transition
			logoTime = 2.0f;
			logoTimer = logoTime;

			// Lerp to alpha.
			logoFade = 1.0f;
			// At 0.8 per second the fade from 1 to 0 takes 1.25 seconds, so with no input the
			// prompt appears about 3.25 seconds in.
			logoFadeSpeed = 0.8f;
			sinetracker = 0f;
			prev = new GamePadState[InputState.MaxInputs];
		}

		#endregion

		#region Load/Unload
		/// <summary>
		/// Load the main menu screen
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent( );
			content = new ContentManager( ScreenManager.Game.Services, "Content" );
			pelnozoLogo = content.Load<Texture2D>( "Textures/pelnozo128" );
			logoTexture = content.Load<Texture2D>( "Textures/UI/logo" );
		}

		/// <summary>
		/// Unload the main menu screen
		/// </summary>
		public override void UnloadContent()
		{
			base.UnloadContent();
			content.Unload( );
		}

		#endregion

		#region Handle Input

		/// <summary>
		/// Updates the main menu screen
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus,bool coveredByOtherScreen)
		{
			if( !IsExiting && !coveredByOtherScreen )
			{
				Audio.SetState( Lumberjack.MusicState.MenuMusic );
			}

			sinetracker = (float)gameTime.TotalGameTime.TotalSeconds * 3.0f;

			// Register our scenemanager for the menu.
			if( !m_SceneManagerCleared && ScreenManager.SceneManager != null )
			{
				// The scene is cleared only on the first update where the scene manager exists, so
				// anything added to it later is kept.
				m_SceneManagerCleared = true;
				ScreenManager.SceneManager.Clear( );
			}

			// Update time.
			logoTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;

			if( logoTimer <= 0.0f )
			{
				logoFade -= (float)gameTime.ElapsedGameTime.TotalSeconds * logoFadeSpeed;
			}

			// Input is polled even during the fade so prev stays current; otherwise a button held
			// through the fade would count as a fresh press on the first frame after it.
			int index = DetectInput();

			if( logoFade <= 0.0f )
			{
				if( index != -1 )
				{
					bool _signedIn = false;

					// Check to see if the pressing player is signed in
					foreach( SignedInGamer _current in Gamer.SignedInGamers )
					{
						if( (int)_current.PlayerIndex == index )
						{
							_signedIn = true;
							break;
						}
					}

					// If we don't have a user then show the guide to ask the user to signin
					if( !_signedIn )
					{
						// The sign-in guide is not reopened while it is already showing, and any
						// exception from it is ignored so polling carries on.
						try
						{
							if( !Guide.IsVisible )
								Guide.ShowSignIn( 1, false );
						}
						catch { }
					}
					else
					{
						if( Globals.SaveDeviceInitialized == false )
							Globals.InitSaveDevice( (PlayerIndex)index, ScreenManager.Game );

						// loadingIsSlow is false because menus load quickly, so LoadingScreen
						// draws no Loading message.
						LoadingScreen.Load( ScreenManager, false, (PlayerIndex)index,
							new BackgroundScreen(),
							new MainMenuScreen() );
					}
				}
			}
			else if( index != -1 )
			{
				// Each early press ends the hold and doubles the fade speed again, e.g. 0.8, then
				// 1.6, then 3.2 per second.
				logoTimer = 0.0f;
				logoFadeSpeed *= 2.0f;
			}

			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		#endregion

		#region Draw

		/// <summary>
		/// Draw the main menu
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			ScreenManager.SceneManager.Draw( ScreenManager.SpriteBatch, gameTime, false );
			ScreenManager.SpriteBatch.Begin( SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.PointWrap, DepthStencilState.Default, RasterizerState.CullCounterClockwise );

			if( logoFade <= 0.0f )
			{
				float _amplitude = 4.0f;
				float _lenMod = 1.0f;

				// Each letter sits 48 pixels right of the one before and is one radian further on
				// in phase, so the 4 pixel bob runs along the word as a wave.
				ScreenManager.SpriteBatch.DrawString( ScreenManager.Font, "P", new Vector2( -250.0f + Globals.SCREEN_WIDTH * 0.5f, Globals.SCREEN_HEIGHT - 256 + (float)Math.Sin( sinetracker ) * _amplitude ), Color.White );
				ScreenManager.SpriteBatch.DrawString( ScreenManager.Font, "r", new Vector2( -202.0f + Globals.SCREEN_WIDTH * 0.5f, Globals.SCREEN_HEIGHT - 256 + (float)Math.Sin( sinetracker + _lenMod * 1.0f ) * _amplitude ), Color.White );
				ScreenManager.SpriteBatch.DrawString( ScreenManager.Font, "e", new Vector2( -154.0f + Globals.SCREEN_WIDTH * 0.5f, Globals.SCREEN_HEIGHT - 256 + (float)Math.Sin( sinetracker + _lenMod * 2.0f ) * _amplitude ), Color.White );
				ScreenManager.SpriteBatch.DrawString( ScreenManager.Font, "s", new Vector2( -106.0f + Globals.SCREEN_WIDTH * 0.5f, Globals.SCREEN_HEIGHT - 256 + (float)Math.Sin( sinetracker + _lenMod * 3.0f ) * _amplitude ), Color.White );
				ScreenManager.SpriteBatch.DrawString( ScreenManager.Font, "s", new Vector2( -58.0f + Globals.SCREEN_WIDTH * 0.5f, Globals.SCREEN_HEIGHT - 256 + (float)Math.Sin( sinetracker + _lenMod * 4.0f ) * _amplitude ), Color.White );
				ScreenManager.SpriteBatch.DrawString( ScreenManager.Font, "START", new Vector2( Globals.SCREEN_WIDTH * 0.5f + 10, Globals.SCREEN_HEIGHT - 256 + (float)Math.Sin( sinetracker + _lenMod * 5.0f ) * _amplitude ), Color.White );
				ScreenManager.SpriteBatch.Draw( pelnozoLogo, new Vector2( Globals.SCREEN_WIDTH * 0.5f, 145.0f ), null, Color.White, 0.0f, new Vector2( pelnozoLogo.Width, pelnozoLogo.Height ) * 0.5f, 1.0f, SpriteEffects.None, 0.0f );
				ScreenManager.SpriteBatch.Draw( logoTexture, new Vector2( Globals.SCREEN_WIDTH * 0.5f, 270.0f ), null, Color.White, 0.0f, new Vector2( logoTexture.Width, logoTexture.Height ) * 0.5f, 1.0f, SpriteEffects.None, 0.0f );
			}

			// All four channels are scaled by logoFade, so the logo fades as a whole. Its y of
			// (SCREEN_HEIGHT - 640 * TransitionPosition) / 2 lifts it 320 pixels times
			// TransitionPosition while the screen transitions.
			ScreenManager.SpriteBatch.Draw( pelnozoLogo, new Vector2( Globals.SCREEN_WIDTH, Globals.SCREEN_HEIGHT - 640.0f * TransitionPosition ) * 0.5f, null, new Color( (int)( 255.0f * logoFade ), (int)( 255.0f * logoFade ), (int)( 255.0f * logoFade ), (int)( 255.0f * logoFade ) ), 0.0f, new Vector2( 64.0f, 64.0f ), 2.0f, SpriteEffects.None, 0.0f );

			ScreenManager.SpriteBatch.End( );
		}

		#endregion

		#region Helper Methods
		/// <summary>
		/// Returns the first pad index, counting up from 0, that has Start or A newly down, or -1
		/// if there is none. On a hit it returns at once, so later pads keep last frame's state
		/// until the next call.
		/// </summary>
		protected int DetectInput()
		{
			for( int i = 0; i < InputState.MaxInputs; i++ )
			{
				state = GamePad.GetState( (PlayerIndex)i );

				// Start or Action for input.
				if( ( state.IsButtonDown( Buttons.Start ) && prev[i].IsButtonUp( Buttons.Start ) ) ||
					( ( state.IsButtonDown( Buttons.A ) && prev[i].IsButtonUp( Buttons.A ) ) ) )
				{
					prev[i] = state;
					return i;
				}

				prev[i] = GamePad.GetState( (PlayerIndex)i );
			}

			return -1;
		}
		/// <summary>
		/// These overrides are empty, so this screen ignores menu selection and cancel; only
		/// DetectInput moves it on.
		/// </summary>
		protected override void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
		{
		}
		protected override void OnCancel(PlayerIndex playerIndex)
		{
		}
		#endregion
	}
}
