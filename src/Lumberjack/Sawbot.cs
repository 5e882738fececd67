/*
 * An enemy that is triggered when the camera sees it, runs at its target once it is within 400
 * pixels, and is marked for removal when it gets 512 pixels outside the view. As Enemy overrides,
 * OnEnterState rebuilds the sprite list for the new state, TickState and OnExitState switch the
 * second collider, and UpdateAI picks the desired state. Collider 0 is the circular body. Collider
 * 1 is a sensor line over the head; Trigger turns it off and the Running state turns it back on.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Lumberjack
{
    public class Sawbot : Enemy
    {
        #region Constructor

        public Sawbot() : base()
        {
        }

        #endregion

        #region Scene Object Methods
        public override bool Init()
        {
            base.Init();

            // Set the type.
            m_Type = EnemyType.Sawbot;

            // Set health and damage.
            m_Damage = 5.0f;
            m_Health = 1.0f;
            m_Drag = 1.0f;

            // Set speed and direction.
            xSpeed = 550.0f;
            ySpeed = 550.0f;

            // Add a collider.
            CircleCollider _collider = new CircleCollider();
            // Update moves this center to 36 above Position on every frame, so this starting value
            // holds only until the first update.
            _collider.Center = Position - new Vector2( 0.0f, 72.0f );
            _collider.Radius = 36.0f;
            m_Colliders.Add( _collider );

            // Set velocity scale limit.
            m_VelocityLimit = _collider.Radius;

            // Add a line collider so you can't stand
            // on the head.
            LineCollider _line = new LineCollider();
            _line.GroupID = CollisionGroup.SENSOR;
            _line.Active = false;
            m_Colliders.Add( _line );

            // Create spritesheet and animations.
            SpriteSheet _sheet = new SpriteSheet( "Actors/Sawbot_run_sheet", 320, 256 );
            // The run animation has one frame, index 0, looped.
            _sheet.AddAnimation( "run", new int[] { 0 }, 15, OnFinishAnimation.Loop, false );
            _sheet.m_Origin = new Vector2( 154.0f, 224.0f );

            // Add sheet to the dictionary, and attach it to the enemy.
            m_SpriteSheets.Add( "run", _sheet );
            m_SpriteParts.Add( _sheet );

            // Modify the shadow to be better for this enemy.
            m_Shadow.m_Scale = new Vector2( 0.8f );
            m_Shadow.m_Offset = -new Vector2( 0.0f, 32.0f );

            return true;

        }
        public override void Update(GameTime gameTime)
        {
            base.Update( gameTime );

            // Trigger the enemy.
            if( !m_Triggered && SceneManager.Camera.InFrustum( Position, 64.0f ) )
                Trigger();

            if( m_Triggered )
            {
                // Moving right flips the sprite and points the head line from 64 above Position to
                // 128 pixels right of that point. Otherwise the sprite is unflipped and the line
                // points left. The first sprite part is skipped when it is an emitter, which can
                // happen when OnEnterState added no sheet, as in Attacking or Dying.
                if( m_Velocity.X > 0.0f )
                {
                    if( !( m_SpriteParts[0] is Emitter ) )
                    {
                        m_SpriteParts[0].m_FlipX = true;
                        m_SpriteParts[0].m_Origin = new Vector2( 154.0f, 224.0f );
                    }

                    ( m_Colliders[1] as LineCollider ).V1 = Position - new Vector2( 0.0f, 64.0f );
                    ( m_Colliders[1] as LineCollider ).V2 = Position - new Vector2( -128.0f, 64.0f );
                }
                else
                {
                    if( !( m_SpriteParts[0] is Emitter ) )
                    {
                        m_SpriteParts[0].m_FlipX = false;
                        m_SpriteParts[0].m_Origin = new Vector2( 154.0f, 224.0f );
                    }

                    ( m_Colliders[1] as LineCollider ).V1 = Position - new Vector2( 0.0f, 64.0f );
                    ( m_Colliders[1] as LineCollider ).V2 = Position - new Vector2( 128.0f, 64.0f );
                }

                // Do culling checks.
                if( m_Triggered && !SceneManager.Camera.InFrustum( Position, 512.0f ) )
                    ToBeRemoved = true;
            }

            ( m_Colliders[0] as CircleCollider ).Center = Position - new Vector2( 0.0f, 36.0f );
        }

        #endregion

        #region Enemy Methods

        /// <summary>
        /// Clearing and re-adding keeps a fixed order: the state's sheet first, if any, then blood
        /// emitter, mist emitter and shadow. Update relies on this when it reads m_SpriteParts[0].
        /// </summary>
        protected override void OnEnterState( EnemyState state )
        {
            // Clear the sprite parts so we can attach associated sprites based on state.
            m_SpriteParts.Clear();

            switch( state )
            {
                case EnemyState.Idle:
                {
                    m_SpriteParts.Add( m_SpriteSheets["run"] );
                    ( m_SpriteParts[0] as SpriteSheet ).PlayAnimation( "run", true );
                } break;
                case EnemyState.Running:
                {
                    m_SpriteParts.Add( m_SpriteSheets["run"] );
                    ( m_SpriteParts[0] as SpriteSheet ).PlayAnimation( "run", true );
                    m_Colliders[1].Active = true;
                } break;
                case EnemyState.Attacking:
                {

                } break;
                case EnemyState.Dying:
                {

                } break;
            }

            // Re-add the shadow and emitters.
            m_SpriteParts.Add( m_BloodEmitter );
            m_SpriteParts.Add( m_MistEmitter );
            m_SpriteParts.Add( m_Shadow );
        }
        protected override void TickState( EnemyState state, GameTime gameTime )
        {
            switch( state )
            {
                case EnemyState.Idle:
                {

                } break;
                case EnemyState.Running:
                {
                    // The sensor is switched on again on every tick while running, after Trigger
                    // turned it off.
                    m_Colliders[1].Active = true;
                } break;
                case EnemyState.Attacking:
                {

                } break;
                case EnemyState.Dying:
                {

                } break;
            }
        }
        protected override void OnExitState( EnemyState state )
        {
            switch( state )
            {
                case EnemyState.Idle:
                {

                } break;
                case EnemyState.Running:
                {

                } break;
                case EnemyState.Attacking:
                {
                    m_Colliders[1].Active = false;
                } break;
                case EnemyState.Dying:
                {

                } break;
            }
        }
        public override void Trigger()
        {
            // Call the base.
            base.Trigger();

            // Disable the head collider, so you can't kill it by standing on it.
            m_Colliders[1].Active = false;
        }

        #endregion

        #region AI
        protected override void UpdateAI( GameTime gameTime )
        {
            // No movement decisions are made while dying or about to die.
            if( m_CurrentState == EnemyState.Dying || m_DesiredState == EnemyState.Dying )
                return;

            // Stop and idle once the target is near.
            if( Vector2.Distance( Position, m_CurrentTarget ) < 640.0f && m_CurrentState != EnemyState.Running )
            {
                // Within 640 pixels and not yet running, the sawbot stops and idles. The 400 pixel
                // check below can override this in the same call, so a target 300 pixels away ends
                // in Running with velocity built up from zero.
                Velocity = Vector2.Zero;
                m_DesiredState = EnemyState.Idle;
            }

            // Move towards the player if he's close enough.
            if( Vector2.Distance( Position, m_CurrentTarget ) < 400 && m_CurrentState != EnemyState.Running )
            {
                Vector2 direction = m_CurrentTarget - m_Position;
                direction.Normalize();
                // Adds 550 pixels per second on each axis times the unit direction and the frame
                // time. At 60 updates per second, a target due right adds about 9.2 to X velocity
                // per update. Once Running, neither check applies, so the velocity set here is
                // kept.
                m_Velocity += direction * new Vector2( xSpeed, ySpeed ) * (float)gameTime.ElapsedGameTime.TotalSeconds;
                m_DesiredState = EnemyState.Running;
            }
        }
        #endregion
    }
}
