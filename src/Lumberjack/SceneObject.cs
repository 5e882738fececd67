/*
 * Base for every placeable scene object: it holds the transform, flags and sprite parts, and runs
 * the shared per-frame steps. The constructor sets defaults, but Init must run before Update, Draw
 * or the collider methods do anything, because it creates the collider list and sets the
 * initialized flag. Each Update first applies the pushes that the colliders have accumulated, then
 * moves the object by its velocity, updates the sprite parts and derives a depth adjustment from
 * the Y position. DrawHandle stores the editor handle rectangle that HandleIntersects later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace Lumberjack
{
    /// <summary>
    /// Lets XML serialization write and read these derived types where a SceneObject is expected.
    /// Members marked XmlIgnore are runtime state and are not saved.
    /// </summary>
    [XmlInclude(typeof(Boulder)),XmlInclude(typeof(Glowies))]
    public class SceneObject
    {
        //Used for initialization
        protected bool m_Initialized;

        //Collider
        [XmlIgnore]
        public List<Collider>   m_Colliders;
        public List<SpritePart> m_SpriteParts;

        //Transformations
        protected float         m_Angle;
        protected float         m_AngularVelocity;
        protected Vector2       m_Scale;

        //Other
        protected SceneManager  m_SceneManager;
        protected Vector2       m_Position;
        protected Vector2       m_Velocity;
        protected bool          m_DrawCollision;
        protected Rectangle     m_Collision;
        protected float         m_VelocityLimit;

        //Basic flags
        protected bool          m_ToBeRemoved;
        protected bool          m_Active;
        protected bool          m_Visible;
        protected float         m_Layer;
        protected bool          m_NoParallax;

        //Restrictions
        protected bool          m_Immovable;
        protected float         m_CurrentTopLimit;
        protected float         m_CurrentBottomLimit;

        //SPECIAL FEATURES
        protected float         m_LayerAdjustment;
        protected bool          m_UseLayerAdjustment;
        protected BlendState    m_Blend;
        protected Rectangle     m_Handle;
        protected bool          m_Selected;
        protected Vector2       m_DragStart;

        //Other flags
        public bool             SaveSpriteParts;

        /**
         *  PROPERTIES
         */
        public float         Angle                   
        { 
            get { return m_Angle; }     
            set { m_Angle = value; }
        }
        [XmlIgnore]
        public float AngularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = value; }
        }
        public Vector2          Scale                   
        { 
            get { return m_Scale; }     
            set { m_Scale = value; }
        }
        [XmlIgnore]
        public SceneManager     SceneManager            
        { 
            get { return m_SceneManager; }  
            set { m_SceneManager = value; }
        }
        public Vector2          Position                
        { 
            get { return m_Position; }       
            set { m_Position = value; }
        }
        [XmlIgnore]
        public Vector2          Velocity                
        { 
            get { return m_Velocity; }      
            set { m_Velocity = value; }
        }
        [XmlIgnore]
        public bool             DrawCollisionEnabled    
        { 
            get { return m_DrawCollision; } 
            set { m_DrawCollision = value; }
        }
        [XmlIgnore]
        public bool             ToBeRemoved             
        { 
            get { return m_ToBeRemoved; }   
            set { m_ToBeRemoved = value; }
        }
        [XmlIgnore]
        public bool             Immovable             
        { 
            get { return m_Immovable; }   
            set { m_Immovable = value; }
        }
        [XmlIgnore]
        public bool             Active                  
        { 
            get { return m_Active; }       
            set { m_Active = value; }
        }
        [XmlIgnore]
        public bool             Visible
        {
            get { return m_Visible; }
            set { m_Visible = value; }
        }
        public float            Layer
        {
            get { return m_Layer; }
            set { m_Layer = value; }
        }
        [XmlIgnore]
        public bool             UseLayerAdjustment
        {
            get { return m_UseLayerAdjustment; }
        }
        [XmlIgnore]
        public float            LayerAdjustment
        {
            get { return m_LayerAdjustment; }
            set { m_LayerAdjustment = value; }
        }
        [XmlIgnore]
        public bool             NoParallax
        {
            get { return m_NoParallax; }
            set { m_NoParallax = value; }
        }
        [XmlIgnore]
        public bool             Selected
        {
            get { return m_Selected; }
            set { m_Selected = value; }
        }
        [XmlIgnore]
        public Vector2          DragStart
        {
            get { return m_DragStart; }
            set { m_DragStart = value; }
        }
        [XmlIgnore]
        public float            CurrentTopLimit
        {
            get { return m_CurrentTopLimit; }
            set { m_CurrentTopLimit = value; }
        }
        [XmlIgnore]
        public float            CurrentBottomLimit
        {
            get { return m_CurrentBottomLimit; }
            set { m_CurrentBottomLimit = value; }
        }
        [XmlIgnore]
        public BlendState       BlendState
        {
            get { return m_Blend; }
            set { m_Blend = value; }
        }

        public SceneObject()
        {
            m_Initialized           = false;
            m_SpriteParts           = new List<SpritePart>();
            m_ToBeRemoved           = false;
            m_Active                = true;
            m_Visible               = true;
            m_Scale                 = Vector2.One;
            m_Layer                 = 0.0f;
            m_Immovable             = false;
            m_Selected              = false;
            m_UseLayerAdjustment    = false;
            SaveSpriteParts         = true;
            m_Blend                 = BlendState.AlphaBlend;
            m_LayerAdjustment       = 0.0f;
            // A limit of zero or below means no limit is applied in SolveCollisions.
            m_VelocityLimit         = -1.0f;
        }

        public virtual bool Init()
        {
            m_Initialized           = true;
            // The collider list exists only after Init, so DrawCollision and SolveCollisions rely
            // on Init having run.
            m_Colliders             = new List<Collider>();
            return true;
        }

        public virtual void Load(ContentManager contentManager)
        {
            foreach (SpritePart sp in m_SpriteParts)
                sp.Load(contentManager);
        }

        public virtual void Update(GameTime gameTime)
        {
            if (!m_Initialized || !m_Active)
                return;

            // Collision pushes are applied before the velocity step, so a push also added to the
            // velocity moves the object again within this same frame.
            SolveCollisions(gameTime);

            // The velocity is added once per call and is not scaled by elapsed time, so movement
            // speed depends on the update rate.
            m_Position += m_Velocity;

            m_Angle += m_AngularVelocity;

            for (int i = 0; i < m_SpriteParts.Count; ++i)
                m_SpriteParts[i].Update(gameTime);

            // This maps the Y position from the top limit to the bottom limit onto a value from
            // 0.1 down to 0. For example, with a top of 100, a bottom of 500 and Y = 300, the
            // result is 0.1 × (1 − 200/400) = 0.05.
            m_LayerAdjustment = 0.1f * (1 - (Position.Y - m_CurrentTopLimit) / (m_CurrentBottomLimit - m_CurrentTopLimit));

            // Equal top and bottom limits divide by zero, and the infinite result is replaced by
            // 0.
            if (m_LayerAdjustment == float.NegativeInfinity || m_LayerAdjustment == float.PositiveInfinity)
                m_LayerAdjustment = 0.0f;
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (!m_Initialized || !m_Visible)
                return;

            for (int i = 0; i < m_SpriteParts.Count; ++i)
                m_SpriteParts[i].Draw(this, spriteBatch);
        }

        public virtual void DrawHandle(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Vector2 parallaxOffset = Vector2.Zero;

            // Objects with NoParallax, or with a layer from 0 to 0.1, draw their handle at the
            // plain position.
            if (!this.NoParallax)
                if (Layer < 0.0f || Layer > 0.1f)
                    parallaxOffset = this.SceneManager.Camera.GetParallaxOffset(this.Position, this.Layer);

            float size = 16.0f;

            // This is a 16-pixel square centred on the shifted position. For example, a position
            // of (100,50) with no offset gives the rectangle (92,42,16,16).
            m_Handle = new Rectangle((int)(Position.X + parallaxOffset.X - (size * 0.5f)),
                                    (int)(Position.Y + parallaxOffset.Y - (size * 0.5f)),
                                    (int)size, (int)size);

            Color c = new Color(0, 0, 255);

            if (m_Selected)
                c = new Color(0, 255, 0);

            spriteBatch.Draw(this.SceneManager.BlankTexture, m_Handle, c);

            if (m_Selected)
            {
                spriteBatch.DrawString(this.SceneManager.Font, Position.ToString(),
                    new Vector2(m_Handle.Center.X, m_Handle.Center.Y),
                    Color.White, 0,
                    Vector2.Zero, 0.25f, SpriteEffects.None, 0.0f);
            }
        }

        public virtual void DrawCollision(GameTime gameTime, SpriteBatch spriteBatch, PrimitiveLine line)
        {
            for (int i = 0; i < m_Colliders.Count; ++i)
            {
                line.Position = Vector2.Zero;
                line.ClearVectors();

                m_Colliders[i].Draw(spriteBatch, line);
            }
        }

        public virtual void Destroy()
        {
            // Sprite parts are unloaded only for an initialized object, so Destroy does nothing
            // before Init.
            if (!m_Initialized)
                return;

            foreach (SpritePart sp in m_SpriteParts)
                sp.Unload();
        }

        /// <summary>
        /// The point is in screen space and is mapped into world space through the inverse camera
        /// view, then truncated to whole units. It is tested against the rectangle from the last
        /// DrawHandle call.
        /// </summary>
        public bool HandleIntersects(Vector2 p)
        {
            Vector2 worldPoint = Vector2.Transform(p, Matrix.Invert(this.SceneManager.Camera.ViewMatrix));

            if (m_Handle.Contains((int)worldPoint.X, (int)worldPoint.Y))
                return true;

            return false;
        }

        /*
         *  SOLVE PHYSICS STUFF
         */
        private void SolveCollisions(GameTime gameTime)
        {
            Vector2 totalCollisionVector = Vector2.Zero;

            for (int i = 0; i < m_Colliders.Count; ++i)
            {
                // An immovable object ignores pushes and does not clear its colliders'
                // accumulators. Every collider is still updated.
                if (!m_Immovable)
                {
                    if (m_Colliders[i].ResponseAccumulator.ValidCollision)
                    {
                        totalCollisionVector -= m_Colliders[i].ResponseAccumulator.Direction * m_Colliders[i].ResponseAccumulator.Magnitude;
                    }
                    m_Colliders[i].ClearResponseAccumulator();
                }

                m_Colliders[i].Update(gameTime);
            }

            /*
             *  Move player out of bounds
             */
            if (m_VelocityLimit > 0.0f)
            {
                Vector2 newCollisionVector = totalCollisionVector;

                // For example, with a limit of 4, a push of (3,0) and a velocity of (2,0), the
                // length is 5, so the push is cut to (4,0), the velocity is reset and then becomes
                // (4,0), and the position moves by (4,0).
                if ((newCollisionVector + m_Velocity).Length() >= m_VelocityLimit)
                {
                    newCollisionVector = m_VelocityLimit * Vector2.Normalize(totalCollisionVector);
                    m_Velocity = Vector2.Zero;
                }
                m_Position += newCollisionVector;
                m_Velocity += newCollisionVector;
            }
            else
            {
                // Without a limit, the whole summed push moves the position and is added to the
                // velocity.
                m_Position += totalCollisionVector;
                m_Velocity += totalCollisionVector;
            }
        }
    }
}
