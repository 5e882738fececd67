/*
 * Base for all colliders. Each collider gets a unique, increasing ID from a static counter, tracks
 * the IDs it touched this frame, and sums the pushes from valid non-sensor collisions into an
 * accumulator. Update clears the per-frame flag and ID list, so a frame's ApplyCollision calls
 * must come after it. The accumulator is kept until ClearResponseAccumulator replaces it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lumberjack
{
    public abstract class Collider
    {
        /// <summary>
        /// Shared by every subclass, so IDs are unique across all collider types and follow
        /// construction order.
        /// </summary>
        protected static int m_IDCOUNTER;
        protected ColliderType m_Type;
        protected CollisionGroup m_GroupID;
        protected bool m_IsColliding;
        protected List<int> m_CollidingIDs;
        protected int m_ColliderID;
        protected bool m_Active;
        protected bool m_ToBeRemoved;
        protected CollisionResponse m_ResponseAccumulator = new CollisionResponse();

        public abstract void Draw(SpriteBatch spriteBatch, PrimitiveLine line);

        public ColliderType Type
        {
            get { return m_Type; }
        }

        public CollisionGroup GroupID
        {
            get { return m_GroupID; }
            set { m_GroupID = value; }
        }

        public bool IsColliding
        {
            get { return m_IsColliding; }
            set { m_IsColliding = value; }
        }

        public CollisionResponse ResponseAccumulator
        {
            get { return m_ResponseAccumulator; }
        }

        public int ColliderID
        {
            get { return m_ColliderID; }
        }

        public bool Active
        {
            get { return m_Active; }
            set { m_Active = value; }
        }

        public bool ToBeRemoved
        {
            get { return m_ToBeRemoved; }
            set { m_ToBeRemoved = value; }
        }

        public Collider()
        {
            m_ColliderID = m_IDCOUNTER;
            m_IDCOUNTER++;
            m_CollidingIDs = new List<int>();
            m_Active = true;
        }

        public virtual void Update(GameTime gameTime)
        {
            m_IsColliding = false;
            m_CollidingIDs.Clear();
        }

        public void ClearResponseAccumulator()
        {
            m_ResponseAccumulator = new CollisionResponse();
        }

        public void ApplyCollision(CollisionResponse response)
        {
            if(response.ValidCollision && m_Active)
            {
                // Stores the ID of the other collider in the pair, whichever side this one was.
                m_CollidingIDs.Add(response.ColliderIDA == m_ColliderID ? response.ColliderIDB : response.ColliderIDA);
                m_ResponseAccumulator.ValidCollision = true;

                // If either side is a sensor, the pair is still recorded and marked valid but adds
                // no direction or magnitude. Sensors therefore detect overlap without pushing.
                if(response.GroupIDA != CollisionGroup.SENSOR && response.GroupIDB != CollisionGroup.SENSOR)
                {
                    m_ResponseAccumulator.Direction += response.Direction;
                    m_ResponseAccumulator.Magnitude += response.Magnitude;
                }
            }
        }

        public bool IsCollidingWith(int id)
        {
            for(int a = 0; a < m_CollidingIDs.Count; a++)
            {
                if(m_CollidingIDs[a] == id)
                    return true;
            }

            return false;
        }

        private CollisionResponse QueryResponseAccumulator()
        {
            if(m_ResponseAccumulator.ValidCollision)
            {
                // Only a non-zero direction is normalized. Summed pushes of (1,0) and (0,1) become
                // about (0.707, 0.707), while the magnitudes stay summed.
                if(m_ResponseAccumulator.Direction.X != 0.0f || m_ResponseAccumulator.Direction.Y != 0.0f)
                    m_ResponseAccumulator.Direction.Normalize();
            }

            return m_ResponseAccumulator;
        }
    }
}
