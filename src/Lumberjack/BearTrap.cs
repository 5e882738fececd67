/*
 * A stationary trap item that shows one of two sprites and carries a horizontal sensor line. Init
 * builds both sprites and the sensor, and Load then leaves only the untriggered sprite in the draw
 * list. The pickup and drop hooks swap between the triggered and untriggered sprite, and Update
 * keeps the sensor following Position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Lumberjack
{
    public class BearTrap : Item
    {
        SpritePart m_Triggered;
        SpritePart m_NotTriggered;

        public BearTrap()
        {

        }

        public override bool Init()
        {
            base.Init();
            m_Initialized = true;
            m_Type = ItemType.BearTrap;
            m_Immovable = true;
            m_State = ItemState.NotHeld;
            m_NoParallax = true;
            m_UseLayerAdjustment = true;


            // Both sprites share an origin, so swapping one for the other does not shift the drawn
            // trap.
            m_Triggered = new SpritePart("Objects/trap1b");
            m_Triggered.m_Origin = new Vector2(85.5f, 50f);
            m_SpriteParts.Add(m_Triggered);

            m_NotTriggered = new SpritePart("Objects/trap1a");
            m_NotTriggered.m_Origin = new Vector2(85.5f, 50f);
            m_SpriteParts.Add(m_NotTriggered);

            LineCollider c = new LineCollider();
            
            // The sensor is a horizontal segment from 68 left of Position to 28 right of it: 96
            // units long and not centred on Position.
            c.V1 = Position + new Vector2(-68, 0);
            c.V2 = Position + new Vector2(28f, 0);
            c.GroupID = CollisionGroup.SENSOR;
            m_Colliders.Add(c);


            return true;
        }

        public override void Load(ContentManager contentManager)
        {
            base.Load(contentManager);


            // Init added both sprites; clearing here leaves only the untriggered one, so a freshly
            // loaded trap draws as untriggered.
            m_SpriteParts.Clear();
            m_SpriteParts.Add(m_NotTriggered);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Position changes between frames are only copied to the sensor while the trap is
            // initialized and active.
            if (!m_Initialized || !m_Active)
                return;

            (m_Colliders[0] as LineCollider).V1 = Position + new Vector2(-68, 0);
            (m_Colliders[0] as LineCollider).V2 = Position + new Vector2(28, 0);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            
            base.Draw(gameTime, spriteBatch);
        }

        public override void Destroy()
        {
            if (!m_Initialized)
                return;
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
            // Each hook clears the list first, so exactly one of the two sprites is drawn at a
            // time.
            m_SpriteParts.Clear();
            m_SpriteParts.Add(m_Triggered);
        }

        protected override void OnDrop()
        {
            m_SpriteParts.Clear();
            m_SpriteParts.Add(m_NotTriggered);
        }
    }
}
