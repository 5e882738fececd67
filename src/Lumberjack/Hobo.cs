/*
 * Defines a boss enemy that chases its current target and swings at it from close range. Init
 * builds a body circle at collider index 0 and an attack line at index 1, plus run, attack and
 * death sprite sheets stored by name. Each frame, Update triggers the hobo once the camera frustum
 * test passes and keeps its facing and colliders in line with its velocity. UpdateAI picks Running
 * or Attacking by distance, OnEnterState swaps in the matching sheet, and TickState opens the
 * attack line for one tick per swing.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace Lumberjack
{
    /// <summary>
    /// Hobo boss class.
    /// </summary>
    public class Hobo : Enemy
    {
        #region --ENEMY CONTRACT--

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Hobo() : base() { }

        /// <summary>
        /// Inits this _enemy_.
        /// </summary>
        public override bool Init()
        {
            // The values below are assigned after base.Init, so they take effect over anything it
            // sets for these fields.
            base.Init();

            m_Type = EnemyType.Hobo;
            m_Damage = 10.0f;
            m_Health = 3.0f;
            m_Drag = 0.75f;

            // These are acceleration per second on each axis. UpdateAI scales the unit direction
            // by them separately, so the hobo gains speed more slowly vertically than
            // horizontally.
            xSpeed = 80.0f;
            ySpeed = 65.0f;

            // Update, TickState and OnExitState reach the colliders by position, so the circle
            // must be added first (index 0) and the attack line second (index 1).
            CircleCollider mainCollider = new CircleCollider();
            mainCollider.Center = Position - new Vector2(0.0f, 48.0f);
            mainCollider.Radius = 64.0f;
            m_Colliders.Add(mainCollider);
            // The velocity cap is tied to the body radius, here 64.
            m_VelocityLimit = mainCollider.Radius;

            // The attack line starts as an inactive sensor. Update places its ends every frame,
            // and TickState switches it on only at the hit frame.
            LineCollider attackCollider = new LineCollider();
            attackCollider.GroupID = CollisionGroup.SENSOR;
            attackCollider.Active = false;
            m_Colliders.Add(attackCollider);

            // The run sheet also holds the one-frame idle animation, which OnEnterState uses for
            // the Idle state.
            SpriteSheet runSheet = new SpriteSheet("Actors/hobo_run_sheet", 384, 384);
            runSheet.AddAnimation("run", new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 }, 15, OnFinishAnimation.Loop, false);
            runSheet.AddAnimation("idle", new int[] { 0 }, 15, OnFinishAnimation.Loop, false);
            runSheet.m_Origin = new Vector2(242.0f, 338.0f);
            m_SpriteSheets.Add("run", runSheet);
            m_SpriteParts.Add(runSheet);

            SpriteSheet attackSheet = new SpriteSheet("Actors/hobo_attack_sheet", 384, 384);
            attackSheet.AddAnimation("attack", new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 }, 15, OnFinishAnimation.Loop, false);
            attackSheet.m_Origin = new Vector2(242.0f, 338.0f);
            m_SpriteSheets.Add("attack", attackSheet);
            m_SpriteParts.Add(attackSheet);

            SpriteSheet deathSheet = new SpriteSheet("Actors/hobo_death_sheet", 384, 384);
            // Unlike run and attack, the death animation is set to Stop rather than Loop when it
            // finishes.
            deathSheet.AddAnimation("death", new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }, 15, OnFinishAnimation.Stop, false);
            deathSheet.m_Origin = new Vector2(242.0f, 338.0f);
            m_SpriteSheets.Add("death", deathSheet);
            m_SpriteParts.Add(deathSheet);

            return true;
        }


        /// <summary>
        /// Called on a per frame basis.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!m_Triggered && SceneManager.Camera.InFrustum(Position, 64.0f))
            {
                Trigger();
            }

            // The attack line is a 128-long horizontal segment, 128 above Position, on the side
            // the hobo faces. Example: at (500,400) moving right it runs from (500,272) to
            // (628,272); otherwise it runs to (372,272). The body circle is re-centred 72 above
            // Position every frame, whether or not the hobo is triggered.
            if (m_Triggered)
            {
                // Only a positive X velocity flips the sprite and swaps its origin. Zero or
                // negative velocity keeps the unflipped layout.
                if (m_Velocity.X > 0.0f)
                {
                    // After a state that falls to the default case in OnEnterState, no sheet sits
                    // ahead of the emitters, and this check keeps the flip off an Emitter.
                    if (!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = true;
                        m_SpriteParts[0].m_Origin = new Vector2(145.0f, 338.0f);
                    }

                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0.0f, 128.0f);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(-128.0f, 128.0f);
                }
                else
                {
                    if (!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = false;
                        m_SpriteParts[0].m_Origin = new Vector2(242.0f, 338.0f);
                    }

                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0.0f, 128.0f);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(128.0f, 128.0f);
                }
            }

            (m_Colliders[0] as CircleCollider).Center = Position - new Vector2(0.0f, 72.0f);
        }


        /// <summary>
        /// Called whenever the hobo enters a new state.
        /// </summary>
        protected override void OnEnterState(EnemyState state)
        {
            // The list is cleared first and the emitters and shadow are appended last, which keeps
            // the state's sheet at index 0, where Update and TickState read it.
            m_SpriteParts.Clear();

            switch (state)
            {
                case EnemyState.Running:
                    m_SpriteParts.Add(m_SpriteSheets["run"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("run", true);
                    break;

                case EnemyState.Attacking:
                    m_SpriteParts.Add(m_SpriteSheets["attack"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("attack", true);
                    break;

                case EnemyState.Dying:
                    m_SpriteParts.Add(m_SpriteSheets["death"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("death", true);
                    // A dying hobo's body circle is moved into the sensor group.
                    m_Colliders[0].GroupID = CollisionGroup.SENSOR;
                    break;

                case EnemyState.Idle:
                    m_SpriteParts.Add(m_SpriteSheets["run"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("idle", true);
                    break;

                default:
                    break;
            }

            m_SpriteParts.Add(m_BloodEmitter);
            m_SpriteParts.Add(m_MistEmitter);
            m_SpriteParts.Add(m_Shadow);
        }

        /// <summary>
        /// Called on a per frame basis.
        /// </summary>
        protected override void TickState(EnemyState state, GameTime gameTime)
        {
            switch (state)
            {
                case EnemyState.Attacking:
                    // Frames 0 to 9 re-arm the hit. Because the attack animation loops, each pass
                    // through its 14 frames can land one hit.
                    if ((m_SpriteParts[0] as SpriteSheet).CurrentAnimation.CurrentFrameIndex < 10)
                    {
                        m_HitAlreadyRegistered = false;
                        break;
                    }
                    // Only the first tick that shows frame 10 opens the line. On the next tick the
                    // flag is set, so control falls through and closes it. The line is therefore
                    // live for a single update even if frame 10 lasts several.
                    if ((m_SpriteParts[0] as SpriteSheet).CurrentAnimation.CurrentFrameIndex == 10 && !m_HitAlreadyRegistered)
                    {
                        m_Colliders[1].Active = true;
                        m_HitAlreadyRegistered = true;
                        break;
                    }

                    m_Colliders[1].Active = false;
                    break;
            }
        }

        /// <summary>
        /// Called whenever the hobo is about to leave a state.
        /// </summary>
        protected override void OnExitState(EnemyState state)
        {
            switch (state)
            {
                case EnemyState.Attacking:
                    // This closes the attack line when the hobo leaves Attacking mid-swing, so it
                    // is not left active while running or dying.
                    m_Colliders[1].Active = false;
                    break;
            }
        }

        public override void Trigger()
        {
            base.Trigger();
            // Triggering also makes sure the attack line starts closed.
            m_Colliders[1].Active = false;
        }

        /// <summary>
        /// Hobo specific AI.
        /// </summary>
        protected override void UpdateAI(GameTime gameTime)
        {
            // Once dying is current or pending, the AI stops steering and stops choosing states.
            if ((m_CurrentState != EnemyState.Dying) && (m_DesiredState != EnemyState.Dying))
            {
                // Beyond 128 the hobo accelerates toward the target; within it, it attacks. This
                // distance matches the length of the attack line, and it guarantees dir is nonzero
                // before Normalize.
                if (Vector2.Distance(Position, m_CurrentTarget) > 128.0f)
                {
                    Vector2 dir = m_CurrentTarget - Position;
                    dir.Normalize();
                    // Example: with a target straight to the right and a 1/60 s step, dir is (1,0)
                    // and X velocity grows by 80/60 ≈ 1.33. With a target straight below, Y
                    // velocity grows by 65/60 ≈ 1.08.
                    m_Velocity += dir * new Vector2(xSpeed, ySpeed) * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    m_DesiredState = EnemyState.Running;
                }
                else
                {
                    m_DesiredState = EnemyState.Attacking;
                }
            }
        }

        #endregion
    }
}
