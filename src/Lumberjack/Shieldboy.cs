/*
 * An enemy that walks toward its target behind a shield; the shield soaks up every hit until one
 * is heavy enough to break it, and after that damage reaches its health. Init builds a body
 * circle, an attack line that starts switched off, sprite sheets for each state with and without
 * the shield, and two particle emitters. Each state change rebuilds m_SpriteParts with that
 * state's sheet at index 0, followed by the emitters and shadow. Update turns the sheet and attack
 * line toward the direction of travel, TickState fires the line once per swing, and UpdateAI
 * chooses running or attacking from the distance to m_CurrentTarget.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Lumberjack
{
    public class Shieldboy : Enemy
    {
        Emitter m_ShieldEmitter;
        Emitter m_WoodEmitter;
        /// <summary>
        /// Stays true until Damage sees a heavy enough hit; it decides which run and attack sheets
        /// OnEnterState uses.
        /// </summary>
        bool m_HasShield;

        public Shieldboy()
            :
            base()
        {
        }

        public override bool Init()
        {
            base.Init();

            m_Type = EnemyType.Shieldboy;

            m_Damage = 5.0f;
            m_Health = 8.0f;

            m_HasShield = true;

            m_Drag = 0.75f;
            xSpeed = 50.0f;
            ySpeed = 65.0f;

            // The circle is centred at Y minus 64 with radius 64, so it spans from Position up to
            // Y minus 128, the same height the attack line uses in Update. The velocity limit
            // reuses that radius of 64.
            CircleCollider bodyCollider = new CircleCollider();
            bodyCollider.Center = Position - new Vector2(0.0f, 64.0f);
            bodyCollider.Radius = 64.0f;
            m_Colliders.Add(bodyCollider);
            m_VelocityLimit = bodyCollider.Radius;

            // This line is index 1 in m_Colliders and stays off except for the single tick
            // TickState enables per swing.
            LineCollider attackSensor = new LineCollider();
            attackSensor.GroupID = CollisionGroup.SENSOR;
            attackSensor.Active = false;
            m_Colliders.Add(attackSensor);

            // This sheet is in the Init list only; OnEnterState never picks it, so it drops out at
            // the first state change.
            SpriteSheet tempSheet = new SpriteSheet("Actors/Shieldboy", 202, 198);
            tempSheet.AddAnimation("temp", new int[] { 0 }, 1, OnFinishAnimation.Stop, false);
            tempSheet.m_Origin = new Vector2(101.0f, 198.0f);
            m_SpriteSheets.Add("temp", tempSheet);
            m_SpriteParts.Add(tempSheet);

            SpriteSheet runNoShieldSheet = new SpriteSheet("Actors/shieldboy_nsrun_sheet", 384, 384);
            runNoShieldSheet.AddAnimation("run", new int[] { 0, 1, 2, 3, 4, 5, 6 }, 15, OnFinishAnimation.Loop, false);
            runNoShieldSheet.m_Origin = new Vector2(206.0f, 340.0f);
            m_SpriteSheets.Add("runNoShield", runNoShieldSheet);
            m_SpriteParts.Add(runNoShieldSheet);

            SpriteSheet runShieldSheet = new SpriteSheet("Actors/shieldboy_srun_sheet", 384, 384);
            runShieldSheet.AddAnimation("run", new int[] { 0, 1, 2, 3, 4, 5, 6 }, 15, OnFinishAnimation.Loop, false);
            // Idle borrows the first frame of the shielded run, and OnEnterState uses it even
            // after the shield is gone.
            runShieldSheet.AddAnimation("idle", new int[] { 0 }, 15, OnFinishAnimation.Loop, false);
            runShieldSheet.m_Origin = new Vector2(206.0f, 340.0f);
            m_SpriteSheets.Add("runShield", runShieldSheet);
            m_SpriteParts.Add(runShieldSheet);

            SpriteSheet deathSheet = new SpriteSheet("Actors/shieldboy_death_sheet", 384, 384);
            deathSheet.AddAnimation("death", new int[] { 0, 1, 2, 3, 4, 5, 6, 7 }, 15, OnFinishAnimation.Stop, false);
            deathSheet.m_Origin = new Vector2(206.0f, 340.0f);
            m_SpriteSheets.Add("death", deathSheet);
            m_SpriteParts.Add(deathSheet);

            SpriteSheet attackNoShieldSheet = new SpriteSheet("Actors/shieldboy_nsattack_sheet", 384, 384);
            // Frame 0 repeats four times as a wind-up. At 15 frames per second, sheet frame 1,
            // where TickState lands the hit, comes about 0.27 seconds into each loop.
            attackNoShieldSheet.AddAnimation("attack", new int[] { 0, 0, 0, 0, 1, 2, 3, 4, 5, 6, 7 }, 15, OnFinishAnimation.Loop, false);
            attackNoShieldSheet.m_Origin = new Vector2(206.0f, 340.0f);
            m_SpriteSheets.Add("attackNoShield", attackNoShieldSheet);
            m_SpriteParts.Add(attackNoShieldSheet);

            SpriteSheet attackShieldSheet = new SpriteSheet("Actors/shieldboy_sattack_sheet", 384, 384);
            attackShieldSheet.AddAnimation("attack", new int[] { 0, 0, 0, 0, 1, 2, 3, 4 }, 15, OnFinishAnimation.Loop, false);
            attackShieldSheet.m_Origin = new Vector2(206.0f, 340.0f);
            m_SpriteSheets.Add("attackShield", attackShieldSheet);
            m_SpriteParts.Add(attackShieldSheet);

            m_ShieldEmitter = new Emitter(new string[] { "Particles/shield1", "Particles/shield2", "Particles/shield3", "Particles/shield4", "Particles/shield5", "Particles/shield6", "Particles/shield7" }, true, 28, 124, false);
            m_ShieldEmitter.NewType("shield", new int[] { 0 }, false);
            m_ShieldEmitter.SetAlpha("shield", 1.0f, 1.0f);
            m_ShieldEmitter.SetColor("shield", Color.White, Color.White);
            m_ShieldEmitter.SetMotion("shield", -(float)Math.PI * 0.5f, 512.0f, 1.0f, 0.0f, (float)Math.PI * 0.25f, 0.0f, 0.0f, 0.100f);
            m_ShieldEmitter.SetGravity("shield", new Vector2(0.0f, 40.0f));
            m_ShieldEmitter.m_Offset = new Vector2(-97.0f, -88.0f);
            m_SpriteParts.Add(m_ShieldEmitter);

            m_WoodEmitter = new Emitter(new string[] { "Particles/wood1", "Particles/wood2", "Particles/wood3", "Particles/wood4", "Particles/wood5", "Particles/wood6", "Particles/wood7" }, false, 33, 43, false);
            m_WoodEmitter.NewType("hit", new int[] { 0 }, false);
            m_WoodEmitter.SetAlpha("hit", 1.0f, 0.0f);
            m_WoodEmitter.SetColor("hit", Color.White, Color.White);
            m_WoodEmitter.SetMotion("hit", -(float)Math.PI * 0.5f, 128.0f, 0.5f, 0.0f, (float)Math.PI * 0.25f, 0.0f, 0.0f, 0.100f);
            m_WoodEmitter.SetGravity("hit", new Vector2(0.0f, 25.0f));
            m_WoodEmitter.m_Offset = new Vector2(-140.0f, -210.0f);
            m_SpriteParts.Add(m_WoodEmitter);

            return true;
        }

        //Update
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The enemy stays dormant until Position, with a margin of 64, falls inside the camera
            // frustum.
            if (!m_Triggered && SceneManager.Camera.InFrustum(Position, 64.0f))
            {
                Trigger();
            }

            if (m_Triggered)
            {
                // With positive X velocity the sheet is flipped and the line reaches 128 to the
                // right at Y minus 128; otherwise it is unflipped and the line reaches 128 to the
                // left. A velocity of exactly 0 counts as facing left.
                if (m_Velocity.X > 0.0f)
                {
                    // The Emitter checks skip non-sheet entries: after OnEnterState, index 1 is
                    // the wood emitter, so only the sheet at index 0 is turned.
                    if (!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = true;
                        m_SpriteParts[0].m_Origin = new Vector2(206.0f, 340.0f);
                    }

                    if (m_SpriteParts.Count > 1 && !(m_SpriteParts[1] is Emitter))
                    {
                        m_SpriteParts[1].m_FlipX = true;
                        m_SpriteParts[1].m_Origin = new Vector2(206.0f, 340.0f);
                    }

                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0.0f, 128.0f);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(-128.0f, 128.0f);
                }
                else
                {
                    if (!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = false;
                        m_SpriteParts[0].m_Origin = new Vector2(206.0f, 340.0f);
                    }

                    if (m_SpriteParts.Count > 1 && !(m_SpriteParts[1] is Emitter))
                    {
                        m_SpriteParts[1].m_FlipX = false;
                        m_SpriteParts[1].m_Origin = new Vector2(206.0f, 340.0f);
                    }

                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0.0f, 128.0f);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(128.0f, 128.0f);
                }
            }

            (m_Colliders[0] as CircleCollider).Center = Position - new Vector2(0.0f, 64.0f);
        }

        protected override void OnEnterState(EnemyState state)
        {
            // The list is rebuilt from scratch so that, for the four states handled here, index 0
            // holds the sheet that Update, TickState and PlayAnimation read. Any other state adds
            // no sheet, which leaves the wood emitter at index 0.
            m_SpriteParts.Clear();

            if (state == EnemyState.Attacking)
            {
                // Each swing starts with the line off; only TickState turns it on.
                m_Colliders[1].Active = false;

                if (m_HasShield)
                {
                    m_SpriteParts.Add(m_SpriteSheets["attackShield"]);
                }
                else
                {
                    m_SpriteParts.Add(m_SpriteSheets["attackNoShield"]);
                }

                (m_SpriteParts[0] as SpriteSheet).PlayAnimation("attack", true);
            }
            else if (state == EnemyState.Dying)
            {
                // The dying body moves to the sensor group instead of being removed, so Update can
                // still reach it as m_Colliders[0].
                m_Colliders[0].GroupID = CollisionGroup.SENSOR;

                m_SpriteParts.Add(m_SpriteSheets["death"]);
                (m_SpriteParts[0] as SpriteSheet).PlayAnimation("death", true);
            }
            else if (state == EnemyState.Idle)
            {
                m_SpriteParts.Add(m_SpriteSheets["runShield"]);
                (m_SpriteParts[0] as SpriteSheet).PlayAnimation("idle", true);
            }
            else if (state == EnemyState.Running)
            {
                if (m_HasShield)
                {
                    m_SpriteParts.Add(m_SpriteSheets["runShield"]);
                }
                else
                {
                    m_SpriteParts.Add(m_SpriteSheets["runNoShield"]);
                }

                (m_SpriteParts[0] as SpriteSheet).PlayAnimation("run", true);
            }

            // The emitters and shadow follow the sheet in every state, so they stay in the drawn
            // list across state changes.
            m_SpriteParts.Add(m_WoodEmitter);
            m_SpriteParts.Add(m_ShieldEmitter);
            m_SpriteParts.Add(m_BloodEmitter);
            m_SpriteParts.Add(m_MistEmitter);
            m_SpriteParts.Add(m_Shadow);
        }

        protected override void TickState(EnemyState state, GameTime gameTime)
        {
            if (state == EnemyState.Idle || state == EnemyState.Running)
            {
            }
            else if (state == EnemyState.Attacking)
            {
                // Fires the line once per loop: the wind-up on sheet frame 0 re-arms
                // m_HitAlreadyRegistered, the first tick on frame 1 turns the line on, and any
                // later tick turns it off. Ticks on frames 0, 0, 1, 1, 2 leave the line off, off,
                // on, off, off.
                if ((m_SpriteParts[0] as SpriteSheet).CurrentAnimation.CurrentFrameOnSheet < 1)
                {
                    m_HitAlreadyRegistered = false;
                }
                else if ((m_SpriteParts[0] as SpriteSheet).CurrentAnimation.CurrentFrameOnSheet == 1 && m_HitAlreadyRegistered == false)
                {
                    m_Colliders[1].Active = true;
                    m_HitAlreadyRegistered = true;
                }
                else
                {
                    m_Colliders[1].Active = false;
                }
            }
            else if (state == EnemyState.Dying)
            {
            }
        }

        protected override void OnExitState(EnemyState state)
        {
            if (state == EnemyState.Idle || state == EnemyState.Running)
            {
            }
            else if (state == EnemyState.Attacking)
            {
                // Without this, leaving the attack mid-swing would leave a line that TickState
                // switched on still active.
                m_Colliders[1].Active = false;
            }
            else if (state == EnemyState.Dying)
            {
            }
        }

        public override void Damage(float amount)
        {
            // The cutoff is a heavy axe hit scaled by Globals.QueryDamageModifier, less 0.04 of
            // slack. With a heavy value of 3 and a modifier of 1 the cutoff is 2.96: a 3.0 hit
            // breaks the shield, while a 2.9 hit only chips it.
            if (m_HasShield && amount >= Player.m_AxeHeavyDamage * Globals.QueryDamageModifier() - 0.04f)
            {
                m_HasShield = false;
                // The state is set directly, not through m_DesiredState, and breaking the shield
                // deals nothing to health.
                m_CurrentState = EnemyState.Idle;

                amount = 0.0f;

                Audio.PlaySound("hit_wood");

                for (int i = 0; i < 7; i++)
                {
                    m_ShieldEmitter.Emit("shield", false);
                }
            }
            else if (m_HasShield && amount < Player.m_AxeHeavyDamage * Globals.QueryDamageModifier() - 0.04f)
            {
                amount = 0.0f;

                Audio.PlaySound("hit_wood");

                for (int i = 0; i < 3; i++)
                {
                    m_WoodEmitter.Emit("hit", false);
                }
            }

            // This call is always reached; it receives 0 while the shield held for this hit, and
            // the full amount once the shield is gone.
            base.Damage(amount);
        }

        public override void Trigger()
        {
            base.Trigger();

            // The attack line is switched off at the moment of triggering, whatever base.Trigger
            // did.
            m_Colliders[1].Active = false;
        }

        protected override void UpdateAI(GameTime gameTime)
        {
            // There is no movement or state choice while the enemy is dying or about to die.
            if (m_CurrentState != EnemyState.Dying && m_DesiredState != EnemyState.Dying)
            {
                // Beyond 128 units the enemy runs, which also keeps the direction non-zero for
                // Normalize; within 128 it attacks. The unit direction is scaled per axis by (50,
                // 65) per second, so heading straight right at 60 frames per second adds about
                // 0.83 to X velocity each frame.
                if (Vector2.Distance(Position, m_CurrentTarget) > 128.0f)
                {
                    Vector2 direction = m_CurrentTarget - Position;
                    direction.Normalize();

                    m_Velocity += direction * new Vector2(xSpeed, ySpeed) * (float)gameTime.ElapsedGameTime.TotalSeconds;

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
