/*
 * An enemy that stays put until it comes into camera view, then, once its target is within 400
 * units, gets pushed toward it and rolls. Collider 0 is a circle sensor around the body, and
 * collider 1 is a line sensor reaching 128 units ahead in the direction of travel, switched on
 * while rolling. Each state change rebuilds the sprite list so the body sheet comes first,
 * followed by the blood and mist emitters and the shadow; Update flips whatever sits at index 0.
 * The enemy flags itself for removal once it leaves a wide margin around the camera view.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;


namespace Lumberjack
{
    public class Porcupine : Enemy
    {
        public Porcupine() : base()
        {
        }

        public override bool Init()
        {
            base.Init();

            m_Type = EnemyType.Porcupine;

            m_Damage = 5.0f;
            m_Health = 1f;

            m_Drag = 1.0f;


            xSpeed = 550f;
            ySpeed = 550f;
            

            CircleCollider c = new CircleCollider();
            // This starting center is overwritten every Update with Position minus (0, 48).
            c.Center = Position - new Vector2(0, 96);
            c.Radius = 48.0f;
            c.GroupID = CollisionGroup.SENSOR;

            m_Colliders.Add(c);

            // Caps speed at the sensor radius, 48.
            m_VelocityLimit = c.Radius;

            // Added second so it is always m_Colliders[1]; starts inactive and is enabled in
            // Running.
            LineCollider l = new LineCollider();
            l.GroupID = CollisionGroup.SENSOR;
            l.Active = false;

            m_Colliders.Add(l);

            SpriteSheet roll = new SpriteSheet("Actors/porcupine_roll_sheet", 320, 256);
            roll.AddAnimation("roll", new int[] { 0, 1, 2, 3 }, 15, OnFinishAnimation.Loop, false);
            // All three sheets share this origin, so switching between them does not shift the
            // sprite.
            roll.m_Origin = new Vector2(154f, 224f);

            m_SpriteSheets.Add("roll", roll);
            m_SpriteParts.Add(roll);

            SpriteSheet idle = new SpriteSheet("Actors/porcupine_idle_sheet", 320, 256);
            idle.AddAnimation("idle", new int[] { 0,1, 2, 3 }, 15, OnFinishAnimation.Loop, false);
            idle.m_Origin = new Vector2(154f, 224f);

            m_SpriteSheets.Add("idle", idle);
            m_SpriteParts.Add(idle);

            SpriteSheet death = new SpriteSheet("Actors/porcupine_death_sheet", 320, 256);
            death.AddAnimation("death", new int[]{0,1,2,3,4,5}, 15, OnFinishAnimation.Stop, false);
            death.m_Origin = new Vector2(154f, 224f);

            m_SpriteSheets.Add("death", death);
            m_SpriteParts.Add(death);
            
            m_Shadow.m_Scale = new Vector2(0.8f);
            m_Shadow.m_Offset = -new Vector2(0, 32);

            return true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Triggers when the position is inside the camera view widened by 64 units.
            if (!m_Triggered && SceneManager.Camera.InFrustum(Position, 64f))
            {
                Trigger();
            }

            if (m_Triggered)
            {
                if (m_Velocity.X > 0)
                {
                    // In states that add no body sheet, index 0 is the first part added after the
                    // switch, so the flip is skipped if that part is an Emitter.
                    if (!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = true;
                        m_SpriteParts[0].m_Origin = new Vector2(154f, 224f);
                    }

                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0, 64);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(-128, 64);
                    
                }
                else
                {
                    if (!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = false;
                        m_SpriteParts[0].m_Origin = new Vector2(154f, 224f);
                    }
                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0, 64);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(128, 64);
                }

                // The removal margin, 512, is wider than the trigger margin, 64, so a freshly
                // triggered enemy at the screen edge is not removed right away.
                if (m_Triggered && !SceneManager.Camera.InFrustum(Position, 512f))
                {
                    ToBeRemoved = true;
                }
            }

            (m_Colliders[0] as CircleCollider).Center = Position - new Vector2(0, 48);
        }

        protected override void OnEnterState(EnemyState state)
        {
            // Clearing first guarantees the state's body sheet lands at index 0, ahead of the
            // emitters and shadow added after the switch.
            m_SpriteParts.Clear();

            switch (state)
            {
                case EnemyState.Dying:
                    m_SpriteParts.Add(m_SpriteSheets["death"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("death", true);
                    m_Velocity = Vector2.Zero;
                    m_Drag = 0.1f;

                    // With every collider off, the dying body no longer senses or touches
                    // anything.
                    for (int i = 0; i < m_Colliders.Count; i++)
                    {
                        m_Colliders[i].Active = false;
                    }

                    break;
                case EnemyState.Idle:
                    m_SpriteParts.Add(m_SpriteSheets["idle"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("idle", true);
                    break;
                case EnemyState.Running:
                    m_SpriteParts.Add(m_SpriteSheets["roll"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("roll", true);
                    m_Colliders[1].Active = true;
                    break;
            }

            // Appended in every state, after the body sheet if one was added.
            m_SpriteParts.Add(m_BloodEmitter);
            m_SpriteParts.Add(m_MistEmitter);
            m_SpriteParts.Add(m_Shadow);
        }

        protected override void TickState(EnemyState state, GameTime gameTime)
        {
            switch (state)
            {
                case EnemyState.Idle:
                    break;
                case EnemyState.Running:
                    // Re-enabled every tick while rolling, so the Trigger call that disables it
                    // does not keep it off.
                    m_Colliders[1].Active = true;
                    break;
                case EnemyState.Attacking:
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
                    break;
                case EnemyState.Running:
                    break;
                case EnemyState.Attacking:
                    // Only leaving Attacking switches the line sensor off here.
                    m_Colliders[1].Active = false;
                    break;
                case EnemyState.Dying:
                    break;
            }
        }

        public override void Trigger()
        {
            base.Trigger();
            // The line sensor stays off until the Running state turns it on.
            m_Colliders[1].Active = false;
        }

        protected override void UpdateAI(GameTime gameTime)
        {
            // Pushes only while not dying, not about to die, not already rolling, and within 400
            // units of the target.
            if (m_CurrentState != EnemyState.Dying && m_DesiredState != EnemyState.Dying && Vector2.Distance(Position, m_CurrentTarget) < 400 && m_CurrentState != EnemyState.Running)
            {
                Vector2 direction = m_CurrentTarget - Position;

                direction.Normalize();

                // The push scales with frame time: at 1/60 second a unit direction gains about 9.2
                // units per axis component (550 / 60), and it stops once the current state becomes
                // Running.
                m_Velocity += direction * new Vector2(xSpeed, ySpeed) * (float)gameTime.ElapsedGameTime.TotalSeconds;

                m_DesiredState = EnemyState.Running;
            }
        }
    }
}
