/*
 * Defines a melee enemy with 2 health that chases its target and bites when within 128 units. It
 * calls Trigger the first time its position falls in the camera view. Init builds the body circle
 * at m_Colliders[0] and an inactive sensor line at m_Colliders[1]. Once the Wolf is triggered,
 * Update places both colliders on the side it is moving toward. UpdateAI sets m_DesiredState and
 * accelerates m_Velocity, and the state hooks swap the sheet at m_SpriteParts[0]. During
 * Attacking, TickState enables the line for one tick when the animation reaches frame index 1.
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
    public class Wolf : Enemy
    {
        public Wolf() { }

        public override bool Init()
        {
            base.Init();

            m_Type = EnemyType.Wolf;
            
            m_Damage = 10.0f;
            // Health 2, against 12 for the Barbarian and Hunter, with the same 0.75 drag.
            m_Health = 2.0f;

            m_Drag = 0.75f;

            xSpeed = 80.0f;
            ySpeed = 65.0f;

            CircleCollider cc = new CircleCollider();
            // The body circle starts 64 above Position with radius 64. Update moves it sideways by
            // facing once the Wolf is triggered.
            cc.Center = this.Position - new Vector2(0.0f, 64.0f);
            cc.Radius = 64.0f;
            m_Colliders.Add(cc);
            // The velocity limit is tied to the collider radius, giving 64.
            m_VelocityLimit = cc.Radius;

            LineCollider lc = new LineCollider();
            lc.GroupID = CollisionGroup.SENSOR;
            // The sensor line starts inactive; TickState turns it on only at attack frame index 1.
            lc.Active = false;
            m_Colliders.Add(lc);

            // OnEnterState picks only the attack, death and run sheets. This sheet sits at index 0
            // only until the first state entry.
            SpriteSheet tempSheet = new SpriteSheet("Actors/Wolf", 224, 160);
            tempSheet.AddAnimation("temp", new int[] { 0 }, 1, OnFinishAnimation.Stop);
            tempSheet.m_Origin = new Vector2(112.0f, 160.0f);
            m_SpriteSheets.Add("temp", tempSheet);
            m_SpriteParts.Add(tempSheet);

            SpriteSheet attack = new SpriteSheet("Actors/wolf_attack_sheet", 384, 320);
            // A six-entry looping sequence; index 1 is the bite frame that TickState watches.
            attack.AddAnimation("attack",
                new int[] { 0, 1, 2, 3, 4, 5 },
                15,
                OnFinishAnimation.Loop);
            attack.m_Origin = new Vector2(224.0f, 274.0f);
            m_SpriteSheets.Add("attack", attack);
            m_SpriteParts.Add(attack);

            SpriteSheet death = new SpriteSheet("Actors/wolf_death_sheet", 384, 320);
            death.AddAnimation("death",
                new int[] { 0, 1, 2, 3, 4, 5, 6 },
                15,
                OnFinishAnimation.Stop);
            death.m_Origin = new Vector2(224.0f, 274.0f);
            m_SpriteSheets.Add("death", death);
            m_SpriteParts.Add(death);

            SpriteSheet run = new SpriteSheet("Actors/wolf_run_sheet", 384, 320);
            run.AddAnimation("run",
                new int[] { 0, 1, 2, 3, 4 },
                15,
                OnFinishAnimation.Loop);
            // Idle is the run sheet's first frame, so Idle and Running share one texture.
            run.AddAnimation("idle", new int[] { 0 }, 15, OnFinishAnimation.Loop);
            run.m_Origin = new Vector2(224.0f, 274.0f);
            m_SpriteSheets.Add("run", run);
            m_SpriteParts.Add(run);

            m_Shadow.m_Scale = new Vector2(2.0f, 1.0f);

            return true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!m_Triggered && this.SceneManager.Camera.InFrustum(Position, 64.0f))
            {
                Trigger();
            }

            // Orient our sprite and attack direction intelligently
            if (m_Triggered)
            {
                // Before Trigger, nothing in this Update moves the colliders, so the body circle
                // stays where Init placed it. An X velocity of exactly zero counts as facing left.
                // Going right from Position (400, 300), the line runs (400, 236) to (528, 236) and
                // the circle centre is (384, 236).
                if (m_Velocity.X > 0.0f) // Going right
                {
                    if (!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = true;
                        m_SpriteParts[0].m_Origin = new Vector2(224.0f, 274.0f);
                    }

                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0.0f, 64.0f);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(-128.0f, 64.0f);
                    (m_Colliders[0] as CircleCollider).Center = this.Position - new Vector2(16.0f, 64.0f);
                }
                else // Going left
                {
                    // Going left from Position (400, 300), the line starts 64 left and runs (336,
                    // 236) to (208, 236), and the circle centre moves to (352, 236).
                    if (!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = false;
                        m_SpriteParts[0].m_Origin = new Vector2(224.0f, 274.0f);
                    }

                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(64.0f, 64.0f);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(192.0f, 64.0f);
                    (m_Colliders[0] as CircleCollider).Center = this.Position - new Vector2(48.0f, 64.0f);
                }
            }
        }

        /// <summary>
        /// Rebuilds m_SpriteParts so the entered state's sheet sits at index 0, followed by blood,
        /// mist and shadow.
        /// </summary>
        protected override void OnEnterState(EnemyState state)
        {
            m_SpriteParts.Clear();

            switch (state)
            {
                case EnemyState.Attacking:
                    m_HitAlreadyRegistered = false;
                    m_SpriteParts.Add(m_SpriteSheets["attack"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("attack", true);
                    break;

                case EnemyState.Dying:

                    // The dying body circle becomes a sensor before the death animation plays.
                    m_Colliders[0].GroupID = CollisionGroup.SENSOR;
                    m_SpriteParts.Add(m_SpriteSheets["death"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("death", true);
                    break;

                case EnemyState.Idle:

                    m_SpriteParts.Add(m_SpriteSheets["run"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("idle", true);
                    break;

                case EnemyState.Running:

                    m_SpriteParts.Add(m_SpriteSheets["run"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("run", true);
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

                    // Frame index 0 clears the flag and disables the line, and the first tick on
                    // index 1 enables it. Later ticks on index 1 and indices 2–5 disable it, so
                    // each loop gives one active tick.
                    if ((m_SpriteParts[0] as SpriteSheet).CurrentAnimation.CurrentFrameIndex < 1)
                    {
                        m_HitAlreadyRegistered = false;
                        m_Colliders[1].Active = false;
                    }
                    else if ((m_SpriteParts[0] as SpriteSheet).CurrentAnimation.CurrentFrameIndex == 1 && !m_HitAlreadyRegistered)
                    {
                        m_Colliders[1].Active = true;
                        m_HitAlreadyRegistered = true;
                    }
                    else
                    {
                        m_Colliders[1].Active = false;
                    }
                    break;

                case EnemyState.Dying:
                    
                    break;
            }
        }

        /// <summary>
        /// Leaving Attacking switches the line off so a bite enabled on the final tick does not
        /// carry into the next state.
        /// </summary>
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

        public override void Trigger()
        {
            base.Trigger();
            // The sensor line is forced off after base.Trigger runs.
            m_Colliders[1].Active = false;
        }

        protected override void UpdateAI(GameTime gameTime)
        {
            // Nothing changes while the Wolf is dying or is about to enter Dying.
            if (m_CurrentState != EnemyState.Dying && m_DesiredState != EnemyState.Dying)
            {
                // Over 128 units the Wolf accelerates and runs; within 128 it attacks. Being over
                // 128 also keeps dir nonzero for Normalize.
                if (Vector2.Distance(this.Position, m_CurrentTarget) > 128.0f)
                {
                    Vector2 dir = m_CurrentTarget - this.Position;
                    dir.Normalize();

                    // Acceleration is scaled per axis and by frame time. At 60 ticks per second, a
                    // target straight to the left subtracts 80/60 ≈ 1.33 from X velocity each
                    // tick.
                    m_Velocity += dir * new Vector2(xSpeed, ySpeed) * 
                                  (float)gameTime.ElapsedGameTime.TotalSeconds;
                    m_DesiredState = EnemyState.Running;
                }
                else
                {
                    m_DesiredState = EnemyState.Attacking;
                }
            }
        }
    }
}
