/*
 * Defines an immovable shop item drawn as a single sprite, with a circle collider of radius 32
 * placed 32 units below its position. Init builds both parts, and Update keeps the collider
 * following Position while the item is initialized and active. Picking up empties the sprite list
 * and dropping restores it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Lumberjack
{
    public class Syrup : Item
    {
        private SpritePart m_NotHeld;

        public Syrup()
        {

        }

        public override bool Init()
        {
            base.Init();

            m_Initialized = true;

            m_Type = ItemType.Syrup;
            m_Immovable = true;

            m_State = ItemState.NotHeld;

            m_NotHeld = new SpritePart("Objects/shop_syrup");
            m_NotHeld.m_Origin = new Vector2(39, 58);
            
            m_SpriteParts.Add(m_NotHeld);

            CircleCollider syrupCollider = new CircleCollider();
            syrupCollider.Center = Position + new Vector2(0, 32);
            syrupCollider.Radius = 32.0f;
            m_Colliders.Add(syrupCollider);

            return true;
        }

        public override void Load(ContentManager contentManager)
        {
            base.Load(contentManager);

            // Whatever base.Load leaves in the sprite list is replaced by the single not-held
            // sprite.
            m_SpriteParts.Clear();
            m_SpriteParts.Add(m_NotHeld);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if(!m_Initialized || !m_Active)
                return;

            CircleCollider col = (m_Colliders[0] as CircleCollider);
            // Repeats the offset from Init so the collider moves with the item.
            col.Center = Position + new Vector2(0, 32);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);
            if(!m_Initialized || !m_Visible)
                return;

            
        }

        public override void Destroy()
        {
            if(!m_Initialized)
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
            // Clearing the sprites hides the item while it is held; OnDrop puts the sprite back.
            m_SpriteParts.Clear();
        }

        protected override void OnDrop()
        {
            m_SpriteParts.Clear();
            m_SpriteParts.Add(m_NotHeld);
        }
    }
}
