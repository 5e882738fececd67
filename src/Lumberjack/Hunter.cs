/*
 * Defines a ranged enemy that attacks when within 800 horizontal units of its target and otherwise
 * idles. Its UpdateAI changes no velocity. It calls Trigger the first time its position falls
 * inside the camera view, after which Update mirrors the sprite toward its X velocity. The state
 * hooks swap the sheet at m_SpriteParts[0]. While attacking, TickState watches the sheet frame and
 * spawns an Arrow when frame 10 shows, with m_ArrowThrown limiting this to one per pass. The
 * sensor line at m_Colliders[1] is switched off in Update, in Trigger and on leaving Attacking.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Lumberjack
{
    public class Hunter : Enemy
    {
        /// <summary>
        /// Set once the arrow for the current pass through sheet frame 10 has been spawned. It is
        /// cleared on any other frame and on entering Attacking.
        /// </summary>
        private bool m_ArrowThrown;
        
        public Hunter() { }

        public override bool Init()
        {
            base.Init();
            
            m_Type = EnemyType.Hunter;
            
            // m_Damage is copied onto each Arrow spawned in TickState.
            m_Damage = 10.0f;
            m_Health = 12.0f;

            m_Drag = 0.75f;

            xSpeed = 60.0f;
            ySpeed = 35.0f;
            
            CircleCollider cc = new CircleCollider();
            cc.Center = this.Position - new Vector2(0.0f, 64.0f);
            cc.Radius = 64.0f;
            m_Colliders.Add(cc);
            m_VelocityLimit = cc.Radius;

            LineCollider lc = new LineCollider();
            lc.GroupID = CollisionGroup.SENSOR;
            lc.Active = false;
            m_Colliders.Add(lc);
            
            SpriteSheet attack = new SpriteSheet("Actors/hunter_attack_sheet", 448, 448);
            // The sequence has 24 entries: frame 0 held nine times, frames 1–11 once each, then
            // frame 11 held four more times. Frame 10 appears only once, so each loop fires one
            // arrow.
            attack.AddAnimation("attack", 
                new int[] { 
                    0, 0, 0, 0, 0, 0, 0, 0, 0, 
                    1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 
                    11, 11, 11, 11
                },
                15,
                OnFinishAnimation.Loop);
            // All three sheets share the origin (274, 401), and Update keeps that origin in both
            // facings.
            attack.m_Origin = new Vector2(274.0f, 401.0f);
            m_SpriteSheets.Add("attack", attack);
            m_SpriteParts.Add(attack);

            SpriteSheet death = new SpriteSheet("Actors/hunter_death_sheet", 448, 448);
            death.AddAnimation("death", 
                new int[] {
                    0, 1, 2, 3, 4, 5, 6
                },
                15,
                OnFinishAnimation.Stop);
            death.m_Origin = new Vector2(274.0f, 401.0f);
            m_SpriteSheets.Add("death", death);
            m_SpriteParts.Add(death);

            SpriteSheet idle = new SpriteSheet("Actors/hunter_idle_sheet", 448, 448);
            idle.AddAnimation("idle", new int[] { 0 }, 1, OnFinishAnimation.Loop);
            idle.m_Origin = new Vector2(274.0f, 401.0f);
            m_SpriteSheets.Add("idle", idle);
            m_SpriteParts.Add(idle);

            return true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The sensor line is reset to inactive at the start of every Update, before the facing
            // code repositions it.
            m_Colliders[1].Active = false;

            // The frustum test uses Position with a 64 radius and runs only while m_Triggered is
            // false.
            if (!m_Triggered && this.SceneManager.Camera.InFrustum(Position, 64.0f))
            {
                Trigger();
            }

            // Orient our sprite and attack direction intelligently
            if (m_Triggered)
            {
                // An X velocity of exactly zero takes the else branch. The line endpoints match a
                // 128-unit reach 96 above Position on the moving side.
                if (m_Velocity.X > 0.0f) // Going right
                {
                    if (!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = true;
                        m_SpriteParts[0].m_Origin = new Vector2(274.0f, 401.0f);
                    }

                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0.0f, 96.0f);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(-128.0f, 96.0f);
                }
                else // Going left
                {
                    if (!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = false;
                        m_SpriteParts[0].m_Origin = new Vector2(274.0f, 401.0f);
                    }

                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0.0f, 96.0f);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(128.0f, 96.0f);
                }
            }
            
            (m_Colliders[0] as CircleCollider).Center = this.Position - new Vector2(0.0f, 64.0f);
        }

        /// <summary>
        /// Rebuilds m_SpriteParts so the entered state's sheet sits at index 0, with blood, mist
        /// and shadow re-added after it.
        /// </summary>
        protected override void OnEnterState(EnemyState state)
        {
            m_SpriteParts.Clear();
            
            switch (state)
            {
                case EnemyState.Attacking:
                    // Resetting the arrow flag on entry lets the first frame 10 of a fresh attack
                    // fire.
                    m_ArrowThrown = false;
                    m_SpriteParts.Add(m_SpriteSheets["attack"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("attack", true);
                    m_HitAlreadyRegistered = false;
                    break;

                case EnemyState.Dying:

                    // The body circle becomes a sensor before the death animation starts.
                    m_Colliders[0].GroupID = CollisionGroup.SENSOR;
                    m_SpriteParts.Add(m_SpriteSheets["death"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("death", true);
                    break;

                case EnemyState.Idle:

                    m_SpriteParts.Add(m_SpriteSheets["idle"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("idle", true);
                    m_HitAlreadyRegistered = false;
                    break;

                case EnemyState.Running:

                    m_SpriteParts.Add(m_SpriteSheets["attack"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("idle", true);
                    m_HitAlreadyRegistered = false;
                    break;
            }

            m_SpriteParts.Add(m_BloodEmitter);
            m_SpriteParts.Add(m_MistEmitter);
            m_SpriteParts.Add(m_Shadow);
        }

        protected override void TickState(EnemyState state, GameTime gameTime)
        {
            switch (state)
            {
                case EnemyState.Idle:
                case EnemyState.Running:

                    break;

                case EnemyState.Attacking:

                    // CurrentFrameOnSheet is the sheet frame number, not the position in the
                    // 24-entry list. It therefore matches list entry 18, the only entry showing
                    // frame 10.
                    if ((m_SpriteParts[0] as SpriteSheet).CurrentAnimation.CurrentFrameOnSheet == 10)
                    {
                        if (!m_ArrowThrown)
                        {
                            Arrow arrow = new Arrow();
                            // The spawn point is fixed at 72 left and 187 above Position,
                            // whichever way the Hunter faces.
                            arrow.Position = Position + new Vector2(-72.0f, -187.0f);
                            // Position is assigned before Init, because Init methods in these
                            // classes place colliders relative to Position.
                            arrow.Init();
                            arrow.Damage = m_Damage;
                            this.SceneManager.AddSceneObject(arrow);
                            // The arrow's first collider is registered with the gameplay screen
                            // only when a screen exists.
                            if (this.SceneManager.GameplayScreen != null)
                            {
                                this.SceneManager.GameplayScreen.Colliders.Add(arrow.m_Colliders[0]);
                            }
                            Vector2 dir = m_CurrentTarget - arrow.Position;
                            // Zeroing Y makes the arrow fly horizontally. For example, target
                            // (100, 500) from arrow (928, 213) gives (−828, 0), which normalizes
                            // to (−1, 0).
                            dir.Y = 0.0f;
                            dir.Normalize();
                            arrow.Fire(dir);
                            m_ArrowThrown = true;
                        }
                    }
                    else
                    {
                        // Any other frame rearms the flag, so frame 10 in the next loop fires
                        // again.
                        m_ArrowThrown = false;
                    }
                    break;

                case EnemyState.Dying:

                    break;
            }
        }

        protected override void OnExitState(EnemyState state)
        {
            switch (state)
            {
                case EnemyState.Idle:
                case EnemyState.Running:
                
                    break;

                case EnemyState.Attacking:

                    m_Colliders[1].Active = false;
                    break;

                case EnemyState.Dying:
                    
                    break;
            }
        }

        /// <summary>
        /// When hit mid-attack, m_CurrentState is set to NULL while m_DesiredState stays Attacking,
        /// so the two differ. base.Damage runs afterward, so any desired state it assigns replaces
        /// Attacking.
        /// </summary>
        public override void Damage(float amount)
        {
            if (m_CurrentState == EnemyState.Attacking)
            {
                m_DesiredState = EnemyState.Attacking;
                m_CurrentState = EnemyState.NULL;
            }

            base.Damage(amount);
        }

        public override void SetTarget(Vector2 v)
        {
            // The target is shifted 80 units in +Y before the base stores it, so (500, 300)
            // becomes (500, 380).
            base.SetTarget(v + new Vector2(0.0f, 80.0f));
        }

        public override void Trigger()
        {
            base.Trigger();

            // Besides turning the sensor line off, Trigger makes sure the body circle is active.
            m_Colliders[0].Active = true;
            m_Colliders[1].Active = false;
        }

        protected override void UpdateAI(GameTime gameTime)
        {
            // Nothing changes while the Hunter is dying or is about to enter Dying.
            if (m_CurrentState != EnemyState.Dying && m_DesiredState != EnemyState.Dying)
            {
                // Only horizontal distance counts. Hunter X 1000 against target X 150 gives 850 >
                // 800, so it idles; at X 900 the gap is 750 and it attacks.
                if (Math.Abs(this.Position.X - m_CurrentTarget.X) > 800.0f)
                {
                    m_DesiredState = EnemyState.Idle;
                }
                else
                {
                    m_DesiredState = EnemyState.Attacking;
                }
            }
        }
    }
}
