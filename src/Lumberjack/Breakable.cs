/*
 * Base for hittable static objects. It makes them immovable, leaves their sprite parts out of
 * saving and gives them a screen shake. Hit arms the shake, Update decays it and picks a fresh
 * random offset each tick, and Draw applies that offset only while drawing.
 */
#region Using Statements
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Lumberjack
{
    /// <summary>
    /// XmlInclude lets XmlSerializer read and write these four derived types wherever a Breakable
    /// is declared.
    /// </summary>
    [XmlInclude(typeof(ChoppingTree))]
    [XmlInclude(typeof(FallenTree))]
    [XmlInclude(typeof(RollingLog))]
    [XmlInclude(typeof(Barricade))]
    public abstract class Breakable : SceneObject
    {
        protected BreakableType m_Type;
        
        protected Vector2 m_ShakeOffset;
        protected float m_ShakeAmplitude;
        protected float m_ShakeFade;
        protected float m_ShakeFadeSpeed;

        public BreakableType Type { get { return m_Type; } }

        public Breakable() { }

        public override bool Init()
        {
            base.Init();

            m_Type = BreakableType.NULL;
            m_Immovable = true;
            SaveSpriteParts = false;

            m_ShakeOffset = Vector2.Zero;
            m_ShakeAmplitude = 0.0f;
            m_ShakeFade = 0.0f;
            m_ShakeFadeSpeed = 0.1f;

            return true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!m_Initialized || !this.Visible)
            {
                return;
            }

            if (m_ShakeFade > 0.0f)
            {
                // With the values Hit sets, fade falls from 1 to 0 at 6 per second, which takes
                // about 1/6 second.
                m_ShakeFade -= (float)gameTime.ElapsedGameTime.TotalSeconds * m_ShakeFadeSpeed;
                if (m_ShakeFade < 0.0f)
                {
                    // The clamp runs before the offset is computed, so the last offset is zero.
                    // This branch stops running after that, so no leftover shake remains.
                    m_ShakeFade = 0.0f;
                }

                // Each axis is random within ±amplitude × fade, which is up to ±10 right after a
                // hit.
                m_ShakeOffset = new Vector2(Globals.RandFloatRange(-1.0f, 1.0f),
                                            Globals.RandFloatRange(-1.0f, 1.0f)) *
                                            m_ShakeAmplitude * m_ShakeFade;
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Position is shifted only around base.Draw and restored on both return paths, so the
            // shake does not stay in Position.
            Vector2 oldPos = this.Position;
            this.Position += m_ShakeOffset;
            base.Draw(gameTime, spriteBatch);

            if (!m_Initialized || !m_Visible)
            {
                this.Position = oldPos;
                return;
            }

            this.Position = oldPos;
        }

        public virtual void Hit(float damage)
        {
            // The base ignores damage and only arms the shake; derived types add their own effects
            // on top.
            m_ShakeAmplitude = 10.0f;
            m_ShakeFade = 1.0f;
            m_ShakeFadeSpeed = 6.0f;
        }
    }
}
