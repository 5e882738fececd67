/*
 * Defines a melee enemy that steers toward its target and swings at it when within 128 units. It
 * calls Trigger the first time its position falls inside the camera view. Init builds two
 * colliders in a fixed order: a body circle at index 0 and an inactive sensor line at index 1. It
 * also builds named sprite sheets. UpdateAI writes m_DesiredState and accelerates m_Velocity, and
 * Update mirrors the sprite and moves the sensor line to the side the Barbarian is moving toward.
 * The state hooks swap the sheet at m_SpriteParts[0], and during Attacking they enable the sensor
 * line for one tick per swing.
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
    public class Barbarian : Enemy
    {   
        public Barbarian() { }

        /// <summary>
        /// The order in which colliders are added matters. Update, TickState and OnExitState reach
        /// the body circle as m_Colliders[0] and the sensor line as m_Colliders[1] by position
        /// alone.
        /// </summary>
        public override bool Init()
        {
            base.Init();
            
            m_Type = EnemyType.Barbarian;

            // These are assigned after base.Init, so any values it set for them are replaced.
            m_Damage = 15.0f;
            m_Health = 12.0f;

            m_Drag = 0.75f;

            xSpeed = 60.0f;
            ySpeed = 65.0f;

            CircleCollider cc = new CircleCollider();
            // The body circle sits 64 units above Position with radius 64, so its lowest point
            // touches Position. Update recomputes the center every tick because Position moves.
            cc.Center = this.Position - new Vector2(0.0f, 64.0f);
            cc.Radius = 64.0f;
            m_Colliders.Add(cc);
            // The velocity limit is tied to the collider radius, giving 64.
            m_VelocityLimit = cc.Radius;

            LineCollider lc = new LineCollider();
            // The sensor line starts inactive; TickState switches it on only when the attack
            // animation reaches frame index 4.
            lc.GroupID = CollisionGroup.SENSOR;
            lc.Active = false;
            m_Colliders.Add(lc);

            // Every sheet is added to m_SpriteParts here. OnEnterState later clears the list and
            // keeps only the sheet for the entered state.
            SpriteSheet tempSheet = new SpriteSheet("Actors/Barbarian", 224, 160);
            tempSheet.AddAnimation("temp", new int[] { 0 }, 1, OnFinishAnimation.Stop);
            tempSheet.m_Origin = new Vector2(112.0f, 160.0f);
            m_SpriteSheets.Add("temp", tempSheet);
            m_SpriteParts.Add(tempSheet);

            SpriteSheet attack = new SpriteSheet("Actors/barbarian_attack_sheet", 448, 448);
            // This is a seven-entry looping sequence. TickState reads the position in this list,
            // and index 4 is the frame that lands the hit.
            attack.AddAnimation("attack", 
                new int[] { 0, 1, 2, 3, 4, 5, 6 },
                15,
                OnFinishAnimation.Loop);
            attack.m_Origin = new Vector2(277.0f, 402.0f);
            m_SpriteSheets.Add("attack", attack);
            m_SpriteParts.Add(attack);

            SpriteSheet death = new SpriteSheet("Actors/barbarian_death_sheet", 544, 448);
            death.AddAnimation("death", 
                new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, 
                15, 
                OnFinishAnimation.Stop);
            death.m_Origin = new Vector2(325.0f, 402.0f);
            m_SpriteSheets.Add("death", death);
            m_SpriteParts.Add(death);

            SpriteSheet walk = new SpriteSheet("Actors/barbarian_walk_sheet", 448, 448);
            walk.AddAnimation("walk",
                new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 },
                15,
                OnFinishAnimation.Loop);
            // Idle reuses the walk sheet's first frame, so Idle and Running share one texture and
            // origin.
            walk.AddAnimation("idle", new int[] { 0 }, 15, OnFinishAnimation.Loop);
            walk.m_Origin = new Vector2(277.0f, 402.0f);
            m_SpriteSheets.Add("walk", walk);
            m_SpriteParts.Add(walk);
            
            m_Shadow.m_Scale = new Vector2(2.5f, 1.0f);

            return true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            
            // The frustum test uses Position with a 64 radius and runs only while m_Triggered is
            // false.
            if (!m_Triggered && this.SceneManager.Camera.InFrustum(Position, 64.0f))
            {
                Trigger();
            }

            // Orient our sprite and attack direction intelligently
            if (m_Triggered)
            {
                // An X velocity of exactly zero takes the else branch, so a stationary Barbarian
                // faces the sheets' unflipped direction. The sensor line always starts 96 above
                // Position and reaches 128 units ahead. For example, Position (500, 300) gives
                // (500, 204) to (628, 204) going right and (500, 204) to (372, 204) going left.
                if (m_Velocity.X > 0.0f) // Going right
                {
                    // After OnEnterState, index 0 is the state's sheet. For a state its switch
                    // does not handle, index 0 is the blood emitter, and this check keeps the
                    // emitter from being flipped.
                    if (!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = true;
                        // The flipped origin 172 is near the sheet width minus the unflipped x
                        // (448 − 277 = 171), so the body stays over Position after mirroring.
                        m_SpriteParts[0].m_Origin = new Vector2(172.0f, 402.0f);
                        
                        if (m_SpriteParts[0] == m_SpriteSheets["death"])
                        {
                            // The death sheet is wider (544), so its mirrored origin is set
                            // separately: 544 − 325 = 219, used here as 220.
                            m_SpriteParts[0].m_Origin = new Vector2(220.0f, 402.0f);
                        }
                    }

                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0.0f, 96.0f);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(-128.0f, 96.0f);
                }
                else // Going left
                {
                    if (!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = false;
                        m_SpriteParts[0].m_Origin = new Vector2(277.0f, 402.0f);

                        if (m_SpriteParts[0] == m_SpriteSheets["death"])
                        {
                            m_SpriteParts[0].m_Origin = new Vector2(325.0f, 402.0f);
                        }
                    }

                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0.0f, 96.0f);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(128.0f, 96.0f);
                }
            }
            
            (m_Colliders[0] as CircleCollider).Center = this.Position - new Vector2(0.0f, 64.0f);
        }

        /// <summary>
        /// Rebuilds m_SpriteParts from scratch. For the four handled states, index 0 becomes the
        /// state's sheet, followed by blood, mist and shadow.
        /// </summary>
        protected override void OnEnterState(EnemyState state)
        {
            m_SpriteParts.Clear();

            switch (state)
            {
                case EnemyState.Attacking:
                    
                    m_SpriteParts.Add(m_SpriteSheets["attack"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("attack", true);
                    // Clearing the flag lets the first swing of a new attack register.
                    m_HitAlreadyRegistered = false;
                    break;

                case EnemyState.Dying:

                    m_SpriteParts.Add(m_SpriteSheets["death"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("death", true);
                    // The dying body circle moves into the sensor group, the same group as the
                    // attack line.
                    m_Colliders[0].GroupID = CollisionGroup.SENSOR;
                    break;

                case EnemyState.Idle:

                    m_SpriteParts.Add(m_SpriteSheets["walk"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("idle", true);
                    break;

                case EnemyState.Running:

                    m_SpriteParts.Add(m_SpriteSheets["walk"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("walk", true);
                    break;
            }

            // Clear removed these three, so they are re-added after the switch on every entry.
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
                    
                    // Example over frame indices 0–6. Indices 0–3 clear the flag, and the first
                    // tick that sees index 4 enables the line and sets the flag. The next tick,
                    // still on 4 or later, falls to the else branch and disables it. The line is
                    // therefore active for a single tick per loop.
                    if ((m_SpriteParts[0] as SpriteSheet).CurrentAnimation.CurrentFrameIndex < 4)
                    {
                        m_HitAlreadyRegistered = false;
                    }
                    else if ((m_SpriteParts[0] as SpriteSheet).CurrentAnimation.CurrentFrameIndex == 4 && !m_HitAlreadyRegistered)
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
        /// Leaving Attacking switches the line off, so a hit enabled on the final tick does not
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

        /// <summary>
        /// The sensor line is forced off after base.Trigger runs.
        /// </summary>
        public override void Trigger()
        {
            base.Trigger();
            m_Colliders[1].Active = false;
        }

        protected override void UpdateAI(GameTime gameTime)
        {
            // Nothing changes while the Barbarian is dying or is about to enter Dying.
            if (m_CurrentState != EnemyState.Dying && m_DesiredState != EnemyState.Dying)
            {
                // 128 matches the sensor line's reach. Being over 128 also keeps dir nonzero
                // before Normalize.
                if (Vector2.Distance(this.Position, m_CurrentTarget) > 128.0f)
                {
                    Vector2 dir = m_CurrentTarget - this.Position;
                    dir.Normalize();

                    // Acceleration is scaled per axis and by frame time. At 60 ticks per second, a
                    // target straight to the right adds 60 × 1/60 = 1 to X velocity per tick, and
                    // a target straight below adds 65/60 ≈ 1.08 to Y.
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
