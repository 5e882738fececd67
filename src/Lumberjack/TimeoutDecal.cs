/*
 * Shows a single centred sprite for a set number of seconds, then removes itself at once or first
 * fades out over about a second. A static counter rises in Load and falls when the decal marks
 * itself for removal.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lumberjack
{
    public class TimeoutDecal : SceneObject
    {
        #region members

        protected float m_CountdownTimer;
        protected string m_TextureName;

        protected bool m_Fade;
        protected float m_Alpha;

        /// <summary>
        /// Shared by all decals; it is incremented per Load and decremented on removal in Update.
        /// </summary>
        public static int instanceCounter = 0;

        #endregion

        #region interface

        public float CountdownTimer { get { return m_CountdownTimer; } set { m_CountdownTimer = value; } }

        #endregion

        #region construct
        public TimeoutDecal(string textureName, float timeout, bool fade)
        {
            m_CountdownTimer = timeout;
            m_TextureName = textureName;
            m_Fade = fade;
        }

        public override bool Init()
        {
            base.Init();
            m_Alpha = 1.0f;

            m_SpriteParts.Add(new SpritePart (m_TextureName));

            return true;
        }

        public override void Load(Microsoft.Xna.Framework.Content.ContentManager contentManager)
        {
            base.Load(contentManager);

            instanceCounter++;

            // Must follow base.Load because it reads the texture size; e.g. a 64x32 texture gets
            // origin (32, 16).
            m_SpriteParts[0].m_Origin = new Vector2(m_SpriteParts[0].m_Texture.Width, m_SpriteParts[0].m_Texture.Height) * 0.5f;
        }
        #endregion

        #region update / draw

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            m_CountdownTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            // With fading on, removal waits until alpha reaches zero; alpha drops by 1 per second,
            // so the fade takes about one second after the timeout.
            if (m_CountdownTimer <= 0)
            {
                if ( m_Fade == false || m_Alpha <= 0.0f)
                {
                    ToBeRemoved = true;

                    instanceCounter--;
                }
                else
                {
                    m_Alpha -= 1.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // Alpha 0.5 gives a tint alpha of 127; alpha may dip slightly below 0 for one
                    // frame before removal, which is drawn as 0.
                    m_SpriteParts[0].m_Tint.A = (byte)(0xff * MathHelper.Max(m_Alpha, 0.0f));
                }
            }
        }

        #endregion
    }
}
