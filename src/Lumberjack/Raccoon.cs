/*
 * Defines a smaller enemy that chases its current target and bites when close. It follows the hobo
 * pattern: body circle at collider index 0, attack line at index 1, and sheets stored by name. It
 * adds a randomly chosen death animation, sounds on attack, hit and death, and a per-frame layer
 * bonus derived from its vertical position within the current limits. Update handles the trigger,
 * facing and collider placement. UpdateAI chooses Running or Attacking, OnEnterState swaps the
 * sheet, and TickState opens the attack line for one tick per bite.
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
    /// Raccoon class.
    /// </summary>
    public class Raccoon : Enemy
    {
        #region --ENEMY CONTRACT--

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Raccoon() : base() { }


        /// <summary>
        /// Inits this _enemy_.
        /// </summary>
        public override bool Init()
        {
            // The values below are assigned after base.Init, so they take effect over anything it
            // sets for these fields.
            base.Init();

            m_Type = EnemyType.Raccoon;
            m_Damage = 5.0f;
            m_Health = 2.0f;
            m_Drag = 0.75f;

            // These are acceleration per second on each axis, applied separately by UpdateAI.
            xSpeed = 70.0f;
            ySpeed = 55.0f;

            // Update, TickState and OnExitState reach the colliders by position, so the circle
            // must be index 0 and the attack line index 1.
            CircleCollider mainCollider = new CircleCollider();
            mainCollider.Center = Position - new Vector2(0.0f, 80.0f);
            mainCollider.Radius = 48.0f;
            m_Colliders.Add(mainCollider);
            // The velocity cap equals the body radius, here 48.
            m_VelocityLimit = mainCollider.Radius;

            // The attack line starts as an inactive sensor and is opened only at the bite frame in
            // TickState.
            LineCollider attackCollider = new LineCollider();
            attackCollider.GroupID = CollisionGroup.SENSOR;
            attackCollider.Active = false;
            m_Colliders.Add(attackCollider);

            // The run sheet also holds the one-frame idle animation used for the Idle state.
            SpriteSheet runSheet = new SpriteSheet("Actors/raccoon_run_sheet", 320, 256);
            runSheet.AddAnimation("run", new int[] { 0, 1, 2, 3, 4, 5, 6 }, 15, OnFinishAnimation.Loop, false);
            runSheet.AddAnimation("idle", new int[] { 0 }, 15, OnFinishAnimation.Loop, false);
            runSheet.m_Origin = new Vector2(160.0f, 192.0f);
            m_SpriteSheets.Add("run", runSheet);
            m_SpriteParts.Add(runSheet);

            // There are two death sheets; OnEnterState picks one of them at random on each death.
            SpriteSheet death1Sheet = new SpriteSheet("Actors/raccoon_death1_sheet", 320, 256);
            death1Sheet.AddAnimation("death1", new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }, 15, OnFinishAnimation.Stop, false);
            death1Sheet.m_Origin = new Vector2(160.0f, 192.0f);
            m_SpriteSheets.Add("death1", death1Sheet);
            m_SpriteParts.Add(death1Sheet);

            SpriteSheet death2Sheet = new SpriteSheet("Actors/raccoon_death2_sheet", 320, 256);
            death2Sheet.AddAnimation("death2", new int[] { 0, 1, 2, 3, 4, 5 }, 15, OnFinishAnimation.Stop, false);
            death2Sheet.m_Origin = new Vector2(160.0f, 192.0f);
            m_SpriteSheets.Add("death2", death2Sheet);
            m_SpriteParts.Add(death2Sheet);

            SpriteSheet attackSheet = new SpriteSheet("Actors/raccoon_attack_sheet", 320, 256);
            attackSheet.AddAnimation("attack", new int[] { 0, 1, 2, 3, 4, 5, 6, 7 }, 15, OnFinishAnimation.Loop, false);
            attackSheet.m_Origin = new Vector2(160.0f, 192.0f);
            m_SpriteSheets.Add("attack", attackSheet);
            m_SpriteParts.Add(attackSheet);

            // shadow
            m_Shadow.m_Scale = new Vector2(0.8f);
            // The shared shadow is scaled to 0.8 and offset 32 upward.
            m_Shadow.m_Offset = -new Vector2(0.0f, 32.0f);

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

            if (m_Triggered)
            {
                // Moving right flips the sprite and points the 128-long attack line right from 128
                // above Position. Example: at (300,500) the line runs from (300,372) to (428,372),
                // or to (172,372) when the velocity is not positive.
                if (m_Velocity.X > 0.0f)
                {
                    // After a state handled by the default case in OnEnterState, no sheet sits
                    // ahead of the emitters, so this check keeps the flip off an Emitter.
                    if (!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = true;
                        m_SpriteParts[0].m_Origin = new Vector2(160.0f, 256.0f);
                    }

                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0.0f, 128.0f);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(-128.0f, 128.0f);
                }
                else
                {
                    if (!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = false;
                        m_SpriteParts[0].m_Origin = new Vector2(160.0f, 256.0f);
                    }

                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0.0f, 128.0f);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(128.0f, 128.0f);
                }
            }

            (m_Colliders[0] as CircleCollider).Center = Position - new Vector2(0.0f, 80.0f);

            // update bonus layer:
            if (!EditorMode)
            {
                // The bonus falls linearly from 0.1, when Position.Y - 32 equals the top limit, to
                // 0 at the bottom limit. Example: top 100, bottom 500, Y 332 gives 0.1 × (1 −
                // 200/400) = 0.05. It is skipped in the editor.
                m_LayerAdjustment = 0.1f * (1.0f - (Position.Y - 32 - m_CurrentTopLimit) / (m_CurrentBottomLimit - m_CurrentTopLimit));
            }
        }

        /// <summary>
        /// Called whenever the raccoon enters a new state.
        /// </summary>
        protected override void OnEnterState(EnemyState state)
        {
            // The list is cleared first and the emitters and shadow are appended last, so the
            // state's sheet stays at index 0 for Update and TickState.
            m_SpriteParts.Clear();

            switch (state)
            {
                case EnemyState.Attacking:
                    m_SpriteParts.Add(m_SpriteSheets["attack"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("attack", true);
                    // Entering Attacking re-arms the hit and plays the raccoon sound at the start
                    // of every attack.
                    m_HitAlreadyRegistered = false;
                    Audio.PlaySound("raccoon");
                    break;

                case EnemyState.Dying:
                    // Velocity is zeroed at once so the death plays in place.
                    m_Velocity = Vector2.Zero;

                    // This is a coin flip: a roll under 0.5 plays the nine-frame death1, otherwise
                    // the six-frame death2.
                    if (Globals.RandFloatRange(0.0f, 1.0f) < 0.5f)
                    {
                        m_SpriteParts.Add(m_SpriteSheets["death1"]);
                        (m_SpriteParts[0] as SpriteSheet).PlayAnimation("death1", true);
                    }
                    else
                    {
                        m_SpriteParts.Add(m_SpriteSheets["death2"]);
                        (m_SpriteParts[0] as SpriteSheet).PlayAnimation("death2", true);
                    }

                    // The body circle becomes a sensor once dying.
                    m_Colliders[0].GroupID = CollisionGroup.SENSOR;
                    Audio.PlaySound("raccoon");
                    break;

                case EnemyState.Idle:
                    // Idle reuses the run sheet with its single-frame idle animation.
                    m_SpriteParts.Add(m_SpriteSheets["run"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("idle", true);
                    break;

                case EnemyState.Running:
                    m_SpriteParts.Add(m_SpriteSheets["run"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("run", true);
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
                    // Frames 0 to 4 re-arm the hit. Because the eight-frame attack loops, each
                    // pass can land one bite.
                    if ((m_SpriteParts[0] as SpriteSheet).CurrentAnimation.CurrentFrameIndex < 5)
                    {
                        m_HitAlreadyRegistered = false;
                        break;
                    }
                    // Only the first tick showing frame 5 opens the line and plays the sound. The
                    // next tick sees the flag set and closes the line, so it is live for one
                    // update.
                    if ((m_SpriteParts[0] as SpriteSheet).CurrentAnimation.CurrentFrameIndex == 5 && !m_HitAlreadyRegistered)
                    {
                        m_Colliders[1].Active = true;
                        m_HitAlreadyRegistered = true;
                        Audio.PlaySound("raccoon");
                        break;
                    }

                    m_Colliders[1].Active = false;
                    break;
            }
        }

        /// <summary>
        /// Called whenever the raccoon is about to leave a state.
        /// </summary>
        protected override void OnExitState(EnemyState state)
        {
            switch (state)
            {
                case EnemyState.Attacking:
                    // This closes the attack line when the raccoon leaves Attacking mid-bite.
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
        /// Raccoon specific AI.
        /// </summary>
        protected override void UpdateAI(GameTime gameTime)
        {
            // While dying is current or pending, the AI neither steers nor picks states.
            if ((m_CurrentState != EnemyState.Dying) && (m_DesiredState != EnemyState.Dying))
            {
                // Beyond 128 the raccoon accelerates toward the target; within it, it attacks. The
                // check also keeps dir nonzero before Normalize.
                if (Vector2.Distance(Position, m_CurrentTarget) > 128.0f)
                {
                    Vector2 dir = m_CurrentTarget - Position;
                    dir.Normalize();
                    // Example: with a target straight to the right and a 1/60 s step, X velocity
                    // grows by 70/60 ≈ 1.17. Straight below, Y velocity grows by 55/60 ≈ 0.92.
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
