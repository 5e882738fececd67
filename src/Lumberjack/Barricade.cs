/*
 * A breakable barrier that moves through three damage stages as it is hit, sprays wood chips and
 * dust on every hit, and gives up its blocking line at the last stage. Init builds all sprites,
 * both emitters and the collider. Load dereferences those emitters, so it must run after Init; it
 * then trims the drawn list to the undamaged sprite. Update keeps the line collider on Position,
 * and Hit advances m_DamageState and rebuilds m_SpriteParts for the new stage.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Lumberjack
{
    public class Barricade : Breakable
    {
        /// <summary>
        /// Counts hits strong enough to count: 0 is undamaged, and 2 is the final stage with its
        /// own pair of sprites.
        /// </summary>
        int m_DamageState;
        SpritePart m_Damage01;
        SpritePart m_Damage02;
        SpritePart m_Damage03A;
        SpritePart m_Damage03B;

        Emitter m_WoodEmitter;
        Emitter m_DustEmitter;

        public Barricade()
            :
            base()
        {
        }

        public override bool Init()
        {
            base.Init();

            m_Type = BreakableType.Barricade;
            m_NoParallax = true;

            m_Damage01 = new SpritePart("Objects/lightbarrier_1");
            m_Damage01.m_Origin = new Vector2(276.0f, 360.0f);

            m_Damage02 = new SpritePart("Objects/lightbarrier_2");
            m_Damage02.m_Origin = new Vector2(276.0f, 360.0f);

            m_Damage03A = new SpritePart("Objects/lightbarrier_3a");
            m_Damage03A.m_Origin = new Vector2(276.0f, 360.0f);

            m_Damage03B = new SpritePart("Objects/lightbarrier_3b");
            m_Damage03B.m_Origin = new Vector2(276.0f, 360.0f);
            // Only the second final-stage piece gets a layer adjustment of its own; the other
            // three share the parent's layer.
            m_Damage03B.m_LayerAdjust = -0.075f;

            m_WoodEmitter = new Emitter(new string[] { "Particles/wood1", "Particles/wood2", "Particles/wood3", "Particles/wood4", "Particles/wood5", "Particles/wood6", "Particles/wood7" }, false, 33, 43, false);
            m_WoodEmitter.NewType("hit", new int[] { 0 }, false);
            m_WoodEmitter.SetAlpha("hit", 1.0f, 0.0f);
            m_WoodEmitter.SetColor("hit", Color.White, Color.White);
            m_WoodEmitter.SetMotion("hit", -(float)Math.PI * 0.5f, 512.0f, 1.0f, 0.0f, (float)Math.PI * 0.25f, 0.0f, 0.0f, 0.100f);
            m_WoodEmitter.SetGravity("hit", new Vector2(0.0f, 15.0f));
            // Both emitters use the same offset, so chips and dust start from the same point
            // relative to the barrier.
            m_WoodEmitter.m_Offset = new Vector2(-140.0f, -210.0f);

            m_DustEmitter = new Emitter(new string[] { "Particles/dust1", "Particles/dust2" }, false, 256, 256, false);
            m_DustEmitter.NewType("dust", new int[] { 0 }, false);
            m_DustEmitter.SetAlpha("dust", 0.5f, 0.0f);
            m_DustEmitter.SetColor("dust", Color.White, Color.White);
            m_DustEmitter.SetMotion("dust", 0.0f, 128.0f, 1.0f, 0.0f, (float)Math.PI * 2.0f, 0.0f, 0.0f, 0.100f);
            m_DustEmitter.m_Offset = new Vector2(-140.0f, -210.0f);

            // All four stages go into the list here; Load replaces the list with the first stage
            // alone.
            m_SpriteParts.Add(m_Damage01);
            m_SpriteParts.Add(m_Damage02);
            m_SpriteParts.Add(m_Damage03A);
            m_SpriteParts.Add(m_Damage03B);

            // One diagonal blocking line, 69,26 and 276,261 units back from Position; Update
            // reaches it as m_Colliders[0], so it must stay first.
            LineCollider collider = new LineCollider();
            collider.V1 = Position - new Vector2(69.0f, 26.0f);
            collider.V2 = Position - new Vector2(276.0f, 261.0f);
            m_Colliders.Add(collider);

            m_DamageState = 0;

            return true;
        }

        public override void Load(ContentManager contentManager)
        {
            base.Load(contentManager);

            m_WoodEmitter.Load(contentManager);
            m_DustEmitter.Load(contentManager);

            // Clearing after base.Load leaves only the undamaged sprite drawn. The emitters are
            // loaded directly above because they are not in m_SpriteParts at this point.
            m_SpriteParts.Clear();
            m_SpriteParts.Add(m_Damage01);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            (m_Colliders[0] as LineCollider).V1 = Position - new Vector2(69.0f, 26.0f);
            (m_Colliders[0] as LineCollider).V2 = Position - new Vector2(276.0f, 261.0f);
        }

        public override void Hit(float damage)
        {
            base.Hit(damage);

            // Weaker hits still play the sound and spray particles but leave the stage unchanged.
            if (damage >= Player.m_AxeLightDamage)
            {
                m_DamageState++;
            }

            Audio.PlaySound("hit_wood");

            // Each case rebuilds the list from scratch, so the emitters are drawn from the first
            // hit on. Two qualifying hits go 0 to 1 (second sprite), then 1 to 2 (broken pieces).
            // Once m_DamageState passes 2, no case matches and the final-stage list stays as it
            // is.
            switch (m_DamageState)
            {
                case 0:
                    m_SpriteParts.Clear();
                    m_SpriteParts.Add(m_Damage01);
                    m_SpriteParts.Add(m_WoodEmitter);
                    m_SpriteParts.Add(m_DustEmitter);
                    break;

                case 1:
                    m_SpriteParts.Clear();
                    m_SpriteParts.Add(m_Damage02);
                    m_SpriteParts.Add(m_WoodEmitter);
                    m_SpriteParts.Add(m_DustEmitter);
                    break;

                case 2:
                    m_SpriteParts.Clear();
                    m_SpriteParts.Add(m_Damage03A);
                    m_SpriteParts.Add(m_WoodEmitter);
                    m_SpriteParts.Add(m_DustEmitter);
                    m_SpriteParts.Add(m_Damage03B);

                    // Every collider is flagged for removal, so the blocking line goes away once
                    // the barrier breaks.
                    foreach (Collider collider in m_Colliders)
                    {
                        collider.ToBeRemoved = true;
                    }
                    break;
            }

            // Four chips and four dust puffs are emitted on every hit, whether it qualifies or
            // not.
            for (int i = 0; i < 4; i++)
            {
                m_WoodEmitter.Emit("hit", false);
                m_DustEmitter.Emit("dust", false);
            }
        }
    }
}
