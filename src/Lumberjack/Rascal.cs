/*
 * Defines a rock-throwing enemy that stays dormant until the camera check passes. It then throws
 * at its target while within 512 units and idles otherwise. Init sets its stats, a body circle, an
 * inactive attack-line sensor and three sprite sheets. OnEnterState swaps in the sheet for each
 * new state, followed by the blood and mist emitters and the shadow. TickState spawns one rock
 * each time the attack animation reaches sheet frame 10, and Update keeps facing and collider
 * positions in step with Position and velocity.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Lumberjack
{
    public class Rascal : Enemy
    {
        bool m_RockThrown;


        public Rascal()
        {
        }

        public override bool Init()
        {
            base.Init();

            m_Type = EnemyType.Rascal;

            m_Damage = 5.0f;
            m_Health = 3.0f;

            m_Drag = 0.75f;
            xSpeed = 80.0f;
            ySpeed = 65.0f;


            m_RockThrown = false;

            CircleCollider enemyCollider = new CircleCollider();
            enemyCollider.Center = Position - new Vector2(0.0f, 48.0f);
            enemyCollider.Radius = 64;
            m_Colliders.Add(enemyCollider);

            // The velocity limit is tied to the body radius, 64.
            m_VelocityLimit = enemyCollider.Radius ;

            // The attack line is a sensor, so hits on it are recorded without pushing anything
            // apart, and it starts inactive.
            LineCollider enemyAttackCollider = new LineCollider();
            enemyAttackCollider.GroupID = CollisionGroup.SENSOR;
            enemyAttackCollider.Active = false; 
            m_Colliders.Add(enemyAttackCollider);
            m_Colliders[1].Active = false;

            SpriteSheet attackSheet = new SpriteSheet("Actors/rascal_attack_sheet", 384, 384);
            // Nine leading zeros hold the wind-up pose before throw frames 1 to 12. At 15 fps a
            // loop of 21 entries takes about 1.4 seconds, and sheet frame 10 is the 19th entry.
            attackSheet.AddAnimation("attack", new int[]{0,  0,  0, 0,  0,  0, 0,  0,  0,  1,  2,  3,  4,  5,  6,  7,  8,  9,  10 , 11, 12}, 15, OnFinishAnimation.Loop, false);
            attackSheet.m_Origin = new Vector2(210, 337);
            m_SpriteSheets.Add("attack", attackSheet);
            m_SpriteParts.Add(attackSheet);

            SpriteSheet deathSheet = new SpriteSheet("Actors/rascal_death_sheet", 384, 384);
            deathSheet.AddAnimation("death", new int[]{0, 1, 2, 3,  4,  5,  6,  7,  8,  9,  10}, 15, OnFinishAnimation.Stop, false);
            deathSheet.m_Origin = new Vector2(210, 337);
            m_SpriteSheets.Add("death", deathSheet);
            m_SpriteParts.Add(deathSheet);

            SpriteSheet idleSheet = new SpriteSheet("Actors/rascal_idle_sheet", 384, 384);
            idleSheet.AddAnimation("idle", new int[]{0}, 1, OnFinishAnimation.Loop, false);
            idleSheet.m_Origin = new Vector2(210, 337);
            m_SpriteSheets.Add("idle", idleSheet);
            m_SpriteParts.Add(idleSheet);


            return true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if(!m_Triggered)
            {
                // Until this camera check with a 64-unit radius passes for Position, the enemy
                // does nothing of its own.
                if(this.SceneManager.Camera.InFrustum(Position, 64.0f))
                {
                    Trigger();
                }
            }
            
            if(m_Triggered)
            {
                // Moving right flips the sprite and points the attack line from 128 units above
                // Position to 128 units right of that point. Otherwise the line points left.
                if(m_Velocity.X > 0.0f)
                {
                    // States other than Attacking, Dying and Idle add no sheet in OnEnterState,
                    // which leaves the blood emitter first in the list, so the flip is skipped
                    // then.
                    if(!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = true;
                        m_SpriteParts[0].m_Origin = new Vector2(210, 337);
                    }
                    
                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0, 128);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(-128, 128);
                }
                else
                {
                    if(!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = false;
                        m_SpriteParts[0].m_Origin = new Vector2(210, 337);
                    }
                    
                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0, 128);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(128, 128);
                }
            }

            (m_Colliders[0] as CircleCollider).Center = Position - new Vector2(0.0f, 72.0f);
        }

        protected override void OnEnterState(EnemyState state)
        {
            // The list is rebuilt on every state change, which keeps the state's sheet at index 0,
            // where Update and TickState look for it.
            m_SpriteParts.Clear();

            switch(state)
            {
                case EnemyState.Attacking:
                {
                    m_RockThrown = false;
                    m_SpriteParts.Add(m_SpriteSheets["attack"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("attack", true);
                    break;
                }

                case EnemyState.Dying:
                {
                    m_SpriteParts.Add(m_SpriteSheets["death"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("death", true);
                    // A dying enemy's body becomes a sensor, so it still registers overlaps but no
                    // longer pushes others.
                    m_Colliders[0].GroupID = CollisionGroup.SENSOR;
                    break;
                }

                case EnemyState.Idle:
                {
                    m_SpriteParts.Add(m_SpriteSheets["idle"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("idle", true);
                    break;
                }
            }

            m_SpriteParts.Add(m_BloodEmitter);
            m_SpriteParts.Add(m_MistEmitter);
            m_SpriteParts.Add(m_Shadow);
        }

        protected override void TickState(EnemyState state, GameTime gameTime)
        {
            switch(state)
            {
                case EnemyState.Idle:
                    {
                        break;
                    }

                case EnemyState.Running:
                    {
                        break;
                    }

                case EnemyState.Attacking:
                    {
                        // The latch allows one rock per pass over sheet frame 10, which can last
                        // several updates. Any other frame re-arms it.
                        if((m_SpriteParts[0] as SpriteSheet).CurrentAnimation.CurrentFrameOnSheet == 10)
                        {
                            if(!m_RockThrown)
                            {
                                Rock rock = new Rock();
                                // The rock starts 45 units left of and 210 units above the enemy.
                                // Its collider is registered with the gameplay screen only when
                                // one exists.
                                rock.Position = Position + new Vector2(-45, -210);
                                rock.Init();
                                rock.Damage = m_Damage;
                                this.SceneManager.AddSceneObject(rock);
                                if(this.SceneManager.GameplayScreen != null)
                                    this.SceneManager.GameplayScreen.Colliders.Add(rock.m_Colliders[0]);

                                // Aims at a point 128 units above the target. With the rock at
                                // (0,0) and the target at (300,528), the vector is (300,400),
                                // which normalizes to (0.6, 0.8).
                                Vector2 direction = m_CurrentTarget - new Vector2(0, 128) - rock.Position;
                                direction.Normalize();
                                rock.Fire(direction);
                                m_RockThrown = true;
                            }
                        }
                        else
                        {
                            m_RockThrown = false;
                        }

                        break;
                    }

                case EnemyState.Dying:
                    {
                        break;
                    }
            }
        }

        protected override void OnExitState(EnemyState state)
        {
            switch(state)
            {
                case EnemyState.Idle:
                    {
                        break;
                    }

                case EnemyState.Running:
                    {
                        break;
                    }

                case EnemyState.Attacking:
                    {
                        break;
                    }

                case EnemyState.Dying:
                    {
                        break;
                    }
            }
        }

        public override void Trigger()
        {
            base.Trigger();

            // Triggering leaves the attack-line sensor switched off.
            m_Colliders[1].Active = false;
        }

        protected override void UpdateAI(GameTime gameTime)
        {
            // Once either the current or the desired state is Dying, the AI no longer changes the
            // desired state.
            if(m_CurrentState != EnemyState.Dying && m_DesiredState != EnemyState.Dying)
            {
                float dist = Vector2.Distance(Position, m_CurrentTarget);

                // A target 300 units away gives Attacking; at 512 units or more the desired state
                // is Idle.
                if(dist < 512.0f)
                {
                    m_DesiredState = EnemyState.Attacking;
                    return;
                }

                m_DesiredState = EnemyState.Idle;
            }
        }
    }
}
