/*
 * A scene object that stays still until Trigger sends it toward Destination, gaining speed on
 * every update. It lands when it passes the destination on an axis it is moving along. Landing
 * stops it and swaps the air sprite for the ground sprite, and the circle collider follows the
 * position on each update. Triggered stays true after landing, so callers can tell the boulder has
 * already fired.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Lumberjack
{
    public class Boulder : SceneObject
    {
        private bool m_Landed;
        private bool m_Triggered;

        private Vector2 m_Direction;
        private Vector2 m_Destination;
        private Vector2 m_StartPosition;
        private float m_Speed;

        private SpritePart m_AirSprite;
        private SpritePart m_GroundSprite;

        public Vector2 Destination { get { return m_Destination; } set { m_Destination = value; } }
        public float Speed { get { return m_Speed; } set { m_Speed = value; } }
        public bool Triggered { get { return m_Triggered || m_Landed; } }

        public Boulder() : base()
        {

        }

        public override bool Init()
        {
            base.Init();

            m_Initialized = true;
            m_NoParallax = true;
            m_Triggered = false;
            m_Landed = false;
            m_UseLayerAdjustment = true;
            m_Immovable = true;
            m_Speed = 0.75f;

            m_AirSprite = new SpritePart( "Objects/boulder_air" );
            m_AirSprite.m_Origin = new Vector2( 156.0f, 194.0f );
            m_SpriteParts.Add( m_AirSprite );

            m_GroundSprite = new SpritePart( "Objects/boulder_ground" );
            m_GroundSprite.m_Origin = new Vector2( 156.0f, 194.0f );
            m_SpriteParts.Add( m_GroundSprite );

            CircleCollider collider = new CircleCollider();
            collider.Radius = 96.0f;
            // With radius 96 and the center 96 above Position, the circle's lowest point sits at
            // Position.
            collider.Center = Position - new Vector2( 0.0f, 96.0f );
            m_Colliders.Add( collider );

            return true;
        }
        public override void Load(ContentManager contentManager)
        {
            base.Load( contentManager );

            // After loading only the air sprite is attached; the ground sprite appears only once
            // Land runs.
            m_SpriteParts.Clear();
            m_SpriteParts.Add( m_AirSprite );
        }
        public override void Update(GameTime gameTime)
        {
            base.Update( gameTime );

            if( !m_Initialized || !m_Active )
                return;

            if( m_Triggered )
            {
                // Velocity grows by Speed on each update, without scaling by time. With 0.75 it
                // reads 0.75, 1.5, 2.25 and so on, so after 10 updates the boulder has moved 41.25
                // pixels.
                m_Velocity += m_Direction * m_Speed;
                m_Position += m_Velocity;

                // Only axes on which Destination differs from the start are tested, and
                // overshooting on any one of them lands the boulder.
                if( m_Destination.X > m_StartPosition.X && Position.X > m_Destination.X ||
                    m_Destination.X < m_StartPosition.X && Position.X < m_Destination.X ||
                    m_Destination.Y > m_StartPosition.Y && Position.Y > m_Destination.Y ||
                    m_Destination.Y < m_StartPosition.Y && Position.Y < m_Destination.Y )
                    Land();
            }

            ( m_Colliders[0] as CircleCollider ).Center = Position - new Vector2( 0.0f, 96.0f );
        }
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw( gameTime, spriteBatch );
        }
        public override void Destroy()
        {
        }

        public void Trigger()
        {
            // Once landed, Trigger does nothing, so a landed boulder never moves again.
            if( !m_Landed )
            {
                m_Direction = m_Destination - m_Position;
                m_Direction.Normalize();

                m_StartPosition = Position;
                m_Triggered = true;
            }
        }
        public void Land()
        {
            m_Velocity = Vector2.Zero;
            m_Triggered = false;
            m_Landed = true;

            m_SpriteParts.Clear();
            m_SpriteParts.Add( m_GroundSprite );
        }
    }
}
