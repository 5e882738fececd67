/*
 * Runs one controllable lumberjack. It reads a gamepad or the keyboard, drives a small state
 * machine (idle, running, light and heavy attacks, weapon pickups and death), and rebuilds the
 * sprites, particles, shadow and colliders for whichever state is active. Input, the state tick,
 * Damage and GiveItem only request a state by writing m_DesiredState. Update alone compares that
 * request with m_CurrentState and, when they differ, calls OnExitState and OnEnterState and then
 * commits the change. Init must run before Load and Update, because it creates the colliders at
 * fixed list indexes, the named sprite sheet dictionary and the emitters that later code reaches
 * into directly. Damage and GiveItem change health, weapons and boosts, copy boosts and revive
 * into Globals.CurrentSave, and add blood decals through SceneManager.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using GameStateManagement;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace Lumberjack
{
    public class Player : SceneObject
    {
        // NOTE: All player properties default to non-upgraded values.
        //       These values are changed upon item pickup.
        public static float m_AxeLightDamage = 1;
        /// <summary>
        /// Damage values are static, so every Player shares them; the instance properties below
        /// read and write these same fields, and an upgrade applied through one player changes the
        /// values for all players.
        /// </summary>
        public static float m_AxeHeavyDamage = 2.05f;
        public static float m_ChainsawLightDamage = 2;
        public static float m_ChainsawHeavyDamage = 4;

        /// <summary>
        /// Selects which gamepad state HandleInput reads and which controller the rumble events
        /// target; it is set once, in the constructor.
        /// </summary>
        private PlayerIndex m_PlayerIndex;
        /// <summary>
        /// Emits blood drops when the player is hit; Update turns drops that have landed into
        /// splatter decals.
        /// </summary>
        private Emitter m_BloodEmitter;
        private Emitter testEmitter;
        /// <summary>
        /// Drop shadow under the feet; the Running tick pulses its scale, and every OnEnterState
        /// resets the scale to 1.
        /// </summary>
        private SpritePart m_Shadow;
        /// <summary>
        /// Dust puffs emitted on the footstep frames of the run animation, aimed against the
        /// direction of travel.
        /// </summary>
        private Emitter m_FootstepEmitter;
        /// <summary>
        /// Aura sprite added only in the two pickup states; Update mirrors its X offset to match
        /// the facing.
        /// </summary>
        private SpritePart m_Dazzle;
        /// <summary>
        /// Phase of the aura's size oscillation, reset to 0 on entering a pickup state and advanced
        /// by 2 per second while in it.
        /// </summary>
        private float dazzleSine;
        /// <summary>
        /// Weapons thrown on entering Dead; only one of the two is added to the sprite list and
        /// triggered.
        /// </summary>
        private FlyingWeapon m_FlyingAxe;
        private FlyingWeapon m_FlyingChainsaw;

        // NOTE: Used for coop text display.
        private int m_OrderInPlayerList;

        /// <summary>
        /// Acceleration per second on each axis, multiplied by the frame time wherever a push is
        /// applied; speedBoost is added to both, so one Syrup turns 85 and 65 into 95 and 75.
        /// </summary>
        private float xSpeed;
        private float ySpeed;
        /// <summary>
        /// Fraction of velocity kept after each Update.
        /// </summary>
        private float m_Drag;

        /// <summary>
        /// Once StartAutoRun sets it, every Update requests Running and pushes right, and Damage
        /// returns without effect.
        /// </summary>
        private bool m_AutoRunning;

        /// <summary>
        /// Starts at 100 in Init; Damage clamps it to 0 on death, and a revive or a Beer sets it to
        /// 100 plus healthBoost.
        /// </summary>
        private float m_Health;
        /// <summary>
        /// Drives the red hit tint: set to 1 by DamageFlash, lowered by m_DamageFlashSpeed each
        /// Update, then reset and held at 0 once it passes below zero.
        /// </summary>
        protected float m_DamageFlashFade;
        protected float m_DamageFlashSpeed;

        /// <summary>
        /// m_CurrentState is the state whose sprites and tick are live, m_DesiredState is the
        /// pending request, and m_PreviousState keeps the state left at the most recent switch.
        /// </summary>
        private PlayerState m_CurrentState;
        private PlayerState m_DesiredState;
        private PlayerState m_PreviousState;

        /// <summary>
        /// Flipped on each accepted light attack; OnEnterState uses it to alternate between the two
        /// light attack sheets.
        /// </summary>
        private bool m_LightAttackToggle;
        private bool m_HasAxe;
        private bool m_HasChainsaw;
        /// <summary>
        /// Cue for the looping chainsaw idle sound; Update starts a new one whenever the player
        /// holds the chainsaw and the cue is null or no longer playing.
        /// </summary>
        private Cue chainsawLoop;

        /// <summary>
        /// While true, Update turns off every collider and lets the player fall until it passes
        /// m_DropDestination vertically.
        /// </summary>
        protected bool m_Dropping;
        protected Vector2 m_DropDestination;

        /// <summary>
        /// Edge flags for the footstep, light swing and heavy swing sounds; each sound fires once
        /// per arrival at its trigger frame, even when that frame lasts several updates.
        /// </summary>
        private bool m_FootstepSoundPlayed;

        private bool m_LightAttackPlayed;
        private bool m_HeavyAttackPlayed;
        /// <summary>
        /// One extra life: a hit that brings health to 0 or below spends it instead of killing. It
        /// is copied into Globals.CurrentSave when gained and when spent.
        /// </summary>
        private bool hasRevive;
        /// <summary>
        /// Added to both axis accelerations; each Syrup raises it by 10.
        /// </summary>
        private float speedBoost;
        /// <summary>
        /// Each Beer raises it by 10; full health is 100 plus this value.
        /// </summary>
        private float healthBoost;

        /// <summary>
        /// Limits the attack collider to one active update per attack; it is cleared on entering
        /// either attack state.
        /// </summary>
        private Boolean m_HitAlreadyRegistered;

        // NOTE: Sprite sheets for all possible animations.
        protected Dictionary<string, SpriteSheet> m_SpriteSheets;

        public PlayerIndex PlayerIndex
        {
            get { return m_PlayerIndex; }
        }

        /// <summary>
        /// Writes health directly, without the death and revive handling that Damage performs.
        /// </summary>
        public float Health
        {
            get { return m_Health; }
            set { m_Health = value; }
        }

        /// <summary>
        /// Instance wrappers over the shared static damage fields; setting one affects every
        /// Player.
        /// </summary>
        public float AxeHeavyDamage { get { return m_AxeHeavyDamage; } set { m_AxeHeavyDamage = value; } }
        public float AxeLightDamage { get { return m_AxeLightDamage; } set { m_AxeLightDamage = value; } }
        public float ChainsawHeavyDamage { get { return m_ChainsawHeavyDamage; } set { m_ChainsawHeavyDamage = value; } }
        public float ChainsawLightDamage { get { return m_ChainsawLightDamage; } set { m_ChainsawLightDamage = value; } }

        /// <summary>
        /// Returns the damage of the attack now playing, or 0 outside LightAttacking and
        /// HeavyAttacking. It reads m_CurrentState, so an attack that is requested but not yet
        /// committed counts as 0. The chainsaw takes priority when both weapons are held, and with
        /// no weapon the result is 0. With coopAdjust false, an axe heavy attack gives 2.05. With
        /// coopAdjust true, the base value is multiplied by Globals.QueryDamageModifier().
        /// </summary>
        public float CurrentDamage( Boolean coopAdjust )
        {
            if( m_HasChainsaw )
            {
                if( m_CurrentState == PlayerState.LightAttacking )
                {
                    return m_ChainsawLightDamage * (coopAdjust ? Globals.QueryDamageModifier() : 1);
                }
                else if( m_CurrentState == PlayerState.HeavyAttacking )
                {
                    return m_ChainsawHeavyDamage * ( coopAdjust ? Globals.QueryDamageModifier() : 1 );
                }

                else
                    return 0;
            }
            else if( m_HasAxe )
            {
                if( m_CurrentState == PlayerState.LightAttacking )
                {
                    return m_AxeLightDamage * (coopAdjust ? Globals.QueryDamageModifier() : 1);
                }
                else if( m_CurrentState == PlayerState.HeavyAttacking )
                {
                    return m_AxeHeavyDamage * (coopAdjust ? Globals.QueryDamageModifier() : 1);
                }

                else
                    return  0;
            }

            return 0;
        }

        /// <summary>
        /// XmlIgnore keeps these runtime properties out of XmlSerializer output.
        /// </summary>
        [XmlIgnore]
        public bool HasAxe { get { return m_HasAxe; } set { m_HasAxe = value; } }
        [XmlIgnore]
        public bool HasChainsaw { get { return m_HasChainsaw; } set { m_HasChainsaw = value; } }
        [XmlIgnore]
        public PlayerState CurrentState { get { return m_CurrentState; } }
        [XmlIgnore]
        public PlayerState DesiredState { get { return m_DesiredState; } set { m_DesiredState = value; } }
        [XmlIgnore]
        public Vector2 DropDestination { get { return m_DropDestination; } set { m_DropDestination = value; } }
        [XmlIgnore]
        public bool Dropping { get { return m_Dropping; } set { m_Dropping = value; } }
        [XmlIgnore]
        public int OrderInPlayerList { get { return m_OrderInPlayerList; } set { m_OrderInPlayerList = value; } }
        [XmlIgnore]
        public bool HasRevive { get { return hasRevive; } set { hasRevive = value; } }
        [XmlIgnore]
        public float SpeedBoost { get { return speedBoost; } set { speedBoost = value; } }
        [XmlIgnore]
        public float HealthBoost { get { return healthBoost; } set { healthBoost = value; } }
        /// <summary>
        /// Init sets this to half the body circle's radius (32 × 0.5 = 16); bear traps also use it
        /// as their knockback strength.
        /// </summary>
        [XmlIgnore]
        public float VelocityLimit { get { return m_VelocityLimit; } }

        /// <summary>
        /// Callers must pass a value, because the explicit cast from PlayerIndex? throws
        /// InvalidOperationException on null. Init does not touch the boosts or revive, so values
        /// assigned after construction survive Init.
        /// </summary>
        public Player(PlayerIndex? player)
        {
            m_PlayerIndex = (PlayerIndex)player;
            hasRevive = false;
            speedBoost = 0;
            healthBoost = 0;
        }

        /// <summary>
        /// Sets the movement constants and health, then builds the colliders, every sprite sheet
        /// under a string key, the emitters and the flying weapons. OrderInPlayerList must be set
        /// before this call, because it chooses the colour folder in every sheet path.
        /// </summary>
        public override Boolean Init()
        {
            base.Init();

            m_Initialized = true;
            // If the same push a is added before each drag step, velocity settles where v = 0.75 ×
            // (v + a), which gives v = 3a. At 60 updates a second, 85 per second gives a ≈ 1.42
            // and a top speed near 4.25.
            m_Drag = 0.75f;
            xSpeed = 85;
            ySpeed = 65;

            m_Health = 100;

            m_LightAttackToggle = false;

            m_HasAxe = false;
            m_HasChainsaw = false;

            m_NoParallax = true;

            // Upper cylinder
            var collider = new CircleCollider();
            // Collider order is fixed: index 0 is this body circle, 1 the body line and 2 the
            // attack line. Update, TickState and OnEnterState address them by these indexes.
            collider.Center = Position - new Vector2(0, 32);
            collider.Radius = 32;
            collider.GroupID = CollisionGroup.PLAYER;
            m_Colliders.Add( collider );

            m_VelocityLimit = collider.Radius * 0.5f;

            // Physical line collider.
            var body_line = new LineCollider();
            body_line.V1 = Position - new Vector2( 0, 36 );
            body_line.V2 = Position - new Vector2( 0, 132 );
            body_line.GroupID = CollisionGroup.SENSOR;
            m_Colliders.Add( body_line );

            // Attack collider.
            var attack_line = new LineCollider();
            // Starts inactive. The attack ticks switch it on for a single update at the strike
            // frame, and Update places it in front of the facing direction.
            attack_line.GroupID = CollisionGroup.SENSOR;
            attack_line.Active = false;

            m_Colliders.Add( attack_line );

            // Determine player color.
            string playerFolder = "Player/red/";

            // Orders 0 to 3 choose red, green, blue and yellow; any other value keeps the red
            // default.
            switch( m_OrderInPlayerList )
            {
                case( 0 ):
                {
                    playerFolder = "Player/red/";
                } break;

                case( 1 ):
                {
                    playerFolder = "Player/green/";
                } break;

                case( 2 ):
                {
                    playerFolder = "Player/blue/";
                } break;

                case( 3 ):
                {
                    playerFolder = "Player/yellow/";
                } break;
            }

            // Sprite parts.
            m_SpriteSheets = new Dictionary<string, SpriteSheet>();
            
            // Every sheet uses 384×384 frames with the same origin (192, 346), low in the frame,
            // so swapping sheets keeps the figure at the same spot relative to Position.
            var idle = new SpriteSheet( "Actors/" + playerFolder + "base_idle_sheet", 384, 384 );
            idle.AddAnimation( "idle", new int[]{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, 15, OnFinishAnimation.RewindLoop );
            idle.m_Origin = new Vector2( 192, 346 );

            // Only the idle sheet goes into m_SpriteParts here, so index 0 already holds a sheet
            // when the first OnEnterState reads its facing.
            m_SpriteSheets.Add( "idle", idle );
            m_SpriteParts.Add( idle );

            // Weapon sheets reuse the bare-handed animation names ("idle", "run"), so OnEnterState
            // can choose a sheet by weapon and play the same name.
            var idle_axe = new SpriteSheet( "Actors/" + playerFolder + "axe_idle_sheet", 384, 384 );
            idle_axe.AddAnimation( "idle", new int[]{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, 15, OnFinishAnimation.RewindLoop );
            idle_axe.m_Origin = new Vector2( 192, 346 );

            m_SpriteSheets.Add( "axeIdle", idle_axe );

            var idle_chainsaw = new SpriteSheet( "Actors/" + playerFolder + "chainsaw_idle_sheet", 384, 384 );
            idle_chainsaw.AddAnimation( "idle", new int[]{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, 15, OnFinishAnimation.RewindLoop );
            idle_chainsaw.m_Origin = new Vector2( 192, 346 );

            m_SpriteSheets.Add( "chainsawIdle", idle_chainsaw );

            var run_chainsaw = new SpriteSheet( "Actors/" + playerFolder + "chainsaw_run_sheet", 384, 384 );
            // Run sheets loop and idle sheets use RewindLoop. Attack, pickup and death sheets stop
            // at the end, and TickState watches for the Stopped state to leave attacks and
            // pickups.
            run_chainsaw.AddAnimation( "run", new int[]{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, 15, OnFinishAnimation.Loop );
            run_chainsaw.m_Origin = new Vector2( 192, 346 );

            m_SpriteSheets.Add( "chainsawRun", run_chainsaw );

            var run = new SpriteSheet( "Actors/" + playerFolder + "base_run_sheet", 384, 384 );
            run.AddAnimation( "run", new int[]{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, 15, OnFinishAnimation.Loop );
            run.m_Origin = new Vector2( 192, 346 );

            m_SpriteSheets.Add( "run", run );

            var run_axe = new SpriteSheet( "Actors/" + playerFolder + "axe_run_sheet", 384, 384 );
            run_axe.AddAnimation( "run", new int[]{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, 15, OnFinishAnimation.Loop );
            run_axe.m_Origin = new Vector2( 192, 346 );

            m_SpriteSheets.Add( "axeRun", run_axe );

            var lightAxeAttack = new SpriteSheet( "Actors/" + playerFolder + "axe_atk_light1_sheet", 384, 384 );
            // Light attacks have three frames, and TickState registers the hit on frame index 1.
            lightAxeAttack.AddAnimation( "lightAttack", new int[]{ 0, 1, 2 }, 15, OnFinishAnimation.Stop );
            lightAxeAttack.m_Origin = new Vector2( 192, 346 );

            m_SpriteSheets.Add( "axeLightAttack1", lightAxeAttack );

            var lightAxeAttack2 = new SpriteSheet( "Actors/" + playerFolder + "axe_atk_light2_sheet", 384, 384 );
            lightAxeAttack2.AddAnimation( "lightAttack", new int[]{ 0, 1, 2 }, 15, OnFinishAnimation.Stop );
            lightAxeAttack2.m_Origin = new Vector2( 192, 346 );

            m_SpriteSheets.Add( "axeLightAttack2", lightAxeAttack2 );

            var lightChainsawAttack = new SpriteSheet( "Actors/" + playerFolder + "chainsaw_atk_light1_sheet", 384, 384 );
            lightChainsawAttack.AddAnimation( "lightAttack", new int[]{ 0, 1, 2 }, 15, OnFinishAnimation.Stop );
            lightChainsawAttack.m_Origin = new Vector2( 192, 346 );

            m_SpriteSheets.Add( "chainsawLightAttack1", lightChainsawAttack );

            var lightChainsawAttack2 = new SpriteSheet( "Actors/" + playerFolder + "chainsaw_atk_light2_sheet", 384, 384 );
            lightChainsawAttack2.AddAnimation( "lightAttack", new int[]{ 0, 1, 2 }, 15, OnFinishAnimation.Stop );
            lightChainsawAttack2.m_Origin = new Vector2( 192, 346 );

            m_SpriteSheets.Add( "chainsawLightAttack2", lightChainsawAttack2 );

            var heavyAxeAttack = new SpriteSheet( "Actors/" + playerFolder + "axe_atk_heavy_sheet", 384, 384 );
            // Heavy attacks have eight frames, and TickState registers the hit on frame index 5.
            heavyAxeAttack.AddAnimation( "heavyAttack", new int[]{ 0, 1, 2, 3, 4, 5, 6, 7 }, 15, OnFinishAnimation.Stop );
            heavyAxeAttack.m_Origin = new Vector2( 192, 346 );

            m_SpriteSheets.Add( "axeHeavyAttack", heavyAxeAttack );

            var heavyChainsawAttack = new SpriteSheet( "Actors/" + playerFolder + "chainsaw_atk_heavy_sheet", 384, 384 );
            heavyChainsawAttack.AddAnimation( "heavyAttack", new int[]{ 0, 1, 2, 3, 4, 5, 6, 7 }, 15, OnFinishAnimation.Stop );
            heavyChainsawAttack.m_Origin = new Vector2( 192, 346 );

            m_SpriteSheets.Add( "chainsawHeavyAttack", heavyChainsawAttack );

            var axeGet = new SpriteSheet( "Actors/" + playerFolder + "axe_get_sheet", 384, 384 );
            // The sequence plays frames 0 to 3, repeats 3 for a long run of entries, then plays 2,
            // 1, 0, so the pickup pose lingers before the sheet stops and the pickup state ends.
            axeGet.AddAnimation( "pickupAxe", new int[]{ 0, 1, 2, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 2, 1, 0 }, 15, OnFinishAnimation.Stop, true );
            axeGet.m_Origin = new Vector2( 192, 346 );

            m_SpriteSheets.Add( "pickupAxe", axeGet );

            var chainsawGet = new SpriteSheet( "Actors/" + playerFolder + "chainsaw_get_sheet", 384, 384 );
            chainsawGet.AddAnimation( "pickupChainsaw", new int[]{ 0, 1, 2, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 2, 1, 0 }, 15, OnFinishAnimation.Stop, true );
            chainsawGet.m_Origin = new Vector2( 192, 346 );

            m_SpriteSheets.Add( "pickupChainsaw", chainsawGet );

            // TickState has no Dead case, so nothing in this class leaves Dead once it is entered.
            var dying = new SpriteSheet( "Actors/" + playerFolder + "death_sheet", 384, 384 );
            dying.AddAnimation( "dying", new int[]{ 0, 1, 2, 3, 4 }, 15, OnFinishAnimation.Stop );
            dying.m_Origin = new Vector2( 192, 346 );

            m_SpriteSheets.Add( "dying", dying );

            m_Shadow = new SpritePart( "Actors/drop_shadow" );
            m_Shadow.m_Origin = new Vector2( 50, 20 );
            m_Shadow.m_LayerAdjust = 0.001f;

            // Blood splatter emitter.
            m_BloodEmitter = new Emitter( new string[] { "Particles/drop1" }, false, 31, 30, true );
            m_BloodEmitter.NewType( "drop", new int[] { 0 }, false );
            m_BloodEmitter.SetAlpha( "drop", 1, 0
                                   );
            m_BloodEmitter.SetColor( "drop", Color.White, Color.White
                                   );
            // The first SetMotion argument is a direction angle, since TickState passes an Atan2
            // result in that slot. Here −π/2 points straight up because screen Y grows downward,
            // and the gravity of (0, 20) set below pulls the drops back down.
            m_BloodEmitter.SetMotion( "drop",
                                      -(float)Math.PI * 0.5f,
                                      768,
                                      1.5f,
                                      0,
                                      (float)Math.PI * 0.25f,
                                      0,
                                      0,
                                      0
                                    );
            m_BloodEmitter.SetGravity( "drop", new Vector2( 0, 20 ) );

            // Drops start 64 units above the feet.
            m_BloodEmitter.m_Offset = new Vector2( 0, -64 );

            testEmitter = new Emitter( new string[] { "Particles/axe_get_particle" }, false, 64, 64 );
            testEmitter.NewType( "test", new int[] { 0 }, false );
            testEmitter.SetAlpha( "test", 1, 0 );
            testEmitter.SetColor( "test", Color.White, Color.White );
            testEmitter.SetMotion( "test", 0, 128, 1, 0, (float)(Math.PI), 0, 0, 0.1f );
            testEmitter.m_Offset = new Vector2( 54, -245 );

            // Footstep dust uses two textures; TickState resets its motion on every step so the
            // puffs go opposite to the movement.
            m_FootstepEmitter = new Emitter( new string[] { "Particles/dust1", "Particles/dust2" }, false, 256, 256 );
            m_FootstepEmitter.NewType( "puff", new int[] { 0 }, false );
            m_FootstepEmitter.SetAlpha( "puff", 0.5f, 0 );
            m_FootstepEmitter.SetColor( "puff", Color.White, Color.White );
            m_FootstepEmitter.SetMotion( "puff", 0, 64, 2.5f, 0, (float)(Math.PI), 0, 0, 0.1f );
            m_FootstepEmitter.m_Offset = new Vector2( 0 );
            m_FootstepEmitter.m_LayerAdjust = 0.01f;

            // The offset (58, −251) places the aura above and ahead of a right-facing player;
            // Update switches the X to −58 when the player faces left.
            m_Dazzle = new SpritePart( "Objects/aura" );
            m_Dazzle.m_Origin = new Vector2( 192 );
            m_Dazzle.m_Offset = new Vector2( 58, -251 );

            // The flying weapons added to m_SpriteParts here are removed by the Clear in the first
            // OnEnterState and are added back only on death.
            m_FlyingAxe = new FlyingWeapon( false );
            m_FlyingAxe.m_Origin = new Vector2( 98, 22 );

            m_FlyingChainsaw = new FlyingWeapon( true );
            m_FlyingChainsaw.m_Origin = new Vector2( 100, 40 );

            m_SpriteParts.Add( m_FlyingAxe );
            m_SpriteParts.Add( m_FlyingChainsaw );

            // NULL as the current state with Idle requested makes the first Update switch into
            // Idle and build the real sprite list.
            m_CurrentState = PlayerState.NULL;
            m_DesiredState = PlayerState.Idle;
            m_PreviousState = PlayerState.NULL;

            m_UseLayerAdjustment = true;

            return true;
        }

        /// <summary>
        /// Loads every sheet in the dictionary, not only the one in use, so later sheet swaps in
        /// OnEnterState find their content already loaded.
        /// </summary>
        public override void Load( ContentManager contentManager )
        {
            base.Load( contentManager );

            foreach( var kvp in m_SpriteSheets )
            {
                kvp.Value.Load( contentManager );
            }

            testEmitter.Load( contentManager );
            m_Shadow.Load( contentManager );
            m_FootstepEmitter.Load( contentManager );
            m_BloodEmitter.Load( contentManager );
            m_Dazzle.Load( contentManager );
        }

        /// <summary>
        /// Per update: the AutoTester health override, the base update, the auto-run push, the
        /// state switch, the state tick, drag, collider and facing updates, the hit tint, the drop,
        /// blood decals and the chainsaw sound. Requests made during the tick are committed on the
        /// next Update.
        /// </summary>
        public override void Update( GameTime gameTime )
        {
            // With AutoTester enabled, health is refilled to 1000 every update.
            if( AutoTester.Enabled )
            {
                m_Health = 1000;
            }

            base.Update( gameTime );

            // NOTE: Zero out layer adjustment if dropping to prevent bad layer reset.
            if( m_Dropping )
                m_LayerAdjustment = 0;

            // Auto-run overrides whatever HandleInput requested and adds the same rightward push
            // as holding right.
            if( m_AutoRunning )
            {
                m_DesiredState = PlayerState.Running;
                m_Velocity.X += (xSpeed+speedBoost) * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            // NOTE: Swap between states if desired state has changed.
            if( m_DesiredState != m_CurrentState )
            {
                // The old state is exited and recorded before the new one is entered, and
                // m_CurrentState changes only after OnEnterState returns.
                OnExitState( m_CurrentState );

                m_PreviousState = m_CurrentState;

                OnEnterState( m_DesiredState );

                m_CurrentState = m_DesiredState;
            }

            // NOTE: Updates the current state.
            TickState( m_CurrentState, gameTime );

            // NOTE: Drag is applied after state has been ticked.
            m_Velocity *= m_Drag;

            // NOTE: Positions need to be updated since their position
            //       isnt part of their parent class..
            ( m_Colliders[ 0 ] as CircleCollider ).Center = Position - new Vector2( 0, 32 );
            ( m_Colliders[ 1 ] as LineCollider ).V1 = Position - new Vector2( 0, 68 );
            ( m_Colliders[ 1 ] as LineCollider ).V2 = Position - new Vector2( 0, 200) ;
            
            // A dead zone of ±1 keeps the current facing while horizontal speed is small, so a
            // player who stops keeps looking the way it last moved.
            if( m_Velocity.X > 1 )
            {
                m_SpriteParts[ 0 ].m_FlipX = false;
                m_SpriteParts[ 0 ].m_Origin = new Vector2( 192, 346 );
            }
            else if( m_Velocity.X < -1 )
            {
                m_SpriteParts[ 0 ].m_FlipX = true;
                m_SpriteParts[ 0 ].m_Origin = new Vector2( 192, 346 );
            }

            // The attack line sits 80 units above the feet and runs from 16 units behind the
            // player to 148 units in front. Facing right at Position (100, 500), it spans (84,
            // 420) to (248, 420).
            if( m_SpriteParts[0].m_FlipX == true )
            {
                ( m_Colliders[ 2 ] as LineCollider ).V1 = Position - new Vector2( -16, 80 );
                ( m_Colliders[ 2 ] as LineCollider ).V2 = Position - new Vector2( 148, 80 );

                m_Dazzle.m_Offset = new Vector2( -58, -251 );
            }
            else
            {
                ( m_Colliders[ 2 ] as LineCollider ).V1 = Position - new Vector2( 16, 80 );
                ( m_Colliders[ 2 ] as LineCollider ).V2 = Position - new Vector2( -148, 80 );

                m_Dazzle.m_Offset = new Vector2( 58, -251 );
            }

            // Every sheet copies the facing, so the next sheet OnEnterState picks already matches
            // it.
            foreach( var kvp in m_SpriteSheets )
            {
                kvp.Value.m_FlipX = m_SpriteParts[0].m_FlipX;
            }

            // Green and blue are scaled by 1 − 0.75 × fade. After the first step (fade 0.95) they
            // drop to 255 × 0.2875 ≈ 73, a strong red, and they return to white over about 20
            // updates at the 0.05 step.
            if( m_DamageFlashFade != 0 )
            {
                m_DamageFlashFade -= m_DamageFlashSpeed;

                if( m_DamageFlashFade >= 0 )
                {
                    foreach( var kvp in m_SpriteSheets )
                    {
                        kvp.Value.m_Tint.G = (byte)( 255f * MathHelper.Lerp( 1, 0.25f, m_DamageFlashFade ) );
                        kvp.Value.m_Tint.B = (byte)( 255f * MathHelper.Lerp( 1, 0.25f, m_DamageFlashFade ) );
                    }
                }
                else
                {
                    // Once the fade passes below zero, every sheet's tint is reset to white and
                    // the fade is held at 0, so this block stops running.
                    foreach( var kvp in m_SpriteSheets )
                    {
                        kvp.Value.m_Tint = new Color( 255, 255, 255 );
                    }

                    m_DamageFlashFade = 0.0f;
                }
            }

            // While dropping, X velocity is zeroed and Y velocity grows by 2 each update.
            if( m_Dropping )
            {
                m_Velocity.X = 0;
                m_Velocity.Y += 2;

                foreach( Collider col in m_Colliders )
                {
                    col.Active = false;
                }

                // Simulate a drop to death by removing colliders and positioning it directly over its destination.
                if( ( m_DropDestination.Y < Position.Y && m_Velocity.Y > 0 ) || ( m_DropDestination.Y > Position.Y && m_Velocity.Y < 0 ) )
                {
                    // The drop ends once the player has passed the destination in the direction it
                    // is moving. All colliders come back except the attack line, which stays off
                    // until the next strike frame.
                    m_Velocity = Vector2.Zero;

                    foreach( Collider col in m_Colliders )
                    {
                        col.Active = true;
                    }

                    m_Colliders[ 2 ].Active = false;
                    m_Dropping = false;
                }
            }

            // Each blood drop at scale 1 that has hit the ground spawns a random splatter decal at
            // the drop's position relative to the player, but only while
            // TimeoutDecal.instanceCounter is below 100.
            for( var i = 0; i < m_BloodEmitter.m_Particles.Count; ++i )
            {
                if( m_BloodEmitter.m_Particles[ i ].scale == 1 && m_BloodEmitter.m_Particles[ i ].hitGround == true )
                {
                    var filename = "";

                    switch( Globals.RandIntRange( 0, 5 ) )
                    {
                        case 0:
                        {
                            filename = "Particles/splatter1";
                        } break;

                        case 1:
                        {
                            filename = "Particles/splatter2";
                        } break;

                        case 2:
                        {
                            filename = "Particles/splatter3";
                        } break;

                        case 3:
                        {
                            filename = "Particles/splatter4";
                        } break;

                        case 4:
                        {
                            filename = "Particles/splatter5";
                        } break;
                    }

                    if( TimeoutDecal.instanceCounter < 100 )
                    {
                        var td = new TimeoutDecal( filename, 5, true );
                        td.Position = Position + m_BloodEmitter.m_Particles[ i ].position;
                        td.Scale = new Vector2( 0.5f );
                        td.NoParallax = true;
                        // Each splatter gets a layer 0.02 to 0.03 above the player's adjusted
                        // layer, chosen at random per decal.
                        td.Layer = Layer + m_LayerAdjustment + Globals.RandFloatRange(0.02f, 0.03f);
                        td.Init();

                        SceneManager.AddSceneObject( td );
                    }
                }
            }

            // The idle cue is replaced whenever it is missing or finished, including right after a
            // chainsaw heavy attack stops it.
            if( HasChainsaw  )
            {
                if( chainsawLoop == null || chainsawLoop.IsPlaying == false )
                {
                    chainsawLoop = Audio.PlaySound( "chainsawIdle" );
                }
            }
        }

        public override void Draw( GameTime gameTime, SpriteBatch spriteBatch )
        {
            base.Draw( gameTime, spriteBatch );
        }

        /// <summary>
        /// Reads this player's gamepad by its index, plus the keyboard, and writes only
        /// m_DesiredState, velocity, the light attack toggle and AutoTester.AttackDelay. Horizontal
        /// and vertical input are checked separately, so diagonal input pushes on both axes.
        /// </summary>
        public void HandleInput( InputState input, GameTime gameTime )
        {
            GamePadState pad_state = input.CurrentGamePadStates[ (int)m_PlayerIndex ];
            
            PlayerIndex playerIndex;
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            bool movement = false;

            // Movement and new attacks are ignored while dead, attacking or picking up. Both the
            // committed and the requested state are checked, so a request still pending from
            // Damage, GiveItem or the state tick also blocks input.
            bool block_movement = m_CurrentState == PlayerState.Dead || m_CurrentState == PlayerState.HeavyAttacking || m_CurrentState == PlayerState.LightAttacking || m_DesiredState == PlayerState.HeavyAttacking || m_DesiredState == PlayerState.LightAttacking || m_DesiredState == PlayerState.PickupAxe || m_DesiredState == PlayerState.PickupChainsaw || m_DesiredState == PlayerState.Dead;

            if( block_movement == false )
            {
                // Right
                if( pad_state.ThumbSticks.Left.X > 0 || input.IsKeyDown( Keys.D ) || input.IsButtonDown( Buttons.DPadRight, m_PlayerIndex, out playerIndex ) || input.IsKeyDown( Keys.Right ) || AutoTester.Enabled == true )
                {
                    // Right is checked before left, so holding both moves right; when AutoTester
                    // is enabled it always counts as holding right.
                    m_DesiredState = PlayerState.Running;
                    m_Velocity.X += ( xSpeed + speedBoost ) * dt;
                    movement = true;
                }

                // Left
                else if( pad_state.ThumbSticks.Left.X < 0 || input.IsKeyDown( Keys.A ) || input.IsButtonDown( Buttons.DPadLeft, m_PlayerIndex, out playerIndex ) || input.IsKeyDown( Keys.Left ) )
                {
                    m_DesiredState = PlayerState.Running;
                    m_Velocity.X -= ( xSpeed + speedBoost ) * dt;
                    movement = true;
                }

                // Backward
                if( pad_state.ThumbSticks.Left.Y > 0 || input.IsKeyDown( Keys.W ) || input.IsButtonDown( Buttons.DPadUp, m_PlayerIndex, out playerIndex ) || input.IsKeyDown( Keys.Up ) )
                {
                    // Up and down follow the same rule: up wins when both are held, and up lowers
                    // Y because screen Y grows downward.
                    m_DesiredState = PlayerState.Running;
                    m_Velocity.Y -= ( ySpeed + speedBoost ) * dt;
                    movement = true;
                }

                // Forward
                else if( pad_state.ThumbSticks.Left.Y < 0|| input.IsKeyDown( Keys.S ) || input.IsButtonDown( Buttons.DPadDown, m_PlayerIndex, out playerIndex ) || input.IsKeyDown( Keys.Down ) )
                {
                    m_DesiredState = PlayerState.Running;
                    m_Velocity.Y += ( ySpeed + speedBoost ) * dt;
                    movement = true;
                }
            }

            // Automatic attacks fire only when AutoTester and its toggler are on, horizontal speed
            // is under 4, LevelTime exceeds 3 and AttackDelay has run out.
            bool autoAttack = AutoTester.Enabled == true && AutoTester.AttackToggler == true && Math.Abs( Velocity.X ) < 4 && Stats.QueryFloatStat( "LevelTime" ) > 3 && AutoTester.AttackDelay <= 0;

            // Light attack.
            if( m_HasAxe || m_HasChainsaw )
            {
                if( block_movement == false )
                {
                    // An attack needs a new press, not a held button. Setting movement keeps the
                    // idle fallback at the end from overwriting the attack request.
                    if( input.IsNewButtonPress( Buttons.X, m_PlayerIndex, out playerIndex ) || input.IsNewButtonPress( Buttons.A, m_PlayerIndex, out playerIndex ) || input.IsNewKeyPress( Keys.Z, m_PlayerIndex, out playerIndex ) || autoAttack == true )
                    {
                        m_DesiredState = PlayerState.LightAttacking;
                        movement = true;

                        m_LightAttackToggle = !m_LightAttackToggle;

                        // Every accepted attack, human or automatic, resets AttackDelay to 0.75.
                        AutoTester.AttackDelay = 0.75f;
                    }
                }
            }

            // Heavy attack.
            if( m_HasAxe || m_HasChainsaw )
            {
                if( block_movement == false )
                {
                    // Heavy is checked after light, so if both fire in the same call the heavy
                    // attack wins, even though the light toggle has already flipped.
                    if( input.IsNewButtonPress( Buttons.Y, m_PlayerIndex, out playerIndex ) || input.IsNewButtonPress( Buttons.B, m_PlayerIndex, out playerIndex ) || input.IsNewKeyPress( Keys.X, m_PlayerIndex, out playerIndex ) || autoAttack == true )
                    {
                        m_DesiredState = PlayerState.HeavyAttacking;
                        movement = true;

                        AutoTester.AttackDelay = 0.75f;
                    }
                }
            }

            // Idle when not moving.
            if( movement == false && block_movement == false )
            {
                // While input is blocked, the request is left alone so that attacks, pickups and
                // death play out.
                m_DesiredState = PlayerState.Idle;
            }
        }

        /// <summary>
        /// Rebuilds m_SpriteParts for the new state: the body sheet at index 0, then any extra for
        /// the state (aura or flying weapon), then footstep dust, shadow and blood. The facing is
        /// read before the Clear so the attack sheets can keep it.
        /// </summary>
        private void OnEnterState( PlayerState state )
        {
            var wasFlipped = m_SpriteParts[ 0 ].m_FlipX;

            m_SpriteParts.Clear();

            switch( state )
            {
                case( PlayerState.Idle ):
                {
                    // The chainsaw sheet wins whenever the chainsaw is held; axe sheets are used
                    // only with the axe and no chainsaw.
                    if( m_HasAxe == false && m_HasChainsaw == false )
                    {
                        m_SpriteParts.Add( m_SpriteSheets[ "idle" ] );
                    }
                    else if( m_HasChainsaw == false )
                    {
                        m_SpriteParts.Add( m_SpriteSheets[ "axeIdle" ] );
                    }
                    else
                    {
                        m_SpriteParts.Add( m_SpriteSheets[ "chainsawIdle" ] );
                    }

                    ( m_SpriteParts[ 0 ] as SpriteSheet ).PlayAnimation( "idle", true );
                } break;

                case( PlayerState.Running ):
                {
                    if( m_HasAxe == false && m_HasChainsaw == false )
                    {
                        m_SpriteParts.Add( m_SpriteSheets[ "run" ] );
                    }
                    else if( m_HasChainsaw == false )
                    {
                        m_SpriteParts.Add( m_SpriteSheets[ "axeRun" ] );
                    }
                    else
                    {
                        m_SpriteParts.Add( m_SpriteSheets[ "chainsawRun" ] );
                    }

                    ( m_SpriteParts[ 0 ] as SpriteSheet ).PlayAnimation( "run", true );
                } break;

                case( PlayerState.LightAttacking ):
                {
                    // Clearing the flag lets this attack activate the attack collider once.
                    m_HitAlreadyRegistered = false;

                    if( m_HasChainsaw == false )
                    {
                        // HandleInput flips the toggle before this runs, so the first light attack
                        // after Init uses sheet 1, the next uses sheet 2, and they alternate from
                        // there.
                        if( m_LightAttackToggle == true )
                            m_SpriteParts.Add( m_SpriteSheets[ "axeLightAttack1" ] );
                        else
                            m_SpriteParts.Add( m_SpriteSheets[ "axeLightAttack2" ] );
                    }
                    else
                    {
                        if( m_LightAttackToggle == true )
                            m_SpriteParts.Add( m_SpriteSheets[ "chainsawLightAttack1" ] );
                        else
                            m_SpriteParts.Add( m_SpriteSheets[ "chainsawLightAttack2" ] );
                    }

                    // The attack sheet takes the facing of the sheet that was showing before the
                    // switch.
                    if( wasFlipped == true )
                    {
                        m_SpriteParts[ 0 ].m_FlipX = true;
                        m_SpriteParts[ 0 ].m_Origin = new Vector2( 192, 346 );

                        ( m_Colliders[ 2 ] as LineCollider ).V1 = Position - new Vector2( -16, 96 );
                        ( m_Colliders[ 2 ] as LineCollider ).V2 = Position - new Vector2( 120, 96 );
                    }

                    ( m_SpriteParts[ 0 ] as SpriteSheet ).PlayAnimation( "lightAttack", true );

                } break;

                case( PlayerState.HeavyAttacking ):
                {
                    m_HitAlreadyRegistered = false;

                    if( m_HasChainsaw == false )
                    {
                        m_SpriteParts.Add( m_SpriteSheets[ "axeHeavyAttack" ] );
                    }
                    else
                    {
                        m_SpriteParts.Add( m_SpriteSheets[ "chainsawHeavyAttack" ] );
                    }

                    if( wasFlipped == true )
                    {
                        m_SpriteParts[ 0 ].m_FlipX = true;
                        m_SpriteParts[ 0 ].m_Origin = new Vector2( 192, 346 );

                        ( m_Colliders[ 2 ] as LineCollider ).V1 = Position - new Vector2( -16, 96 );
                        ( m_Colliders[ 2 ] as LineCollider ).V2 = Position - new Vector2( 120, 96 );
                    }

                    ( m_SpriteParts[ 0 ] as SpriteSheet ).PlayAnimation( "heavyAttack", true );

                    // A chainsaw heavy attack plays its own sound and stops the idle loop at once;
                    // Update starts the loop again when it finds the cue stopped.
                    if( HasChainsaw )
                    {
                        Audio.PlaySound( "chainAttack01" );

                        chainsawLoop.Stop( AudioStopOptions.Immediate );
                    }
                } break;

                case( PlayerState.PickupAxe ):
                {
                    // Resetting the phase starts the aura at half size, since (sin 0 + 1) / 2 =
                    // 0.5.
                    dazzleSine = 0;

                    m_SpriteParts.Add( m_SpriteSheets[ "pickupAxe" ] );

                    ( m_SpriteParts[ 0 ] as SpriteSheet ).PlayAnimation( "pickupAxe", true );

                    m_SpriteParts.Add( m_Dazzle );
                } break;

                case (PlayerState.PickupChainsaw):
                    {
                        dazzleSine = 0;

                        m_SpriteParts.Add(m_SpriteSheets["pickupChainsaw"]);

                        (m_SpriteParts[0] as SpriteSheet).PlayAnimation("pickupChainsaw", true);

                        // The chainsaw start sound and idle loop begin here; the axe's pickup
                        // sound is played in GiveItem instead.
                        Audio.PlaySound("chainStart");
                        chainsawLoop = Audio.PlaySound("chainsawIdle");

                        m_SpriteParts.Add(m_Dazzle);
                    }
                    break;


                // Records the death in Stats, then throws the chainsaw if it is held and the axe
                // otherwise, drawn after the dying sheet.
                case( PlayerState.Dead ):
                {
                    Stats.IncrementStat( "Deaths", 1 );
                    m_SpriteParts.Add( m_SpriteSheets[ "dying" ] );

                    ( m_SpriteParts[ 0 ] as SpriteSheet ).PlayAnimation( "dying", true );

                    if( HasChainsaw == true )
                    {
                        m_SpriteParts.Add( m_FlyingChainsaw );
                        m_FlyingChainsaw.Trigger();
                    }
                    else
                    {
                        m_SpriteParts.Add( m_FlyingAxe );
                        m_FlyingAxe.Trigger();
                    }

                } break;
            }

            // These three parts are appended in every state. The shadow's scale is reset to 1,
            // which undoes any pulse left over from Running.
            m_SpriteParts.Add( m_FootstepEmitter );
            m_SpriteParts.Add( m_Shadow );
            m_SpriteParts[ m_SpriteParts.Count - 1 ].m_Scale = Vector2.One;
            m_SpriteParts.Add( m_BloodEmitter );
        }

        /// <summary>
        /// Runs each state's per-update logic. Most cases keep the player near the camera and watch
        /// the current sheet's frame to time sounds, hits and the return to Idle, which they
        /// request through m_DesiredState.
        /// </summary>
        private void TickState( PlayerState state, GameTime gameTime )
        {
            switch( state )
            {
                case( PlayerState.Idle ):
                {
                    // The player is tested against −Camera.Position.X. On the right of it, outside
                    // the frustum with a −256 margin, or on the left, outside with a −128 margin,
                    // the player is stepped back by its current velocity and left with a velocity
                    // of 0.1 pointing away from that X. Running and both attack states repeat this
                    // check.
                    if( m_Position.X > -SceneManager.Camera.Position.X && !SceneManager.Camera.InFrustum( Position, new Vector2( -256, 0 ) ) || m_Position.X < -SceneManager.Camera.Position.X && !SceneManager.Camera.InFrustum( Position, new Vector2( -128, 0 ) ) )
                    {
                        m_Position -= m_Velocity;
                        m_Velocity = Vector2.Zero;

                        if( Position.X > -SceneManager.Camera.Position.X )
                        {
                            m_Velocity += new Vector2( 0.1f, 0 );
                        }
                        else
                        {
                            m_Velocity += new Vector2( -0.1f, 0 );
                        }
                    }
                } break;

                case( PlayerState.Running ):
                {
                    if( m_Position.X > -SceneManager.Camera.Position.X && !SceneManager.Camera.InFrustum( Position, new Vector2( -256, 0 ) ) || m_Position.X < -SceneManager.Camera.Position.X && !SceneManager.Camera.InFrustum( Position, new Vector2( -128, 0 ) ) )
                    {
                        m_Position -= m_Velocity;
                        m_Velocity = Vector2.Zero;

                        if( Position.X > -SceneManager.Camera.Position.X )
                        {
                            m_Velocity += new Vector2( 0.1f, 0 );
                        }
                        else
                        {
                            m_Velocity += new Vector2( -0.1f, 0 );
                        }
                    }

                    // Footsteps fall on sheet frames 2 and 7 of the ten-frame run.
                    if( ( ( m_SpriteParts[ 0 ] as SpriteSheet ).CurrentAnimation.CurrentFrameOnSheet == 2 || ( m_SpriteParts[ 0 ] as SpriteSheet ).CurrentAnimation.CurrentFrameOnSheet == 7 ) )
                    {
                        if( m_FootstepSoundPlayed == false )
                        {
                            m_FootstepSoundPlayed = true;

                            Audio.PlaySound( "footstep_dirt" );

                            // Dust aims opposite the velocity: Atan2 of the negated direction
                            // turns running right, (1, 0), into an angle of ±π, so the puffs go
                            // left.
                            var direction = m_Velocity;
                            direction.Normalize();
                            var angle = (float)Math.Atan2( -direction.Y, -direction.X );

                            m_FootstepEmitter.SetMotion( "puff", angle, 128, 0.5f, 0, 0.2f, 0, 0, 0.1f );
                            m_FootstepEmitter.Emit( "puff", false );
                        }
                    }
                    else
                    {
                        m_FootstepSoundPlayed = false;
                    }

                    // This gives two shadow pulses per 10-frame run cycle. pulse ranges 0 to 0.5, so
                    // the scale is 0.75 to 1.25. For example, frame 1 gives sin(0.4π) ≈ 0.951 →
                    // pulse ≈ 0.488 → scale ≈ 1.24.
                    var pulse = 0.5f * ( (float)Math.Sin( 4 * MathHelper.Pi * ( ( m_SpriteParts[ 0 ] as SpriteSheet ).CurrentAnimation.CurrentFrameIndex / 10.0f ) ) + 1 ) / 2;
                    // Index 2 is the shadow, given the order OnEnterState builds for Running.
                    m_SpriteParts[ 2 ].m_Scale = new Vector2( 0.75f + pulse );

                } break;

                case( PlayerState.LightAttacking ):
                {
                    if( m_Position.X > -SceneManager.Camera.Position.X && !SceneManager.Camera.InFrustum( Position, new Vector2( -256, 0 ) ) || m_Position.X < -SceneManager.Camera.Position.X && !SceneManager.Camera.InFrustum( Position, new Vector2( -128, 0 ) ) )
                    {
                        m_Position -= m_Velocity;
                        m_Velocity = Vector2.Zero;

                        if( Position.X > -SceneManager.Camera.Position.X )
                        {
                            m_Velocity += new Vector2( 0.1f, 0 );
                        }
                        else
                        {
                            m_Velocity += new Vector2( -0.1f, 0 );
                        }
                    }

                    // When the swing sheet stops, Idle is requested and the attack collider is
                    // switched off.
                    if( ( m_SpriteParts[ 0 ] as SpriteSheet ).CurrentState == AnimationState.Stopped )
                    {
                        m_DesiredState = PlayerState.Idle;
                        m_Colliders[ 2 ].Active = false;
                    }
                    else if( ( m_SpriteParts[ 0 ] as SpriteSheet ).CurrentAnimation.CurrentFrameIndex == 1 && m_HitAlreadyRegistered == false )
                    {
                        // At frame index 1 the hit registers once: a rumble event is queued and
                        // the attack collider is on for this single update. Every other update it
                        // is off.
                        RumbleManager.AddRumbleEvent(
                            "ATTACK",
                            new RumbleEvent(
                                0, 1,
                                0, 0,
                                0.01f,
                                PlayerIndex
                            )
                        );

                        m_Colliders[ 2 ].Active = true;
                        m_HitAlreadyRegistered = true;
                    }
                    else
                    {
                        m_Colliders[ 2 ].Active = false;
                    }

                    // The swing sound keys on sheet frame 1 and fires once per pass through it,
                    // chosen by weapon.
                    if( ( m_SpriteParts[ 0 ] as SpriteSheet ).CurrentAnimation.CurrentFrameOnSheet == 1 )
                    {
                        if( m_LightAttackPlayed == false )
                        {
                            m_LightAttackPlayed = true;

                            if( !HasChainsaw ) Audio.PlaySound( "whoosh" );
                            else Audio.PlaySound( "chainAttack02" );
                        }
                    }
                    else
                    {
                        m_LightAttackPlayed = false;
                    }

                } break;

                case( PlayerState.HeavyAttacking ):
                {
                    if( m_Position.X > -SceneManager.Camera.Position.X && !SceneManager.Camera.InFrustum( Position, new Vector2( -256, 0 ) ) || m_Position.X < -SceneManager.Camera.Position.X && !SceneManager.Camera.InFrustum( Position, new Vector2( -128, 0 ) ) )
                    {
                        m_Position -= m_Velocity;
                        m_Velocity = Vector2.Zero;

                        if( Position.X > -SceneManager.Camera.Position.X )
                        {
                            m_Velocity += new Vector2( 0.1f, 0 );
                        }
                        else
                        {
                            m_Velocity += new Vector2( -0.1f, 0 );
                        }
                    }

                    // Same pattern as the light attack, with the hit on frame index 5 of eight and
                    // a different rumble event.
                    if( ( m_SpriteParts[ 0 ] as SpriteSheet ).CurrentState == AnimationState.Stopped )
                    {
                        m_DesiredState = PlayerState.Idle;
                        m_Colliders[ 2 ].Active = false;
                    }
                    else if( ( m_SpriteParts[ 0 ] as SpriteSheet ).CurrentAnimation.CurrentFrameIndex == 5 && m_HitAlreadyRegistered == false )
                    {
                        m_Colliders[ 2 ].Active = true;
                        m_HitAlreadyRegistered = true;

                        RumbleManager.AddRumbleEvent(
                            "ATTACK",
                            new RumbleEvent(
                                1, 0,
                                0, 0,
                                0.075f,
                                PlayerIndex
                            )
                        );
                    }
                    else
                    {
                        m_Colliders[ 2 ].Active = false;
                    }

                    // Only the axe plays a swing sound here; the chainsaw's heavy attack sound was
                    // played on entering the state.
                    if( ( m_SpriteParts[ 0 ] as SpriteSheet ).CurrentAnimation.CurrentFrameOnSheet == 5 )
                    {
                        if( m_HeavyAttackPlayed == false )
                        {
                            m_HeavyAttackPlayed = true;

                            if( !HasChainsaw )
                            {
                                // NOTE: Chainsaw sound is possibly too spammy.
                                Audio.PlaySound( "whoosh" );
                            }
                        }
                    }
                    else
                    {
                        m_HeavyAttackPlayed = false;
                    }
                } break;

                case( PlayerState.PickupAxe ):
                {
                    // A pickup ends when its sheet stops, returning to Idle.
                    if( ( m_SpriteParts[ 0 ] as SpriteSheet ).CurrentState == AnimationState.Stopped )
                    {
                        m_DesiredState = PlayerState.Idle;
                    }

                    // The phase grows by 2 per second, so the aura's scale, (sin + 1) / 2, cycles
                    // between 0 and 1 every π seconds (about 3.14) while the aura turns by 0.03
                    // each update.
                    dazzleSine += (float)gameTime.ElapsedGameTime.TotalSeconds * 2;

                    m_Dazzle.m_Angle += 0.03f;
                    m_Dazzle.m_LayerAdjust = 0.01f;
                    m_Dazzle.m_Scale = new Vector2( (float)( Math.Sin( dazzleSine ) + 1 ) / 2 );
                } break;

                case( PlayerState.PickupChainsaw ):
                    {
                        if ((m_SpriteParts[0] as SpriteSheet).CurrentState == AnimationState.Stopped)
                        {
                            m_DesiredState = PlayerState.Idle;
                        }

                        dazzleSine += (float)gameTime.ElapsedGameTime.TotalSeconds * 2;

                        m_Dazzle.m_Angle += 0.03f;
                        m_Dazzle.m_LayerAdjust = 0.01f;
                        m_Dazzle.m_Scale = new Vector2((float)(Math.Sin(dazzleSine) + 1) / 2);
                    }
                    break;
            }
        }

        private void OnExitState( PlayerState state )
        {
            switch( state )
            {
                case( PlayerState.Idle ):
                {
                } break;

                case( PlayerState.Running ):
                {
                } break;

                case( PlayerState.LightAttacking ):
                {
                } break;

                case( PlayerState.HeavyAttacking ):
                {
                } break;

                case( PlayerState.PickupAxe ):
                {
                } break;

                case( PlayerState.PickupChainsaw ):
                {
                } break;

                case( PlayerState.Dead ):
                {
                } break;
            } 
        }

        /// <summary>
        /// Starts the red tint fade that Update runs down; a dead player does not flash. On the
        /// killing hit, Dead is only requested, not committed, so that hit still flashes.
        /// </summary>
        protected void DamageFlash()
        {
            if( m_CurrentState != PlayerState.Dead )
            {
                m_DamageFlashFade = 1;
                m_DamageFlashSpeed = 0.05f;
            }
        }

        public override void Destroy()
        {
            if( !m_Initialized )
                return;
        }

        /// <summary>
        /// Applies a hit. An auto-running player takes nothing. A player already dead, or with Dead
        /// requested, only bleeds: four drops and one decal, with no health change and no flash.
        /// Otherwise health drops, and at 0 or below either the revive is spent or the player dies.
        /// </summary>
        public void Damage( float amount )
        {
            if( m_AutoRunning )
                return;

            if( m_DesiredState == PlayerState.Dead || m_CurrentState == PlayerState.Dead )
            {
                for( int i = 0; i < 4; i++ )
                {
                    m_BloodEmitter.Emit( "drop", true );
                }

                var filename = "";

                switch( Globals.RandIntRange( 0, 5 ) )
                {
                    case 0:
                    {
                        filename = "Particles/splatter1";
                    } break;

                    case 1:
                    {
                        filename = "Particles/splatter2";
                    } break;

                    case 2:
                    {
                        filename = "Particles/splatter3";
                    } break;

                    case 3:
                    {
                        filename = "Particles/splatter4";
                    } break;

                    case 4:
                    {
                        filename = "Particles/splatter5";
                    } break;
                }

                // The decal goes 32 units above the feet on a layer 0.01 above the player's
                // adjusted layer, and only while TimeoutDecal.instanceCounter is below 100.
                if( TimeoutDecal.instanceCounter < 100 )
                {
                    var td = new TimeoutDecal( filename, 5, true );
                    td.Position = Position - new Vector2( 0, 32 );
                    td.NoParallax = true;
                    td.Layer = Layer + m_LayerAdjustment + 0.01f;
                    td.Init();

                    SceneManager.AddSceneObject( td );
                }
                return;
            }

            m_Health -= amount;

            if( m_Health <= 0 )
            {
                // A revive restores full health instead of killing: with healthBoost 20 the player
                // comes back at 120. The save's revive flag is cleared as well.
                if( hasRevive )
                {
                    Globals.CurrentSave.hasRevive = false;
                    hasRevive = false;
                    Health = 100 + healthBoost;
                }
                else
                {
                    // Health is clamped to 0 and Dead is requested. Update commits it, and from
                    // then on HandleInput ignores movement and attacks.
                    m_Health = 0;
                    m_DesiredState = PlayerState.Dead;

                    for( int i = 0; i < 4; i++ )
                    {
                        m_BloodEmitter.Emit( "drop", true );
                    }

                    var filename = "";

                    switch( Globals.RandIntRange( 0, 5 ) )
                    {
                        case 0:
                        {
                            filename = "Particles/splatter1";
                        } break;

                        case 1:
                        {
                            filename = "Particles/splatter2";
                        } break;

                        case 2:
                        {
                            filename = "Particles/splatter3";
                        } break;

                        case 3:
                        {
                            filename = "Particles/splatter4";
                        } break;

                        case 4:
                        {
                            filename = "Particles/splatter5";
                        } break;
                    }

                    if( TimeoutDecal.instanceCounter < 100 )
                    {
                        var td = new TimeoutDecal( filename, 5, true );
                        td.Position = Position - new Vector2( 0, 32 );
                        td.NoParallax = true;
                        td.Layer = Layer + m_LayerAdjustment + 0.01f;
                        td.Init();

                        SceneManager.AddSceneObject( td );
                    }
                }
            }

            // Both the revive path and the death path reach this flash.
            DamageFlash();
        }

        /// <summary>
        /// Applies an item the player touched. A weapon is taken only if not already owned, and
        /// other items only while NotHeld. Every accepted item ends with item.Pickup().
        /// </summary>
        public void GiveItem( Item item )
        {
            switch( item.Type )
            {
                case( ItemType.Axe ):
                {
                    // The axe's sound plays here; the chainsaw's sounds come from OnEnterState.
                    if( m_HasAxe == false )
                    {
                        Audio.PlaySound( "axeGet" );

                        // The pickup request replaces any pending one and blocks input until the
                        // pickup sheet stops.
                        m_DesiredState = PlayerState.PickupAxe;
                        m_HasAxe = true;
                        item.Pickup();
                    }
                } break;

                case( ItemType.Chainsaw ):
                {
                    if( m_HasChainsaw == false )
                    {
                        m_DesiredState = PlayerState.PickupChainsaw;
                        m_HasChainsaw = true;
                        item.Pickup();
                    }
                } break;

                case( ItemType.BearTrap ):
                {
                    if( item.State == ItemState.NotHeld )
                    {
                        Damage( 10 );

                        // After 10 damage, the player is knocked back along the direction from the
                        // trap to the player, with strength VelocityLimit (16).
                        var v = this.Position - item.Position;
                        v.Normalize();
                        this.m_Velocity += v * m_VelocityLimit;

                        item.Pickup();
                    }
                } break;

                case( ItemType.Bacon ):
                {
                    if( item.State == ItemState.NotHeld )
                    {
                        // Bacon grants a revive. Bacon, Beer and Syrup each also add one to the
                        // save's level counter.
                        hasRevive = true;
                        Globals.CurrentSave.hasRevive = HasRevive;
                        Globals.CurrentSave.level = Globals.CurrentSave.level + 1;
                        item.Pickup();
                    }
                } break;

                case( ItemType.Beer ):
                {
                    if( item.State == ItemState.NotHeld )
                    {
                        // Each Beer raises full health by 10 and refills to it, so a second Beer
                        // sets health to 120.
                        healthBoost += 10;
                        Health = 100 + healthBoost;
                        Globals.CurrentSave.healthBoost = HealthBoost;
                        Globals.CurrentSave.level = Globals.CurrentSave.level + 1;
                        item.Pickup();
                    }
                } break;

                case( ItemType.Syrup ):
                {
                    if( item.State == ItemState.NotHeld )
                    {
                        // Syrup raises both axis rates by 10, because HandleInput and auto-run add
                        // speedBoost to their push.
                        speedBoost += 10;
                        Globals.CurrentSave.speedBoost = SpeedBoost;
                        Globals.CurrentSave.level++;
                        item.Pickup();
                    }
                } break;
            }
        }

        public void OnLevelEnd()
        {
        }

        /// <summary>
        /// After this call, Update requests Running and pushes right every frame, and Damage
        /// ignores hits.
        /// </summary>
        public void StartAutoRun()
        {
            m_AutoRunning = true;
        }
    }
}
