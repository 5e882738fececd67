/*
 * An axe item that shows one sprite while lying in the world and another once picked up, and
 * carries three colliders that follow its position. Init builds both sprite parts and all three
 * colliders. Load leaves only the not-held sprite in the draw list. Update re-anchors the
 * colliders to Position each frame by looking them up by index, so their order in m_Colliders
 * matters.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Lumberjack
{
    public class Axe : Item
    {
        SpritePart m_NotHeld;
        SpritePart m_Held;

        public Axe()
        {
        }

        public override bool Init()
        {
            base.Init();
            m_Initialized = true;
            m_Type = ItemType.Axe;
            m_Immovable = true;
            m_NotHeld = new SpritePart("Objects/get_axe");
            // Both sprite parts share the same origin, so swapping them does not shift where the
            // image sits.
            m_NotHeld.m_Origin = new Vector2(139, 99);
            m_SpriteParts.Add(m_NotHeld);
            m_Held = new SpritePart("Objects/get_empty");
            m_Held.m_Origin = new Vector2(139, 99);
            m_SpriteParts.Add(m_Held);

            LineCollider left;
            left = new LineCollider();
            // The endpoints are Position minus and plus (100, 80), giving a diagonal segment
            // through Position. For example, at Position (0, 0) it runs from (-100, -80) to (100,
            // 80). The right sensor mirrors it by flipping the y offset.
            left.V1 = Position - new Vector2(100, 80);
            left.V2 = Position + new Vector2(100, 80);
            left.GroupID = CollisionGroup.SENSOR;
            m_Colliders.Add(left);

            LineCollider right; 
            right = new LineCollider();
            right.V1 = Position - new Vector2(100, -80);
            right.V2 = Position + new Vector2(100, -80);
            right.GroupID = CollisionGroup.SENSOR;
            m_Colliders.Add(right);

            CircleCollider face;
            // Unlike the two lines, this circle gets no sensor group; it is centred 80 units along
            // y from Position.
            face = new CircleCollider();
            face.Center = Position + new Vector2(0, 80);
            face.Radius = 128;
            m_Colliders.Add(face);

            return true;
        }

        public override void Load(ContentManager contentManager)
        {
            base.Load(contentManager);
            // Init added both parts, so clearing here leaves only m_NotHeld to be drawn.
            m_SpriteParts.Clear();
            m_SpriteParts.Add(m_NotHeld);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (!m_Initialized || !m_Active) { return; }

            LineCollider col;
            // Indices 0, 1 and 2 rely on the order Init added the colliders; the casts depend on
            // it.
            col = m_Colliders[0] as LineCollider;
            col.V1 = Position - new Vector2(100, 80);
            col.V2 = Position + new Vector2(100, 80);
            col = m_Colliders[1] as LineCollider; 
            col.V1 = Position - new Vector2(100, -80);
            col.V2 = Position + new Vector2(100, -80);
            CircleCollider ccol = m_Colliders[2] as CircleCollider;
            ccol.Center = Position + new Vector2(0, 80);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);
        }

        public override void Destroy()
        {
        }

        public override void Pickup()
        {
            base.Pickup();
        }

        public override void Drop()
        {
            base.Drop();
        }

        protected override void OnPickup()
        {
            // The list is replaced rather than appended to, so only one sprite is drawn at a time.
            m_SpriteParts.Clear();
            m_SpriteParts.Add(m_Held);
        }

        protected override void OnDrop()
        {
            m_SpriteParts.Clear();
            m_SpriteParts.Add(m_NotHeld);
        }
    }
}
