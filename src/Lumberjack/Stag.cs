/*
 * Implements the stag on top of Enemy's update loop. UpdateAI chooses by distance to the target
 * between a close swipe (attack 1, drawn from the attack2 sheet, which enables the line collider
 * on one frame per cycle) and running toward the target in mid range. Beyond that range it picks a
 * charge (attack 0) that accelerates until it passes the target and then drops to Idle.
 * OnEnterState swaps the drawn sheet for each new state, and Update flips the sprite and points
 * the line collider along the direction of motion. Damage repeats Enemy's sequence without
 * knockback, and Untrigger lets a stag be parked again.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameStateManagement;

namespace Lumberjack
{
    public class Stag : Enemy
    {
        /// <summary>
        /// 0 selects the long-range charge and 1 the close swipe. UpdateAI sets it before the state
        /// switch, so OnEnterState picks the matching sheet.
        /// </summary>
        private int m_CurrentAttack; // where in the attack queue we are

        /// <summary>
        /// Holds the normalized direction from the previous charge tick. A sign change on either
        /// axis means the stag has passed its target.
        /// </summary>
        private Vector2 prevDirection;
        // while the stag is not triggered but the events "Stag" property is true
        // NOTE: a stag not triggered will be set to this value
        public bool notStagTriggered = false;

        public Stag()
        {
        }

        /// <summary>
        /// Drag 0.75 keeps 75% of velocity each update while the AI adds an acceleration a, so
        /// speed levels off at a / 0.25 = 4a.
        /// </summary>
        public override bool Init()
        {
            base.Init();

            m_Type = EnemyType.Stag;
            m_Health = 80f;
            m_Damage = 30f;

            m_Drag = 0.75f;
            xSpeed = 50f;
            ySpeed = 65f;

            m_CurrentAttack = 0;

            // circle collider
            CircleCollider coll = new CircleCollider();
            coll.Center = Position - new Vector2(0, 64);
            coll.Radius = 84f;
            coll.GroupID = CollisionGroup.SENSOR;
            m_Colliders.Add(coll);

            m_VelocityLimit = coll.Radius;

            // line collider
            LineCollider coll2 = new LineCollider();
            coll2.GroupID = CollisionGroup.SENSOR;
            coll2.Active = false;
            m_Colliders.Add(coll2);

            // All four sheets are added to m_SpriteParts here, but the first transition to Idle
            // clears the list and keeps one sheet. Every sheet shares origin (575, 715), so
            // swapping sheets keeps the same anchor.
            SpriteSheet walkSheet = new SpriteSheet("Actors/stag_walk_sheet", 1024, 768);
            walkSheet.AddAnimation("walk", new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, 15, OnFinishAnimation.Loop, false);
            walkSheet.m_Origin = new Vector2(575f, 715f);
            m_SpriteSheets.Add("walk", walkSheet);
            m_SpriteParts.Add(walkSheet);

            SpriteSheet attack1Sheet = new SpriteSheet("Actors/stag_attack_sheet", 1024, 768);
            // On this sheet, frame 1 is the charge pose and frame 0 serves as the idle pose.
            attack1Sheet.AddAnimation("attack1", new int[] { 1 }, 1, OnFinishAnimation.Loop, false);
            attack1Sheet.AddAnimation("idle", new int[] { 0 }, 15, OnFinishAnimation.Loop, false);
            attack1Sheet.m_Origin = new Vector2(575f, 715f);
            m_SpriteSheets.Add("attack1", attack1Sheet);
            m_SpriteParts.Add(attack1Sheet);

            SpriteSheet attack2Sheet = new SpriteSheet("Actors/stag_attack1_sheet", 1024, 768);
            // Sheet frame 0 repeats five times as a wind-up before frames 1–11. TickState lands
            // the hit when sheet frame 9 is showing.
            attack2Sheet.AddAnimation("attack2", new int[] { 0, 0, 0, 0, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, 15, OnFinishAnimation.Loop, false);
            attack2Sheet.m_Origin = new Vector2(575f, 715f);
            m_SpriteSheets.Add("attack2", attack2Sheet);
            m_SpriteParts.Add(attack2Sheet);

            SpriteSheet deathSheet = new SpriteSheet("Actors/stag_death_sheet", 1024, 768);
            // This animation stops on its last frame instead of looping.
            deathSheet.AddAnimation("death", new int[] { 0, 1, 2, 3, 4, 5, 6, 7 }, 15, OnFinishAnimation.Stop, false);
            deathSheet.m_Origin = new Vector2(575f, 715f);
            m_SpriteSheets.Add("death", deathSheet);
            m_SpriteParts.Add(deathSheet);

            return true;
        }

        /// <summary>
        /// Positive velocity X flips the sprite and extends the line collider 256 units to the
        /// right at 128 above the position. Zero or negative velocity faces left and extends it
        /// left. Enemy's ±0.001 facing nudge keeps velocity X signed toward the target, so this
        /// also turns the stag to face it.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (m_Triggered)
            {
                if (m_Velocity.X > 0)
                {
                    if (m_SpriteParts[0] is Emitter == false)
                    {
                        m_SpriteParts[0].m_FlipX = true;
                        m_SpriteParts[0].m_Origin = new Vector2(575f, 715f);
                    }
                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0f, 128f);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(-256f, 128f);
                }
                else
                {
                    if (m_SpriteParts[0] is Emitter == false)
                    {
                        m_SpriteParts[0].m_FlipX = false;
                        m_SpriteParts[0].m_Origin = new Vector2(575f, 715f);
                    }
                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0f, 128f);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(256f, 128f);
                }
            }

            (m_Colliders[0] as CircleCollider).Center = Position - new Vector2(0, 120f);

            // A dying stag has both colliders switched off every update, so it neither hits nor is
            // hit.
            if (CurrentState == EnemyState.Dying)
            {
                for (int i = 0; i < m_Colliders.Count; i++)
                {
                    m_Colliders[i].Active = false;
                }
            }
        }

        /// <summary>
        /// The drawn parts are rebuilt: the state's sheet goes at index 0, which Update flips,
        /// TickState reads and Damage checks, followed by the emitters and the shadow. States
        /// without a case get no sheet, leaving an emitter at index 0. The attack sheet is chosen
        /// only on entering Attacking, so changing m_CurrentAttack while already attacking keeps
        /// the old sheet.
        /// </summary>
        protected override void OnEnterState(EnemyState state)
        {
            m_SpriteParts.Clear();

            switch (state)
            {
                case EnemyState.Attacking:
                    if (m_CurrentAttack == 0)
                    {
                        m_SpriteParts.Add(m_SpriteSheets["attack1"]);
                        (m_SpriteParts[0] as SpriteSheet).PlayAnimation("attack1", true);
                    }
                    else
                    {
                        m_SpriteParts.Add(m_SpriteSheets["attack2"]);
                        (m_SpriteParts[0] as SpriteSheet).PlayAnimation("attack2", true);
                    }
                    break;
                case EnemyState.Dying:
                    m_SpriteParts.Add(m_SpriteSheets["death"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("death", true);
                    break;
                case EnemyState.Idle:
                    m_SpriteParts.Add(m_SpriteSheets["attack1"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("idle", true);
                    break;
                case EnemyState.Running:
                    m_SpriteParts.Add(m_SpriteSheets["walk"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("walk", true);
                    break;
                default:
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
                    // In the swipe, frames before 9 clear the hit flag, and frame 9 turns the line
                    // on once. Later frames, or frame 9 after the hit, turn it off. Because the
                    // animation loops, the flag clears again, so each cycle can hit once.
                    if ((m_SpriteParts[0] as SpriteSheet).CurrentAnimation.CurrentFrameOnSheet < 9 && m_CurrentAttack != 0)
                    {
                        m_HitAlreadyRegistered = false;
                        break;
                    }
                    else if ((m_SpriteParts[0] as SpriteSheet).CurrentAnimation.CurrentFrameOnSheet == 9 && m_CurrentAttack != 0 && m_HitAlreadyRegistered == false)
                    {
                        m_Colliders[1].Active = true;
                        m_HitAlreadyRegistered = true;
                        break;
                    }
                    else
                        m_Colliders[1].Active = false;

                    if (m_CurrentAttack == 0)
                    {
                        // During a charge the line collider is active only while the stag is
                        // nearly stopped, with velocity X below 0.25 in size.
                        if (Math.Abs(Velocity.X) < 0.25)
                        {
                            m_Colliders[1].Active = true;
                        }
                        else
                        {
                            m_Colliders[1].Active = false;
                        }
                        Vector2 direction = (m_CurrentTarget - Position);
                        direction.Normalize();

                        // prevDirection starts at zero, so the first tick never triggers this.
                        // Example: previous (0.8, 0.6) and current (-0.7, 0.7) give a negative X
                        // product, so the stag goes Idle.
                        if (direction.X * prevDirection.X < 0 || direction.Y * prevDirection.Y < 0)
                        {
                            m_DesiredState = EnemyState.Idle;
                        }

                        // X acceleration is four times xSpeed, 200 × elapsed seconds, while Y uses
                        // 65 × elapsed seconds. At 60 updates per second that adds about 3.33 per
                        // update in X, and with drag 0.75, applied earlier in Enemy.Update, speed
                        // levels off near 13.3.
                        m_Velocity += direction * new Vector2(xSpeed * 4, ySpeed) * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        prevDirection = direction;
                    }
                    break;
                case EnemyState.Dying:
                default:
                    break;
            }
        }

        protected override void OnExitState(EnemyState state)
        {
            switch (state)
            {
                case EnemyState.Idle:
                    break;
                case EnemyState.Running:
                    break;
                case EnemyState.Attacking:
                    break;
                case EnemyState.Dying:
                    break;
                default:
                    break;
            }
        }

        public override void Trigger()
        {
            base.Trigger();
        }

        /// <summary>
        /// Only the flag is cleared. Enemy.Update then keeps both colliders off and skips AI and
        /// state hooks until Trigger runs again, while this class's Update still recenters the
        /// circle.
        /// </summary>
        public void Untrigger()
        {
            m_Triggered = false;
        }

        protected override void UpdateAI(GameTime gameTime)
        {
            // NOTE: a stag not triggered but from an enabled "Stag" event will be set to true
            if (notStagTriggered)
                return;

            // Within 128 the stag swipes, from 128 to 640 it runs, and beyond 640 it charges.
            // Example: at distance 300, velocity gains direction × (50, 65) × elapsed seconds.
            float attackRange = 128f;
            float aggroRange = 640f;

            if (m_CurrentState != EnemyState.Dying && m_DesiredState != EnemyState.Dying)
            {
                float distToTarget = Vector2.Distance(Position, m_CurrentTarget);

                // Within 1 unit of the target during a charge, the line collider is forced on,
                // even if the stag is still moving fast.
                if (distToTarget < 1f)
                {
                    if (m_CurrentState == EnemyState.Attacking && m_CurrentAttack == 0)
                        m_Colliders[1].Active = true;
                }

                if (distToTarget <= attackRange)
                {
                    // A charge in progress is not replaced by the swipe or by running. It ends
                    // through TickState's direction check or through death.
                    if (!(m_CurrentState == EnemyState.Attacking && m_CurrentAttack == 0))
                    {
                        m_DesiredState = EnemyState.Attacking;
                        m_CurrentAttack = 1;
                    }
                }
                else if (distToTarget > attackRange && distToTarget <= aggroRange)
                {
                    if (!(m_CurrentState == EnemyState.Attacking && m_CurrentAttack == 0))
                    {
                        m_DesiredState = EnemyState.Running;
                        Vector2 direction = (m_CurrentTarget - Position);
                        direction.Normalize();
                        m_Velocity += direction * new Vector2(xSpeed, ySpeed) * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    }
                }
                else
                {
                    // Beyond the aggro range the stag charges, and m_CurrentAttack is set back to
                    // 0 on every update spent there.
                    m_DesiredState = EnemyState.Attacking;
                    m_CurrentAttack = 0;
                }
            }
        }

        /// <summary>
        /// Follows the same sequence as Enemy.Damage, but knockback is 0 on both sides, so a
        /// non-lethal hit only zeroes horizontal velocity. Because it does not call the base
        /// method, changes to Enemy.Damage must be repeated here.
        /// </summary>
        public override void Damage(float amount)
        {
            // Every hit sound
            Audio.PlaySound("hit_flesh");

            m_Health -= amount;

            if (m_Health <= 0f)
            {
                m_Health = 0f;
                if (m_CurrentState != EnemyState.Dying && m_DesiredState != EnemyState.Dying) // only if it wasn't already marked to die
                {
                    Stats.IncrementStat("Kills", 1);
                }

                m_DesiredState = EnemyState.Dying;
                m_Knockback = 0f;
            }
            else
            {
                if (CurrentState != EnemyState.Dying)
                {
                    m_Velocity.X = 0;
                    if (m_SpriteParts[0].m_FlipX)
                    {
                        m_Knockback = 0f;
                    }
                    else
                    {
                        m_Knockback = 0f;
                    }
                }
            }

            if (amount != 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    m_BloodEmitter.Emit("drop", true);
                }
                for (int i = 0; i < 4; i++)
                {
                    m_MistEmitter.Emit("mist", false);
                }

                DamageFlash();

                string decalName = "";
                switch (Globals.RandIntRange(0, 5))
                {
                    case 0:
                        decalName = "Particles/splatter1";
                        break;
                    case 1:
                        decalName = "Particles/splatter2";
                        break;
                    case 2:
                        decalName = "Particles/splatter3";
                        break;
                    case 3:
                        decalName = "Particles/splatter4";
                        break;
                    case 4:
                        decalName = "Particles/splatter5";
                        break;
                    default:
                        break;
                }

                if (TimeoutDecal.instanceCounter < 100)
                {
                    TimeoutDecal splash = new TimeoutDecal(decalName, 5f, true);
                    splash.Position = this.Position - new Vector2(0, 32f);
                    splash.NoParallax = true;
                    splash.Layer = this.Layer + m_LayerAdjustment + Globals.RandFloatRange(0.01f, 0.02f);
                    splash.Init();
                    SceneManager.AddSceneObject(splash);
                }
            }
        }
   }
}
