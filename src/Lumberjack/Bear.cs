/*
 * Defines a bear enemy that walks toward its target and swipes once within 128 units. Init sets
 * its stats, a body circle, an inactive swipe line sensor and run, death and attack sprite sheets.
 * Update triggers the bear when it comes on screen, faces the sprite and the swipe line the way it
 * moves, and keeps the body circle on it. UpdateAI chooses Running or Attacking by distance. The
 * state hooks swap the leading sprite sheet and open the swipe sensor for one tick per attack
 * loop.
 */
using System;
using Microsoft.Xna.Framework;

namespace Lumberjack
{
    public class Bear : Enemy
    {
        public Bear()
        { }

        public override bool Init()
        {
            base.Init();

            m_Type = EnemyType.Bear;

            // config
            m_Health = 20;
            m_Damage = 20;
            m_Drag = 0.75f;

            xSpeed = 80;
            ySpeed = 65;

            // Collider 0 is this body circle, 80 units above Position, and collider 1 is the swipe
            // line; later code reaches both by these indices.
            CircleCollider c = new CircleCollider();
            c.Center = Position - new Vector2(0, 80);
            c.Radius = 48;

            m_Colliders.Add(c);

            m_VelocityLimit = c.Radius;

            LineCollider slashCollider = new LineCollider();
            // The swipe line is a sensor and starts inactive; TickState turns it on only at the
            // strike frame.
            slashCollider.GroupID = CollisionGroup.SENSOR;
            slashCollider.Active = false;

            m_Colliders.Add(slashCollider);

            SpriteSheet runSheet = new SpriteSheet("Actors/bear_walk_sheet", 576, 512);
            runSheet.AddAnimation("run", new int[] { 0, 1, 2, 3, 4, 5, 6, 7 }, 15, OnFinishAnimation.Loop);
            runSheet.AddAnimation("idle", new int[] { 0 }, 15, OnFinishAnimation.Loop);
            runSheet.m_Origin = new Vector2(308, 465);

            m_SpriteSheets.Add("run", runSheet);
            m_SpriteParts.Add(runSheet);

            SpriteSheet deathSheet = new SpriteSheet("Actors/bear_death_sheet", 576, 512);
            deathSheet.AddAnimation("death", new int[] { 0, 1, 2, 3, 4, 5, 6, 7 }, 15, OnFinishAnimation.Stop);
            deathSheet.m_Origin = new Vector2(308, 465);

            m_SpriteSheets.Add("death", deathSheet);
            m_SpriteParts.Add(deathSheet);

            SpriteSheet attackSheet = new SpriteSheet("Actors/bear_attack_sheet", 576, 512);
            // Attack loops at a rate of 6, slower than the walk's 15, so the bear keeps swiping
            // for as long as it stays in Attacking.
            attackSheet.AddAnimation("attack", new int[] { 0, 1, 2, 3, 4, 5, 6 }, 6, OnFinishAnimation.Loop);
            attackSheet.m_Origin = new Vector2(308, 465);

            m_SpriteSheets.Add("attack", attackSheet);
            m_SpriteParts.Add(attackSheet);

            m_Shadow.m_Scale = new Vector2(2, 2);

            return true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The bear is triggered once its position is inside the camera frustum with a 64-unit
            // margin.
            if (!m_Triggered && SceneManager.Camera.InFrustum(Position, 64))
            {
                Trigger();
            }
            if (m_Triggered)
            {
                // When moving right, the sheet is flipped and the swipe line runs 128 units to the
                // right, 128 above Position; otherwise the line points left.
                if (m_Velocity.X > 0)
                {
                    // Only a non-Emitter part in the first slot is flipped and re-originated.
                    if (!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = true;
                        m_SpriteParts[0].m_Origin = new Vector2(308, 465);
                    }

                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0, 128);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(-128, 128);
                }
                else
                {
                    if (!(m_SpriteParts[0] is Emitter))
                    {
                        m_SpriteParts[0].m_FlipX = false;
                        m_SpriteParts[0].m_Origin = new Vector2(308, 465);
                    }

                    (m_Colliders[1] as LineCollider).V1 = Position - new Vector2(0, 128);
                    (m_Colliders[1] as LineCollider).V2 = Position - new Vector2(128, 128);
                }
            }

            (m_Colliders[0] as CircleCollider).Center = Position - new Vector2(0, 80);
        }

        protected override void OnEnterState(EnemyState state)
        {
            // Sprite parts are rebuilt on every state change. The new state's sheet goes first,
            // which other code relies on as index 0, followed by blood, mist and shadow.
            m_SpriteParts.Clear();
            switch (state)
            {
                case EnemyState.Attacking:
                    m_SpriteParts.Add(m_SpriteSheets["attack"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("attack", true);
                    // Re-armed so that the coming strike frame can open the sensor.
                    m_HitAlreadyRegistered = false;

                    break;
                case EnemyState.Dying:
                    m_Velocity = Vector2.Zero;

                    m_SpriteParts.Add(m_SpriteSheets["death"]);
                    (m_SpriteParts[0] as SpriteSheet).PlayAnimation("death", true);

                    // While dying, velocity is zeroed and the body collider moves to the sensor
                    // group.
                    m_Colliders[0].GroupID = CollisionGroup.SENSOR;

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
                    break;
                case EnemyState.Running:
                    break;
                case EnemyState.Attacking:
                    // Frames 0–3 re-arm the flag, the first tick on frame 4 opens the sensor, and
                    // every later tick closes it. Because the attack loops, each pass through the
                    // animation opens the sensor for exactly one tick.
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

        protected override void OnExitState(EnemyState state)
        {
            switch (state)
            {
                case EnemyState.Idle:
                    break;
                case EnemyState.Running:
                    break;
                case EnemyState.Attacking:
                    // Leaving Attacking mid-swing closes the sensor so it cannot stay open into
                    // another state.
                    m_Colliders[1].Active = false;
                    break;
                case EnemyState.Dying:
                    break;
            }
        }

        public override void Trigger()
        {
            base.Trigger();

            // Closes the swipe sensor when the bear is triggered.
            m_Colliders[1].Active = false;
        }

        protected override void UpdateAI(GameTime gameTime)
        {
            // No steering happens once the bear is dying or about to die.
            if (m_CurrentState == EnemyState.Dying || m_DesiredState == EnemyState.Dying)
                return;

            // Beyond 128 units the bear accelerates toward the target, with x and y scaled
            // separately. At 60 fps, a purely horizontal desire adds 80/60 ≈ 1.33 to m_Velocity.X
            // per frame. A zero distance never reaches Normalize because it falls to the Attacking
            // branch.
            if (Vector2.Distance(Position, m_CurrentTarget) > 128)
            {
                Vector2 desire = m_CurrentTarget - Position;
                desire.Normalize();

                m_Velocity += desire * new Vector2(xSpeed, ySpeed) * (float)gameTime.ElapsedGameTime.TotalSeconds;
                m_DesiredState = EnemyState.Running;
            }
            else
            {
                m_DesiredState = EnemyState.Attacking;
            }
        }
    }
}
