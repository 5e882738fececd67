/*
 * Builds a breakable barrier that shows one of three damage stages, each stage a sprite anchored
 * at the same origin, and throws wood chips and dust whenever it is hit. Init creates the stage
 * sprites, two particle emitters and a line collider. Load loads the emitters and leaves only the
 * undamaged sprite in the draw list. Update keeps the collider attached to the current position.
 * Hit advances the stage on heavy blows, swaps the visible sprite set and emits particles, and at
 * the last stage flags the colliders for removal so the barrier stops blocking.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Lumberjack
{
    public class FallenTree : Breakable
    {
        /// <summary>
        /// Counts heavy hits: 0 is undamaged, 1 cracked, 2 broken. Only 0 to 2 match a case in Hit,
        /// so further heavy hits push it past 2 and leave the broken sprite set in place.
        /// </summary>
        private int m_DamageState;

        private SpritePart m_Damage01;
        private SpritePart m_Damage02;
        private SpritePart m_Damage03A;
        private SpritePart m_Damage03B;

        private Emitter m_WoodEmitter;
        private Emitter m_DustEmitter;
        public FallenTree()
        {
        }

        public override bool Init()
        {
            base.Init();


            m_Type = BreakableType.FallenTree;
            // With this set, SpritePart.Draw and Emitter.Draw skip the camera parallax offset, so
            // the barrier and its particles stay fixed to its world position.
            m_NoParallax = true;
            m_Damage01 = new SpritePart("Objects/heavybarrier_1");
            m_Damage01.m_Origin = new Vector2(324.0f, 315.0f);

            m_Damage02 = new SpritePart("Objects/heavybarrier_2");
            m_Damage02.m_Origin = new Vector2(324.0f, 315.0f);

            m_Damage03A = new SpritePart("Objects/heavybarrier_3a");
            m_Damage03A.m_Origin = new Vector2(324.0f, 315.0f);

            m_Damage03B = new SpritePart("Objects/heavybarrier_3b");
            m_Damage03B.m_Origin = new Vector2(324.0f, 315.0f);
            // Draw maps layers with (x + 1) / 2, so this -0.075 puts the second broken piece
            // 0.0375 below piece 3A in final layer depth.
            m_Damage03B.m_LayerAdjust = -0.075f;

            // Seven chip textures picked at random per particle, not in sequence; the 33 by 43
            // frame gives every chip an origin of (16.5, 21.5).
            Emitter woodEmitter = new Emitter(new string[] { 
                "Particles/wood1", 
                "Particles/wood2", 
                "Particles/wood3", 
                "Particles/wood4", 
                "Particles/wood5", 
                "Particles/wood6", 
                "Particles/wood7", 
            }, false, 33, 43, false);
            woodEmitter.NewType("hit", new int[1], false);
            woodEmitter.SetAlpha("hit", 1.0f, 0.0f);
            woodEmitter.SetColor("hit", Color.White, Color.White);
            // -π/2 points straight up because screen Y grows downward; chips spread ±π/4 around it
            // and cover 512 units over 1 second, a start speed of 512 units/s, with spin varying
            // up to ±0.1 radians per update.
            woodEmitter.SetMotion("hit", -(float)Math.PI * 0.5f, 512.0f, 1.0f, 0.0f, (float)Math.PI * 0.25f, 0.0f, 0.0f, 0.1f);
            // Added to velocity on every Emitter.Update call, so chips slow on the way up and then
            // fall.
            woodEmitter.SetGravity("hit", new Vector2(0.0f, 15.0f));
            // Shifts the emission point from the tree position; the dust emitter uses the same
            // offset so both bursts come from one spot.
            woodEmitter.m_Offset = new Vector2(-203.0f, -173.0f);
            
            m_WoodEmitter = woodEmitter;

            Emitter dustEmitter = new Emitter(new string[] { 
                "Particles/dust1",
                "Particles/dust2",
            }, false, 256, 256, false);
            dustEmitter.NewType("dust", new int[1], false);
            dustEmitter.SetAlpha("dust", 0.5f, 0.0f);
            dustEmitter.SetColor("dust", Color.White, Color.White);
            // An angle range of 2π lets dust drift in any direction at 128 units/s, starting at
            // half alpha and fading to zero.
            dustEmitter.SetMotion("dust", 0.0f, 128.0f, 1.0f, 0.0f, (float)Math.PI * 2.0f, 0.0f, 0.0f, 0.1f);
            dustEmitter.m_Offset = new Vector2(-203.0f, -173.0f);

            m_DustEmitter = dustEmitter;

            // All four stages are listed before Load runs; Load keeps only the undamaged one after
            // base.Load has seen them.
            m_SpriteParts.Add(m_Damage01);
            m_SpriteParts.Add(m_Damage02);   
            m_SpriteParts.Add(m_Damage03A);
            m_SpriteParts.Add(m_Damage03B);


            LineCollider collider;
            collider = new LineCollider();
            collider.V1 = Position - new Vector2(160.0f, 15.0f);
            // The collider line runs between two offsets from Position; Update recomputes both
            // from the same numbers, so edit them in both places.
            collider.V2 = Position - new Vector2(324.0f, 258.0f);
            m_Colliders.Add(collider);

            m_DamageState = 0;

            return true;
        }

        public override void Load(ContentManager contentManager)
        {
            base.Load(contentManager);
            m_WoodEmitter.Load(contentManager);
            m_DustEmitter.Load(contentManager);
            // The emitters are left out of the draw list until the first hit adds them.
            m_SpriteParts.Clear();
            m_SpriteParts.Add(m_Damage01);
        }

        public override void Update(GameTime gameTime)
        {
            // Moves the collider with Position each frame; this relies on the collider added in
            // Init being at index 0.
            base.Update(gameTime);
            (m_Colliders[0] as LineCollider).V1 = Position - new Vector2(160.0f, 15.0f);
            (m_Colliders[0] as LineCollider).V2 = Position - new Vector2(324.0f, 258.0f);
        }
        public override void Hit(float damage)
        {
            base.Hit(damage);
            // Lighter hits still play the sound and spawn particles but keep the current stage.
            if (damage >= Player.m_AxeHeavyDamage)
            {
                m_DamageState++;
            }

            Audio.PlaySound("hit_wood");
            // Each case rebuilds the draw list as stage sprite first, then the emitters; the
            // broken stage adds 3B after the emitters.
            switch (m_DamageState)
            {
                case 0:
                {
                    m_SpriteParts.Clear();
                    m_SpriteParts.Add(m_Damage01);
                    m_SpriteParts.Add(m_WoodEmitter);
                    m_SpriteParts.Add(m_DustEmitter);
                } break;

                case 1:
                {
                    m_SpriteParts.Clear();
                    m_SpriteParts.Add(m_Damage02);
                    m_SpriteParts.Add(m_WoodEmitter);
                    m_SpriteParts.Add(m_DustEmitter);
                } break;

                case 2:
                {
                    m_SpriteParts.Clear();
                    m_SpriteParts.Add(m_Damage03A);
                    m_SpriteParts.Add(m_WoodEmitter);
                    m_SpriteParts.Add(m_DustEmitter);
                    m_SpriteParts.Add(m_Damage03B);

                    foreach (Collider col in m_Colliders)
                    {
                        // Flags every collider, including the line from Init, so the broken
                        // barrier no longer blocks.
                        col.ToBeRemoved = true;
                    }
                } break;
            }

            // Four chips and four dust puffs per hit, though Emitter.Emit returns early once the
            // shared particle count passes 250.
            for (int i = 0; i < 4; ++i)
            {
                m_WoodEmitter.Emit("hit", false);
                m_DustEmitter.Emit("dust", false);
            }
        }
    }
}
