/*
 * Base for moving shots: Fire sets a constant velocity along a unit direction, and each Update
 * moves the projectile through SceneObject. A projectile is flagged for removal once it leaves the
 * camera view plus a 512-unit margin.
 */
using System;
using Microsoft.Xna.Framework;

namespace Lumberjack
{
    public abstract class Projectile : SceneObject
    {
        protected ProjectileType    m_Type;
        protected float             m_Damage;
        protected float             m_Speed;
        protected Vector2           m_Direction;

        public ProjectileType       Type
        {
            get { return m_Type; }
        }
        public float                Damage
        {
            get { return m_Damage; }
            set { m_Damage = value; }
        }
        public float                Speed
        {
            get { return m_Speed; }
        }

        public Projectile() { }

        public override bool Init()
        {
            base.Init();

            m_Type = ProjectileType.NULL;
            m_Direction = Vector2.Zero;

            return true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!m_Initialized || !m_Active)
                return;

            if (!this.SceneManager.Camera.InFrustum(Position, 512))
                ToBeRemoved = true;
        }

        public virtual void Fire(Vector2 direction)
        {
            // A zero direction is ignored and leaves the velocity unchanged. For example, speed 8
            // and direction (3,4) normalize to (0.6,0.8), giving a velocity of (4.8,6.4) per
            // update.
            if (direction.Length() != 0)
                direction.Normalize();
            else
                return;
            m_Direction     = direction;
            m_Velocity      = m_Speed * direction;
        }
    }
}
