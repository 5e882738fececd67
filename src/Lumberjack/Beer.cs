/*
 * Beer is an immovable item with one sprite and a circle collider of radius 32 centred 32 pixels
 * below its position. Init builds both; Load resets the sprite list to just that sprite after the
 * base load, and Update moves the collider with the item while it is active. Picking it up clears
 * its sprite parts, and dropping restores the single sprite.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Lumberjack
{
    public class Beer : Item
    {
        private SpritePart m_NotHeld;

        public Beer()
        {
        }

        public override bool Init()
        {
            base.Init();
            // Set after base.Init so that m_Type here overrides the NULL type Item.Init assigns.
            this.m_Initialized = true;
            this.m_Type = ItemType.Beer;
            m_Immovable = true;

            SpritePart spritePart;

            this.m_State = ItemState.NotHeld;

            spritePart = new SpritePart("Objects/shop_beer");
            spritePart.m_Origin = new Vector2( 45, 60);
            // Kept in a field so Load and OnDrop can restore it after the sprite list is cleared.
            this.m_NotHeld = spritePart;
            this.m_SpriteParts.Add(spritePart);


            CircleCollider collider = new CircleCollider();
            collider.Center = this.Position + new Vector2(0, 32);
            collider.Radius = 32;
            this.m_Colliders.Add(collider);

            return true;
        }

        public override void Load(ContentManager contentManager)
        {
            base.Load(contentManager);
            this.m_SpriteParts.Clear();
            this.m_SpriteParts.Add(m_NotHeld);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (this.m_Initialized == false)
                return;

            if (this.Active == false)
                return;

            // Relies on the first collider being the circle added in Init; the as-cast yields null
            // for any other collider type.
            CircleCollider collider = this.m_Colliders[0] as CircleCollider;
            collider.Center = this.Position + new Vector2(0, 32);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);

            if (this.m_Initialized == false)
                return;

            if (this.m_Visible == false)
                return;
        }

        public override void Destroy()
        {
            if (this.m_Initialized == false)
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
            // Runs only when Item.Pickup brings the count to exactly zero.
            this.m_SpriteParts.Clear();
        }

        protected override void OnDrop()
        {
            this.m_SpriteParts.Clear();
            this.m_SpriteParts.Add(m_NotHeld);
        }
    }
}
