/*
 * Plays a sequence of story panels, each a full-screen texture with a caption, cross-fading from
 * one panel to the next. LoadContent loads every panel's texture through a ContentManager owned by
 * this screen, and UnloadContent releases them together. Update advances the fade and a bobbing
 * timer, and it requests level music while the screen is uncovered. HandleInput moves on to the
 * next panel on A or left click, resetting the fade, and exits after the last panel or on right
 * click. Draw renders the outgoing panel fading out over the incoming one, with shadowed captions
 * and pad or mouse prompts.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lumberjack;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Holds one panel's texture name and caption, plus the texture that StoryScreen.LoadContent
    /// loads for it; m_Texture stays null until then.
    /// </summary>
    class StoryPanel
    {
        public string m_TextureName;
        public Texture2D m_Texture;
        public string m_Text;

        public StoryPanel(string texture, string text)
        {
            m_TextureName = texture;
            m_Text = text;
        }
    }

    /// <summary>
    /// The story background screen sits behind all the story screens.
    /// It draws story texture.
    /// </summary>
    class StoryScreen : MenuScreen
    {
        /// <summary>
        /// Owned by this screen, so unloading it releases only the panel textures.
        /// </summary>
        ContentManager content;

        List<StoryPanel> m_Panels;
        /// <summary>
        /// Index of the incoming panel. It reaches m_Panels.Count after the last panel, and from
        /// then on only the outgoing panel is drawn.
        /// </summary>
        int m_CurrentPanel;
        /// <summary>
        /// Blend from 0 to 1: the current panel is drawn at m_Fade and the previous one at 1 -
        /// m_Fade. It resets to 0 on each advance.
        /// </summary>
        float m_Fade;
        float m_FadeSpeed;
        Color dropColor;

        /// <summary>
        /// Phase of the bobbing continue prompt; it grows by 2 radians per second.
        /// </summary>
        float sine;
        /// <summary>
        /// Shadow copies of text are drawn 3 pixels lower in dropColor.
        /// </summary>
        Vector2 dropOffset = new Vector2(0, 3);

        public StoryScreen(List<StoryPanel> panels) : base("Story")
        {
            m_Panels = panels;
            m_Fade = 0.0f;
            m_FadeSpeed = 1.0f;
            m_CurrentPanel = 0;
            dropColor = new Color(0, 0, 0);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            content = new ContentManager(ScreenManager.Game.Services, "Content");

            for (int i = 0; i < m_Panels.Count; i++)
            {
                // Textures come from Content/Textures/Panels/ plus the panel's name;
                // ContentManager.Load throws if the asset is missing.
                m_Panels[i].m_Texture = content.Load<Texture2D>("Textures/Panels/" + m_Panels[i].m_TextureName);
            }
        }

        public override void UnloadContent()
        {
            base.UnloadContent();

            // Releases every panel texture this manager loaded, in one call.
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Level music is requested on every frame that the story is visible and not exiting.
            if (!IsExiting && !coveredByOtherScreen)
            {
                Audio.SetState(Lumberjack.MusicState.LevelMusic);
            }

            sine += (float)gameTime.ElapsedGameTime.TotalSeconds * 2.0f;

            // With m_FadeSpeed at 1 a cross-fade lasts one second: at 60 frames per second each
            // frame adds about 0.0167, clamped at 1.
            if (m_Fade < 1.0f)
            {
                m_Fade += (float)gameTime.ElapsedGameTime.TotalSeconds * m_FadeSpeed;
                m_Fade = Math.Min(1.0f, m_Fade);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // The scene is redrawn with a new GameTime, which has no elapsed time, and is then
            // covered by a black rectangle.
            ScreenManager.SceneManager.Draw(ScreenManager.SpriteBatch, new GameTime(), true);
            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointWrap, DepthStencilState.Default, RasterizerState.CullCounterClockwise, null);
            ScreenManager.SpriteBatch.Draw(ScreenManager.BlankTexture, Globals.SCREEN_RECT, Color.Black);

            // This guard avoids indexing past the list once the last panel has been passed.
            if (m_CurrentPanel != m_Panels.Count)
            {
                ScreenManager.SpriteBatch.Draw(m_Panels[m_CurrentPanel].m_Texture, Globals.SCREEN_RECT, Color.White * m_Fade);
                // The incoming caption rises into place. At m_Fade 0 it sits 160 pixels lower, and
                // at 1 it rests at SCREEN_HEIGHT - 160. It is centred on half its measured size
                // and drawn at half scale.
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, m_Panels[m_CurrentPanel].m_Text, new Vector2(Globals.SCREEN_WIDTH * 0.5f, (1.0f - m_Fade) * 160.0f + (Globals.SCREEN_HEIGHT - 160)) + dropOffset, dropColor * m_Fade, 0, ScreenManager.Font.MeasureString(m_Panels[m_CurrentPanel].m_Text) * 0.5f, 0.5f, SpriteEffects.None, 0);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, m_Panels[m_CurrentPanel].m_Text, new Vector2(Globals.SCREEN_WIDTH * 0.5f, (1.0f - m_Fade) * 160.0f + (Globals.SCREEN_HEIGHT - 160)), Color.White * m_Fade, 0, ScreenManager.Font.MeasureString(m_Panels[m_CurrentPanel].m_Text) * 0.5f, 0.5f, SpriteEffects.None, 0);
            }
            // The outgoing panel is drawn after the incoming one, so it fades out on top; its
            // caption sinks by up to 200 pixels as m_Fade reaches 1.
            if (m_CurrentPanel > 0)
            {
                ScreenManager.SpriteBatch.Draw(m_Panels[m_CurrentPanel - 1].m_Texture, Globals.SCREEN_RECT, Color.White * (1.0f - m_Fade));
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, m_Panels[m_CurrentPanel - 1].m_Text, new Vector2(Globals.SCREEN_WIDTH * 0.5f, (m_Fade) * 200.0f + (Globals.SCREEN_HEIGHT - 160)) + dropOffset, dropColor * (1.0f - m_Fade), 0, ScreenManager.Font.MeasureString(m_Panels[m_CurrentPanel - 1].m_Text) * 0.5f, 0.5f, SpriteEffects.None, 0);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, m_Panels[m_CurrentPanel - 1].m_Text, new Vector2(Globals.SCREEN_WIDTH * 0.5f, (m_Fade) * 200.0f + (Globals.SCREEN_HEIGHT - 160)), Color.White * (1.0f - m_Fade), 0, ScreenManager.Font.MeasureString(m_Panels[m_CurrentPanel - 1].m_Text) * 0.5f, 0.5f, SpriteEffects.None, 0);
            }

            // The prompt bobs up to 5 pixels either way; only the continue prompt uses this
            // offset.
            float offset = (float)Math.Sin(sine) * 5.0f;

            // The gamepad layout shows A and B button icons, and the mouse layout shows click
            // hints instead.
            if (!Globals.PC_CONTROLS)
            {
                ScreenManager.SpriteBatch.Draw(ScreenManager.AButton, new Vector2(816.0f, 608.0f) + new Vector2(0.0f, offset), null, Color.White, 0, new Vector2(16, 16), 1.0f, SpriteEffects.None, 0);
                ScreenManager.SpriteBatch.Draw(ScreenManager.BButton, new Vector2(1043.0f, 608.0f), null, Color.White, 0, new Vector2(16, 16), 1.0f, SpriteEffects.None, 0);

                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "continue", new Vector2(842.0f, 603.0f) + dropOffset + new Vector2(0.0f, offset), dropColor, 0, Vector2.Zero, 0.4f, SpriteEffects.None, 0);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "continue", new Vector2(842.0f, 603.0f) + new Vector2(0.0f, offset), Color.White, 0, Vector2.Zero, 0.4f, SpriteEffects.None, 0);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "skip", new Vector2(1068.0f, 601.0f) + dropOffset, dropColor, 0, Vector2.Zero, 0.4f, SpriteEffects.None, 0);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "skip", new Vector2(1068.0f, 601.0f), Color.White, 0, Vector2.Zero, 0.4f, SpriteEffects.None, 0);
            }
            else
            {
                ScreenManager.SpriteBatch.Draw(ScreenManager.LeftMouse, new Vector2(770, 623), null, Color.White, 0, new Vector2(40, 60), 0.5f, SpriteEffects.None, 0);
                ScreenManager.SpriteBatch.Draw(ScreenManager.RightMouse, new Vector2(870, 660), null, Color.White, 0, new Vector2(40, 60), 0.5f, SpriteEffects.None, 0);

                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "left-click to continue", new Vector2(800.0f, 603.0f), Color.White, 0, Vector2.Zero, 0.4f, SpriteEffects.None, 0);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "right-click to skip", new Vector2(900.0f, 640.0f), Color.White, 0, Vector2.Zero, 0.4f, SpriteEffects.None, 0);
            }

            ScreenManager.SpriteBatch.End();
        }

        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // Input is ignored once the screen has begun exiting, so extra presses can neither
            // advance nor exit again.
            if (IsExiting)
            {
                return;
            }
            base.HandleInput(input, gameTime);

            PlayerIndex playerIndex;
            // Advancing is capped at m_Panels.Count, and reaching it exits. With 3 panels, presses
            // move 0→1→2→3, and the third press exits while Draw still fades panel 2 out.
            if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex) || Globals.PC_CONTROLS && input.IsLeftClick())
            {
                m_CurrentPanel = Math.Min(m_CurrentPanel + 1, m_Panels.Count);
                if (m_CurrentPanel >= m_Panels.Count)
                {
                    ExitScreen();
                }
                m_Fade = 0.0f;
            }
            // With PC controls, a right click skips the rest of the story at once.
            if (Globals.PC_CONTROLS && input.IsRightClick())
            {
                ExitScreen();
            }
        }
    }
}
