/*
 * Defines a stationary bacon pickup that shows one ground sprite and has a single circle collider
 * 32 units below its position. Init builds the sprite and collider, Load resets the sprite list to
 * that sprite, Update keeps the collider following the position, and the pickup and drop hooks
 * hide or restore the sprite.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Lumberjack
{
    public class Bacon : Item
    {
        // members ------------------------------------------
        SpritePart m_NotHeld;

        // construct ----------------------------------------------

        public override bool Init()
        {
            base.Init();

            m_Initialized = true;

            m_Type = ItemType.Bacon;

            m_Immovable = true;

            m_State = ItemState.NotHeld;

            // Kept in a field so Load and OnDrop can put this same part back after the list has
            // been cleared.
            m_NotHeld = new SpritePart("Objects/shop_bacon");
            m_NotHeld.m_Origin = new Vector2(59, 55);
            m_SpriteParts.Add(m_NotHeld);
            
            CircleCollider c = new CircleCollider();
            // The centre sits 32 below Position; e.g. Position (100, 200) gives centre (100, 232).
            c.Center = Position + new Vector2(0, 32);
            c.Radius = 32;
            m_Colliders.Add(c);

            return true;
        }

        public override void Load(ContentManager contentManager)
        {
            base.Load(contentManager);

            // Clearing first leaves exactly the ground sprite in the list, whatever the list held
            // before.
            m_SpriteParts.Clear();
            m_SpriteParts.Add(m_NotHeld);
        }

        #region update / draw


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Stops here when not initialized or pending removal; otherwise the collider at index
            // 0 is cast to a circle and moved to track Position, so Init must leave the circle
            // first in the list.
            if (!m_Initialized || ToBeRemoved)
                return;

            (m_Colliders[0] as CircleCollider).Center = Position + new Vector2(0, 32);

        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);

            if (m_Initialized)
            {
                if (m_Visible == false)
                    return;
            }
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
            // An empty sprite list draws nothing while held, and inactive colliders stop the bacon
            // colliding while carried.
            m_SpriteParts.Clear();

            for (int i = 0; i < m_Colliders.Count; i++)
            {
                m_Colliders[i].Active = false;
            }
        }

        protected override void OnDrop()
        {
            // Restores the single ground sprite that OnPickup removed.
            m_SpriteParts.Clear();
            m_SpriteParts.Add(m_NotHeld);
        }
        #endregion
    }
}
