/*
 * Abstract base for scene items that tracks a type, a held state and a count. The XmlInclude
 * attributes let XmlSerializer handle the six listed subclasses wherever an Item is serialized.
 * Pickup takes one from the count, and only when that lands exactly on zero does it mark the item
 * held and call the subclass's OnPickup. Drop marks it not held and calls OnDrop without changing
 * the count.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace Lumberjack
{
    [XmlInclude(typeof(BearTrap))]
    [XmlInclude(typeof(Axe))]
    [XmlInclude(typeof(Beer))]
    [XmlInclude(typeof(Bacon))]
    [XmlInclude(typeof(Syrup))]
    [XmlInclude(typeof(Chainsaw))]
    public abstract class Item : SceneObject
    {
        protected ItemType      m_Type;                         // Type of item this object represents. This is set by the derived class.
        protected ItemState     m_State;                        // Current activity state. 
        /// <summary>
        /// Pickups left before the item counts as held: a count of 3 needs three Pickup calls. A
        /// count of 0 or less goes negative on the first call and never equals zero, so the item is
        /// never marked held.
        /// </summary>
        protected int           m_ItemCount;

        public ItemType Type
        {
            get { return m_Type; }
        }

        public ItemState State
        {
            get { return m_State; }
        }

        public int ItemCount
        {
            get { return m_ItemCount; }
            set { m_ItemCount = value; }
        }

        public Item()
        {
        }

        public override bool Init()
        {
            base.Init();
            this.m_Initialized = true;
            // Defaults only; Beer overwrites both the type and state after calling this.
            this.m_Type = ItemType.NULL;
            this.m_State = ItemState.NULL;
            
            return true;
        }

        public override void Load(ContentManager contentManager)
        {
            base.Load(contentManager);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (this.m_Initialized == false)
                return;

            if (this.Active == false)
                return;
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

        public virtual void Pickup()
        {
            // Decrements before the check, so the call that takes the count from 1 to 0 is the one
            // that triggers OnPickup.
            m_ItemCount--;
            
            if (m_ItemCount == 0)
            {
                this.m_State = ItemState.Held;
                OnPickup();
            }
        }

        public virtual void Drop()
        {
            this.m_State = ItemState.NotHeld;
            OnDrop();
        }

        protected abstract void OnPickup();
        protected abstract void OnDrop();
    }
}
