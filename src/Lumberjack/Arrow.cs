/*
 * An arrow projectile drawn as one rotated sprite with a line sensor through its middle. Init
 * builds both, and Fire and Update keep the sprite angle and the sensor ends aligned with the
 * travel direction.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Lumberjack
{
    public class Arrow : Projectile
    {
        public Arrow()
        {
            
        }

        public override bool Init()
        {
            base.Init();
            m_Type = ProjectileType.Arrow;
            m_Speed = 8f;

            SpritePart arrowSprite = new SpritePart("Objects/arrow");
            // The origin's x of 111 matches the 111 used for the sensor ends, so the 222-long
            // sensor is centred on the point the sprite rotates about.
            arrowSprite.m_Origin = new Vector2(111f, 24f);
            m_SpriteParts.Add(arrowSprite);

            LineCollider c = new LineCollider();
            c.V1 = Position + m_Direction * 111;
            c.V2 = Position - m_Direction * 111;
            c.GroupID = CollisionGroup.SENSOR;
            m_Colliders.Add(c);

            return true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!m_Initialized || !m_Active)
                return;

            // A zero direction is skipped so the sprite keeps its last angle; otherwise the sprite
            // is turned by the angle of the reversed direction.
            if (m_Direction != Vector2.Zero)
                m_SpriteParts[0].m_Angle = (float)Math.Atan2(-m_Direction.Y, -m_Direction.X);

            (m_Colliders[0] as LineCollider).V1 = Position + m_Direction * 111;
            (m_Colliders[0] as LineCollider).V2 = Position - m_Direction * 111;


        }

        public override void Fire(Vector2 direction)
        {
            base.Fire(direction);
            // The angle is set here as well, so the sprite already faces the new direction before
            // the next Update.
            if (m_Direction != Vector2.Zero)
                m_SpriteParts[0].m_Angle = (float)Math.Atan2(-m_Direction.Y, -m_Direction.X);
        }
    }
}
