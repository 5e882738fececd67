/*
 * A thrown rock projectile that spins while it has a direction and carries a small circular
 * sensor, which Update moves to Position every active frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Lumberjack
{
    public class Rock : Projectile
    {
        float m_TumbleSpeed;

        public Rock()
            :
            base()
        {
        }

        public override bool Init()
        {
            base.Init();

            m_Type = ProjectileType.Rock;
            m_Speed = 8.0f;
            // This rate is added to the sprite angle per second of game time; at 60 frames per
            // second that is about 0.13 per frame.
            m_TumbleSpeed = 8.0f;

            SpritePart sprite = new SpritePart("Objects/rock");
            sprite.m_Origin = new Vector2(22.0f, 21.0f);
            m_SpriteParts.Add(sprite);

            CircleCollider collider = new CircleCollider();
            collider.Center = Position;
            collider.Radius = 22.0f;
            collider.GroupID = CollisionGroup.SENSOR;
            m_Colliders.Add(collider);

            return true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!m_Initialized || !m_Active)
            {
                return;
            }

            // A zero direction leaves the angle as it is, so the rock only tumbles while it has a
            // heading.
            if (m_Direction != Vector2.Zero)
            {
                m_SpriteParts[0].m_Angle += m_TumbleSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            (m_Colliders[0] as CircleCollider).Center = Position;
        }
    }
}
