/*
 * Provides the shared body for every enemy kind: Init sets drag, speeds, the blood and mist
 * emitters and a drop shadow, and Update runs each frame. Update applies knockback and drag, plays
 * a falling entrance, removes off-screen enemies and drives a state machine. Subclasses supply
 * UpdateAI, which writes m_DesiredState, and the OnEnterState, TickState and OnExitState hooks,
 * which Update calls when the desired state differs from the current one and then every frame.
 * Damage, SetTarget, SetState and Trigger are the outside entry points. Init must run before Load,
 * and nothing acts or collides until Trigger is called. Update treats collider index 1 as the
 * melee hit area, so a subclass needs at least two colliders.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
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
    /// <summary>
    /// These XmlInclude attributes let XmlSerializer write and read the listed subclasses through
    /// Enemy-typed references, so any new enemy type saved this way needs its own entry here.
    /// </summary>
    [XmlInclude(typeof(Hobo))]
    [XmlInclude(typeof(Rascal))]
    [XmlInclude(typeof(Stag))]
    [XmlInclude(typeof(Wolf))]
    [XmlInclude(typeof(Sawbot))]
    [XmlInclude(typeof(Bear))]
    [XmlInclude(typeof(Porcupine))]
    [XmlInclude(typeof(Raccoon))]
    [XmlInclude(typeof(Barbarian))]
    [XmlInclude(typeof(Shieldboy))]
    [XmlInclude(typeof(Hunter))]
    public abstract class Enemy : SceneObject
    {
        /// <summary>
        /// Callers and UpdateAI only write m_DesiredState. The switch, with its exit and enter
        /// hooks, happens in Update once it sees the two differ.
        /// </summary>
        protected EnemyState m_CurrentState;
        protected EnemyState m_DesiredState;
        protected EnemyState m_PreviousState;

        /// <summary>
        /// Set through SetTarget. Subclass AI steers toward it, and Update compares its X with
        /// Position to turn the enemy toward it.
        /// </summary>
        protected Vector2 m_CurrentTarget;

        protected float xSpeed;
        protected float ySpeed;
        /// <summary>
        /// Both velocity and knockback are multiplied by this every update. At 0.95, a knockback of
        /// 7 becomes 6.65 after one update and drops below 0.1 after about 83 updates.
        /// </summary>
        protected float m_Drag;
        /// <summary>
        /// This extra horizontal push is added to velocity X each update. Damage sets it to plus or
        /// minus 7, and drag decays it.
        /// </summary>
        protected float m_Knockback = 0f;

        protected float m_Damage = 0;
        protected float m_Health = 0;

        /// <summary>
        /// Counts down from 1 to below 0 after a hit. While it is nonzero, UpdateDamageFlash tints
        /// every sprite sheet.
        /// </summary>
        protected float m_DamageFlashFade = 0f;
        protected float m_DamageFlashSpeed = 0f;
        /// <summary>
        /// Lets a subclass make one attack animation cycle land only one hit.
        /// </summary>
        protected bool m_HitAlreadyRegistered = false;

        protected EnemyType m_Type;
        /// <summary>
        /// Until Trigger sets this, Update does nothing but keep every collider inactive.
        /// </summary>
        protected bool m_Triggered = false;
        /// <summary>
        /// While this is set and the enemy is triggered, Update plays the falling entrance instead
        /// of running the AI.
        /// </summary>
        protected bool m_Dropping = false;

        protected Vector2 m_DropDestination = Vector2.Zero;

        /// <summary>
        /// Subclasses register their sheets here in Init. The damage flash tints every sheet in
        /// this map, whether or not it is currently drawn.
        /// </summary>
        protected Dictionary<string, SpriteSheet> m_SpriteSheets;

        protected Emitter m_BloodEmitter;
        protected Emitter m_MistEmitter;

        protected SpritePart m_Shadow;

        public bool EditorMode { get; set; }

        public float Health { get { return m_Health; } set { m_Health = value; } }
        public float CurrentDamage { get { return m_Damage; } set { m_Damage = value; } }
        public EnemyType Type { get { return m_Type; } set { m_Type = value; } }
        public EnemyState CurrentState { get { return m_CurrentState; } }
        public Vector2 DropDestination { get { return m_DropDestination; } set { m_DropDestination = value; } }
        public bool Dropping { get { return m_Dropping; } set { m_Dropping = value; } }
        public bool Triggered { get { return m_Triggered; } set { m_Triggered = value; } }

        public Enemy()
        {
        }

        /// <summary>
        /// Subclasses call this first and then overwrite type, health, damage, drag and speeds with
        /// their own values.
        /// </summary>
        public override bool Init()
        {
            base.Init();

            m_Initialized = true;
            EditorMode = false;
            m_NoParallax = true;
            m_UseLayerAdjustment = true;
            SaveSpriteParts = false;

            m_Type = EnemyType.NULL;

            m_Drag = 0.95f;
            xSpeed = 7.5f;
            ySpeed = 7.5f;
            m_Knockback = 0f;

            m_Triggered = false;

            // Current starts at NULL and desired at Idle, so the first triggered Update sees a
            // difference and calls OnEnterState(Idle). That lets a subclass build its drawn parts.
            m_CurrentState = EnemyState.NULL;
            m_DesiredState = EnemyState.Idle;
            m_PreviousState = EnemyState.NULL;

            // placing dropping enemies will cause a crash during progress save if their bounds aren't initted
            m_CurrentBottomLimit = 0f;
            m_CurrentTopLimit = 0f;

            m_SpriteSheets = new Dictionary<string, SpriteSheet>();

            // Blood drops fall under a downward gravity of (0, 20). SpawnBloodSplats later turns
            // the drops that reach the ground into decals.
            m_BloodEmitter = new Emitter(new string[1] { "Particles/drop1" }, false, 31, 30, true);
            m_BloodEmitter.NewType("drop", new int[] { 0 }, false);
            m_BloodEmitter.SetAlpha("drop", 1f, 0f);
            m_BloodEmitter.SetColor("drop", Color.White, Color.White);
            m_BloodEmitter.SetMotion("drop", MathHelper.ToRadians(-90), 768f, 1.5f, 0f, MathHelper.ToRadians(45f), 0f, 0f, 0f);
            m_BloodEmitter.SetGravity("drop", new Vector2(0, 20f));
            m_BloodEmitter.m_Offset = new Vector2(0f, -64f);

            m_MistEmitter = new Emitter(new string[4] { "Particles/mist1", "Particles/mist2", "Particles/mist3", "Particles/mist4" }, false, 320, 320, true);
            m_MistEmitter.NewType("mist", new int[] { 0 }, false);
            m_MistEmitter.SetAlpha("mist", 1f, 0f);
            m_MistEmitter.SetColor("mist", Color.White, Color.White);
            m_MistEmitter.SetMotion("mist", 0f, 128f, 0.5f, 0f, MathHelper.ToRadians(360f), 64f, 0.5f, 0.1f);
            m_MistEmitter.m_Offset = new Vector2(0f, -64f);

            m_Shadow = new SpritePart("Actors/drop_shadow");
            m_Shadow.m_Origin = new Vector2(50, 20);
            m_Shadow.m_LayerAdjust = 0.001f;

            return true;
        }

        /// <summary>
        /// Every collider that is not a sensor is put in the ENEMY group. Sensor colliders, such as
        /// both of Stag's, keep their group.
        /// </summary>
        public override void Load(ContentManager contentManager)
        {
            base.Load(contentManager);

            m_Shadow.Load(contentManager);

            m_BloodEmitter.Load(contentManager);
            m_MistEmitter.Load(contentManager);

            foreach (Collider coll in m_Colliders)
            {
                if (coll.GroupID != CollisionGroup.SENSOR)
                    coll.GroupID = CollisionGroup.ENEMY;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Knockback is added before drag is applied, so drag scales the push just added
            // together with the rest of the velocity.
            m_Velocity.X += m_Knockback;


            m_Velocity *= m_Drag;
            m_Knockback *= m_Drag;

            if (m_Triggered)
            {
                if (m_Dropping)
                {
                    // While dropping, the AI is skipped. The desired state is Idle, sideways
                    // motion is cancelled, 1.75 is added to Y velocity each update, and colliders
                    // are off so the falling enemy neither hits nor is hit.
                    m_DesiredState = EnemyState.Idle;
                    m_Velocity.X = 0;
                    m_Velocity.Y += 1.75f;
                    m_Layer = 0.0f;
                    foreach (Collider coll in m_Colliders)
                    {
                        coll.Active = false;
                    }
                    // The drop ends once Y velocity points past the destination: moving in +Y with
                    // the destination at a smaller Y, or moving in -Y with it at a larger Y.
                    // Example: destination Y 400, position Y 410 and velocity Y 3 make the first
                    // test true, so velocity is zeroed and colliders come back on.
                    if ((m_DropDestination.Y < Position.Y && m_Velocity.Y > 0) ||
                        (m_DropDestination.Y > Position.Y && m_Velocity.Y < 0))
                    {
                        m_Velocity = Vector2.Zero;
                        foreach (Collider coll in m_Colliders)
                        {
                            coll.Active = true;
                        }
                        m_Dropping = false;
                    }
                }
                else
                {
                    // An enemy whose position fails the camera's InFrustum test with 1280f is
                    // removed. Stag is exempt and stays even when off-screen.
                    if (!SceneManager.Camera.InFrustum(Position, 1280f) && Type != EnemyType.Stag)
                    {
                        ToBeRemoved = true;
                    }

                    // always deactivate the melee attack collider unless 
                    // the state is just right
                    if (CurrentState != EnemyState.Attacking)
                        m_Colliders[1].Active = false;

                    // UpdateAI runs after the melee collider has been switched off, so the AI and
                    // TickState can turn it back on later in the same update.
                    UpdateAI(gameTime);

                    // When the target is on one side and velocity X is zero or points away from
                    // it, and knockback is below 0.1, velocity X becomes a tiny ±0.001 toward the
                    // target. Subclasses that flip by the sign of velocity X then face the target.
                    // Example: target X 100, position X 300 and velocity X 0 give -0.001.
                    if (m_CurrentState != EnemyState.Dying &&
                        Type != EnemyType.Porcupine &&
                        Type != EnemyType.Sawbot)
                    {
                        if (m_CurrentTarget.X < Position.X && m_Velocity.X >= 0 && Math.Abs(m_Knockback) < 0.1f)
                        {
                            m_Velocity.X = -0.001f;
                        }
                        else if (m_CurrentTarget.X > Position.X && m_Velocity.X <= 0 && Math.Abs(m_Knockback) < 0.1f)
                        {
                            m_Velocity.X = 0.001f;
                        }
                    }

                    // Flash and splat decals are processed only while the enemy is triggered and
                    // not dropping.
                    UpdateDamageFlash(gameTime);
                    SpawnBloodSplats(gameTime);
                }

                // OnExitState sees the old state, and OnEnterState runs while m_CurrentState still
                // holds the old value. TickState then runs for the new state in the same update.
                if (m_DesiredState != m_CurrentState)
                {
                    OnExitState(m_CurrentState);
                    m_PreviousState = m_CurrentState;
                    OnEnterState(m_DesiredState);
                    m_CurrentState = m_DesiredState;
                }

                TickState(m_CurrentState, gameTime);
            }
            else
            {
                // Untriggered enemies keep every collider off on each update, which also undoes
                // anything a subclass switched on.
                for (int i = 0; i < m_Colliders.Count; i++)
                {
                    m_Colliders[i].Active = false;
                }
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);
        }

        /// <summary>
        /// Green and blue are set to 255 × lerp(1, 0.25, fade), so the sprite starts red-tinted and
        /// fades back to white. At speed 0.05 the first update gives fade 0.95, and 255 × 0.2875
        /// truncates to 73 in the byte cast. The fade goes below zero after about 20 updates.
        /// </summary>
        private void UpdateDamageFlash(GameTime gameTime)
        {
            if (m_DamageFlashFade != 0f)
            {
                m_DamageFlashFade -= m_DamageFlashSpeed;

                if (m_DamageFlashFade >= 0f)
                {
                    foreach (KeyValuePair<string, SpriteSheet> sheet in m_SpriteSheets)
                    {
                        sheet.Value.m_Tint.G = (byte)(255f * MathHelper.Lerp(1f, 0.25f, m_DamageFlashFade));
                        sheet.Value.m_Tint.B = (byte)(255f * MathHelper.Lerp(1f, 0.25f, m_DamageFlashFade));
                    }
                }
                else
                {
                    // Once the fade falls below zero, tints reset to white and fade is set to
                    // exactly 0. That stops the work until DamageFlash starts a new flash.
                    foreach (KeyValuePair<string, SpriteSheet> sheet in m_SpriteSheets)
                    {
                        // reset colors
                        sheet.Value.m_Tint = new Color(255, 255, 255);
                    }

                    m_DamageFlashFade = 0f;
                }
            }
        }

        /// <summary>
        /// Each blood particle whose scale is exactly 1 and that has hit the ground gets a splatter
        /// decal. The decal sits at the enemy position plus the particle position, has a random
        /// scale of 0.35–0.65 and is layered just above the enemy.
        /// </summary>
        private void SpawnBloodSplats(GameTime gameTime)
        {
            for (int i = 0; i < m_BloodEmitter.m_Particles.Count; i++)
            {
                if (m_BloodEmitter.m_Particles[i].scale == 1f && m_BloodEmitter.m_Particles[i].hitGround)
                {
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

                    // Decals are created only while TimeoutDecal.instanceCounter is below 100,
                    // which caps how many splats pile up.
                    if (TimeoutDecal.instanceCounter < 100)
                    {
                        TimeoutDecal splash = new TimeoutDecal(decalName, 5f, true);
                        splash.Position = this.Position + m_BloodEmitter.m_Particles[i].position;
                        splash.Scale = new Vector2(Globals.RandFloatRange(0.35f, 0.65f));
                        splash.NoParallax = true;
                        splash.Layer = this.Layer + m_LayerAdjustment + Globals.RandFloatRange(0.02f, 0.03f);
                        splash.Init();
                        SceneManager.AddSceneObject(splash);
                    }
                }
            }
        }

        public override void Destroy()
        {
            if (m_Initialized == false)
                return;
        }

        /// <summary>
        /// Health drops and is clamped at zero. The first killing hit records one "Kills" stat and
        /// requests Dying, and later hits do not count again. A non-lethal hit stops horizontal
        /// motion and sets a knockback of 7, or -7 when the first sprite part is flipped. Any
        /// nonzero amount then emits 4 drops and 4 mist puffs, starts the flash and places one
        /// decal 32 units above the position. A zero amount still plays the sound and applies
        /// knockback.
        /// </summary>
        public virtual void Damage(float amount)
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
                    m_Velocity.X = 0f;
                    if (m_SpriteParts[0].m_FlipX)
                    {
                        m_Knockback = -7.0f;
                    }
                    else
                    {
                        m_Knockback = 7.0f;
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

                // On the killing hit m_CurrentState is not yet Dying, because the switch waits for
                // the next Update, so that hit still flashes.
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

        /// <summary>
        /// Every collider is switched on. On the next Update the melee collider goes off again
        /// unless the enemy is attacking.
        /// </summary>
        public virtual void Trigger()
        {
            m_Triggered = true;
            for (int i = 0; i < m_Colliders.Count; i++)
            {
                m_Colliders[i].Active = true;
            }
        }

        public virtual void SetTarget(Vector2 v)
        {
            m_CurrentTarget = v;
        }

        /// <summary>
        /// Update calls the enter and exit hooks once per transition and calls TickState on every
        /// triggered update after any transition.
        /// </summary>
        protected abstract void OnEnterState(EnemyState state);
        protected abstract void TickState(EnemyState state, GameTime gameTime);
        protected abstract void OnExitState(EnemyState state);

        /// <summary>
        /// Runs on each triggered, non-dropping update before the transition check. It chooses
        /// m_DesiredState and may change velocity.
        /// </summary>
        protected abstract void UpdateAI(GameTime gameTime);

        /// <summary>
        /// This only requests a state. The hooks run on the next triggered Update, and UpdateAI may
        /// overwrite the request before then.
        /// </summary>
        public void SetState(EnemyState state)
        {
            m_DesiredState = state;
        }

        /// <summary>
        /// Restarts the flash at full strength with a step of 0.05 per update, which lasts about 20
        /// updates. The call is ignored once the current state is Dying.
        /// </summary>
        protected void DamageFlash()
        {
            if (m_CurrentState != EnemyState.Dying)
            {
                m_DamageFlashFade = 1f;
                m_DamageFlashSpeed = 0.05f;
            }
        }
   }
}
