using System;
using Microsoft.Xna.Framework;

namespace Lumberjack
{
    /// <summary>
    /// The axe or chainsaw that flies out of a dying player's hands: Trigger throws it up
    /// spinning, gravity brings it back down, and it comes to rest on the ground at the player's
    /// feet, which is offset zero.
    /// </summary>
    public class FlyingWeapon : SpritePart
    {
        // Where the throw starts relative to the feet, in pixels, and its speeds per second.
        private static readonly Vector2 s_StartOffset = new Vector2(0.0f, -200.0f);
        private static readonly Vector2 s_ThrowVelocity = new Vector2(-150.0f, -900.0f);
        private const float c_Gravity = 2400.0f;
        private const float c_Spin = 12.0f;

        private Vector2 m_Velocity;
        private bool m_Flying;

        /// <summary>
        /// Uses the picture of the item the player picked up.
        /// </summary>
        public FlyingWeapon(bool chainsaw)
            : base(chainsaw ? "Objects/get_chainsaw" : "Objects/get_axe")
        {
        }

        public void Trigger()
        {
            m_Offset = s_StartOffset;
            m_Velocity = s_ThrowVelocity;
            m_Angle = 0.0f;
            m_Flying = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (!m_Flying)
                return;

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            m_Velocity.Y += c_Gravity * elapsed;
            m_Offset += m_Velocity * elapsed;
            m_Angle += c_Spin * elapsed;

            // Lands once it falls back to the feet, lying flat on whichever side is nearer.
            if (m_Velocity.Y > 0.0f && m_Offset.Y >= 0.0f)
            {
                m_Offset.Y = 0.0f;
                m_Angle = (float)Math.Round(m_Angle / MathHelper.Pi) * MathHelper.Pi;
                m_Flying = false;
            }
        }
    }
}
