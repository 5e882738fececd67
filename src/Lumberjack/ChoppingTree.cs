/*
 * Defines a stationary practice tree that shakes, plays a wood sound and sprays wood chips and
 * dust whenever Hit is called. Init fixes the sprite part order: tree image at index 0, chip
 * emitter at index 1 and dust emitter at index 2. Hit reaches the emitters by those indices, so
 * reordering Init breaks it. Update keeps the single circle collider at a fixed offset from
 * Position.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Lumberjack
{
    public class ChoppingTree : Breakable
    {
        public ChoppingTree() { }

        public override bool Init()
        {
            base.Init();

            m_Type = BreakableType.ChoppingTree;
            m_NoParallax = true;

            SpritePart idle = new SpritePart("Objects/practice_tree");
            idle.m_Origin = new Vector2(201.5f, 590.0f);
            // The tree image is added first, which makes it index 0 and puts the emitters at
            // indices 1 and 2.
            m_SpriteParts.Add(idle);

            Emitter woodParticles = new Emitter(new string[] { "Particles/wood1",
                                                               "Particles/wood2", 
                                                               "Particles/wood3",
                                                               "Particles/wood4", 
                                                               "Particles/wood5",
                                                               "Particles/wood6",
                                                               "Particles/wood7" },
                                                               false, 33, 43, false);
            woodParticles.NewType("hit", new int[] { 1 }, false);
            woodParticles.SetAlpha("hit", 1.0f, 0.0f);
            woodParticles.SetColor("hit", Color.White, Color.White);
            woodParticles.SetMotion("hit",
                                    -MathHelper.PiOver2, 512.0f, 1.0f, 
                                    0.0f, MathHelper.PiOver4,
                                    0.0f, 0.0f, 0.1f);
            // Positive Y pulls chips downward in screen coordinates, so they arc back down after
            // launch.
            woodParticles.SetGravity("hit", new Vector2(0.0f, 15.0f));
            // Both emitters use this offset, so chips and dust start from the same point, 47 right
            // of and 222 above Position.
            woodParticles.m_Offset = new Vector2(47.0f, -222.0f);
            woodParticles.m_LayerAdjust = -0.001f;
            m_SpriteParts.Add(woodParticles);

            // The dust motion uses a full TwoPi spread, while the chips use PiOver4, so dust
            // scatters in every direction and chips stay in a narrow fan.
            Emitter dustParticles = new Emitter(new string[] { "Particles/dust1", "Particles/dust2" }, false, 256, 256, false);
            dustParticles.NewType("dust", new int[] { 1 }, false);
            dustParticles.SetAlpha("dust", 0.5f, 0.0f);
            dustParticles.SetColor("dust", Color.White, Color.White);
            dustParticles.SetMotion("dust",
                                    0.0f, 128.0f, 1.0f, 0.0f, MathHelper.TwoPi, 
                                    0.0f, 0.0f, 0.1f);
            dustParticles.m_Offset = new Vector2(47.0f, -222.0f);
            m_SpriteParts.Add(dustParticles);

            CircleCollider cc = new CircleCollider();
            // The circle has radius 108 and its center sits 140 above Position, so its lowest
            // point is 32 above Position.
            cc.Radius = 108.0f;
            cc.Center = this.Position - new Vector2(0.0f, 140.0f);
            m_Colliders.Add(cc);

            return true;
        }

        /// <summary>
        /// Recentres the collider after base.Update so it keeps the same 140 offset if Position
        /// changed.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            (m_Colliders[0] as CircleCollider).Center = this.Position - new Vector2(0.0f, 140.0f);
        }

        public override void Hit(float damage)
        {
            // base.Hit starts the shake; the damage value is passed on but not used here.
            base.Hit(damage);

            Audio.PlaySound("hit_wood");

            // Each hit emits four chips and four dust particles. The casts rely on the emitter
            // indices set in Init.
            for (int i = 0; i < 4; ++i)
            {
                (m_SpriteParts[1] as Emitter).Emit("hit", false);
                (m_SpriteParts[2] as Emitter).Emit("dust", false);
            }
        }
    }
}
