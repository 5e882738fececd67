/*
 * A pickup item marked immovable that shows a chainsaw while it lies free and an empty frame once
 * picked up. Init builds both sprites, two crossing sensor lines and a solid circle. Load needs
 * Init first and trims the drawn list to the free sprite. OnPickup and OnDrop swap between the two
 * sprites, and Update moves the three colliders with Position while the item is active.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Lumberjack
{
    public class Chainsaw : Item
    {
        SpritePart m_NotHeld;
        SpritePart m_Held;

        public Chainsaw()
            :
            base()
        {
        }

        public override bool Init()
        {
            base.Init();

            m_Initialized = true;

            m_Type = ItemType.Chainsaw;
            m_Immovable = true;

            m_NotHeld = new SpritePart("Objects/get_chainsaw");
            m_NotHeld.m_Origin = new Vector2(139.0f, 99.0f);
            m_SpriteParts.Add(m_NotHeld);

            m_Held = new SpritePart("Objects/get_empty");
            m_Held.m_Origin = new Vector2(139.0f, 99.0f);
            m_SpriteParts.Add(m_Held);

            // The two sensors are the diagonals of a 200 by 160 box centred on Position and cross
            // at its middle: the first runs from (-100,-80) to (+100,+80), the second from
            // (-100,+80) to (+100,-80).
            LineCollider firstSensor = new LineCollider();
            firstSensor.V1 = Position - new Vector2(100.0f, 80.0f);
            firstSensor.V2 = Position + new Vector2(100.0f, 80.0f);
            firstSensor.GroupID = CollisionGroup.SENSOR;
            m_Colliders.Add(firstSensor);

            LineCollider secondSensor = new LineCollider();
            secondSensor.V1 = Position - new Vector2(100.0f, -80.0f);
            secondSensor.V2 = Position + new Vector2(100.0f, -80.0f);
            secondSensor.GroupID = CollisionGroup.SENSOR;
            m_Colliders.Add(secondSensor);

            // Update addresses the colliders as indices 0, 1 and 2, so this add order (two lines,
            // then the circle) must stay.
            CircleCollider bodyCollider = new CircleCollider();
            bodyCollider.Center = Position + new Vector2(0.0f, 80.0f);
            bodyCollider.Radius = 128.0f;
            m_Colliders.Add(bodyCollider);

            return true;
        }

        public override void Load(ContentManager contentManager)
        {
            base.Load(contentManager);

            // Both sprites were added in Init; clearing after base.Load leaves only the free
            // sprite drawn until pickup.
            m_SpriteParts.Clear();
            m_SpriteParts.Add(m_NotHeld);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // While the item is inactive, its colliders are not moved and stay where they were
            // last placed.
            if (!m_Initialized || !m_Active)
            {
                return;
            }

            (m_Colliders[0] as LineCollider).V1 = Position - new Vector2(100.0f, 80.0f);
            (m_Colliders[0] as LineCollider).V2 = Position + new Vector2(100.0f, 80.0f);
            (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(100.0f, -80.0f);
            (m_Colliders[1] as LineCollider).V2 = Position + new Vector2(100.0f, -80.0f);
            (m_Colliders[2] as CircleCollider).Center = Position + new Vector2(0.0f, 80.0f);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);

            if (!m_Initialized || !m_Visible)
            {
                return;
            }
        }

        public override void Destroy()
        {
            if (!m_Initialized)
            {
                return;
            }
        }

        public override void Pickup()
        {
            base.Pickup();
        }

        public override void Drop()
        {
            base.Drop();
        }

        /// <summary>
        /// The list is replaced rather than toggled, so it ends with exactly one of the two
        /// sprites.
        /// </summary>
        protected override void OnPickup()
        {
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
