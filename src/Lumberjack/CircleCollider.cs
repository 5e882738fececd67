/*
 * A circle-shaped collider that stores a centre and radius, starting at the origin with radius 1.
 * Owners move Center each frame, and Draw outlines the circle as a 16-segment polygon, in red
 * while a collision is flagged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lumberjack
{
    public class CircleCollider : Collider
    {
        private Vector2 m_Offset;
        private Vector2 m_Center;
        private float m_Radius;

        public Vector2 Offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        public Vector2 Center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float Radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }
        
        public CircleCollider()
        {
            m_Offset = Vector2.Zero;
            m_Center = Vector2.Zero;
            m_Radius = 1.0f;

            // Sets the type tag that the base class exposes through Type.
            m_Type = ColliderType.CIRCLE;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch, PrimitiveLine line)
        {
            if(m_IsColliding)
                line.Colour = Color.Red;

            line.Position = m_Center;
            line.CreateCircle(m_Radius, 16);
            line.Render(spriteBatch);
        }
    }
}
