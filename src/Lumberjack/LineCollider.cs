/*
 * Collider shaped as a segment from V1 to V2, with both ends set directly by its owner. Draw
 * renders the segment through a PrimitiveLine and turns it red while m_IsColliding is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lumberjack
{
    public class LineCollider : Collider
    {
        private Vector2 m_V1;
        private Vector2 m_V2;

        public Vector2 V1
        {
            get { return m_V1; }
            set { m_V1 = value; }
        }

        public Vector2 V2
        {
            get { return m_V2; }
            set { m_V2 = value; }
        }

        public LineCollider()
        {
            m_V1 = Vector2.Zero;
            m_V2 = Vector2.Zero;
            m_Type = ColliderType.LINE;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch, PrimitiveLine line)
        {
            if (m_IsColliding)
            {
                // Red is set only while colliding; this method sets no other colour.
                line.Colour = Color.Red;
            }
            line.AddVector(V1);
            line.AddVector(V2);
            line.Render(spriteBatch);
        }
    }
}
