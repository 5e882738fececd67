/*
 * Implements a breakable barrel that waits until the camera comes near, then moves left while
 * spinning its cap sprite, and is removed once it has left a wider view check. A sensor line
 * collider follows it each frame. When hit, it plays a sound, flags its colliders for removal,
 * swaps its two sprites for a dust emitter and a debris emitter, and fires bursts from both.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Lumberjack
{
    public class RollingLog : Breakable
    {
        // members ------------------------------------------
        bool m_Triggered;
        Emitter m_DustEmitter;
        Emitter m_PartsEmitter;

        float m_RollingSpeed;

        // construct ----------------------------------------------

        public override bool Init()
        {
            base.Init();

            m_Type = BreakableType.RollingLog;

            m_Triggered = false;

            m_NoParallax = true;

            SpritePart sp;

            // The body is index 0 and the cap is index 1; Update spins index 1, so these two must
            // be added before anything else.
            sp = new SpritePart("Objects/barrel_body"); // 0
            sp.m_Origin = new Vector2(89, 132);
            m_SpriteParts.Add(sp);
            
            sp = new SpritePart("Objects/barrel_cap");
            sp.m_Offset = new Vector2(0, -48);
            sp.m_Origin = new Vector2(91, 84);
            // Nudges the cap's layer slightly away from the body's, so their draw order is fixed.
            sp.m_LayerAdjust -= 0.001f;
            m_SpriteParts.Add(sp);

            // dust
            Emitter e;

            e = new Emitter(new string[] { "Particles/dust1", "Particles/dust2" }, false, 256, 256, false);
            e.NewType("dust", new int[] { 0 });

            e.SetAlpha("dust", 0.5f, 0);
            e.SetColor("dust", Color.White, Color.White);
            e.SetMotion("dust", 0, 128f, 1f, 0, MathHelper.TwoPi, 0, 0, 0.1f);

            e.m_Offset = new Vector2(-140, -210);

            m_DustEmitter = e;

            // parts
            e = new Emitter(new string[] {
            "Particles/barrel1", "Particles/barrel2", "Particles/barrel2", "Particles/barrel3", "Particles/barrel3", "Particles/barrel4", "Particles/barrel4",
            "Particles/barrel5", "Particles/barrel6", "Particles/barrel7", "Particles/barrel7"}, true, 113, 113, false);
            e.NewType("barrel", new int[] { 0 }, false);

            e.SetAlpha("barrel", 1.0f, 1.0f);
            e.SetColor("barrel", Color.White, Color.White);
            e.SetMotion("barrel", -MathHelper.PiOver2, 1600f, 2.0f, 0, MathHelper.PiOver4, 0, 0, 0.1f);

            e.SetGravity("barrel", new Vector2(0, 16));
            e.m_Offset = new Vector2(0, 0);
            
            m_PartsEmitter = e;


            // The emitters go after the sprites so that indices 0 and 1 stay the body and cap, and
            // so that Hit can keep the emitters on their own when it clears the list.
            m_SpriteParts.Add(m_DustEmitter);
            m_SpriteParts.Add(m_PartsEmitter);

            // blocking collider
            LineCollider l = new LineCollider();
            // The line runs from 96 left and 96 above Position down to Position and is tagged as a
            // sensor.
            l.V1 = Position - new Vector2 (96, 96);
            l.V2 = Position;
            l.GroupID = CollisionGroup.SENSOR;
            m_Colliders.Add(l);

            // Serves both as the cap's spin rate in radians per second and as the leftward speed
            // set in Trigger.
            m_RollingSpeed = 8.0f;

            return true;
        }

        public override void Load(ContentManager contentManager)
        {
            base.Load(contentManager);
            m_PartsEmitter.Load(contentManager);
            m_DustEmitter.Load(contentManager);
        }
        #region update / draw

             
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!m_Initialized || ToBeRemoved)
                return;

            if (m_Triggered == true)
            {
                // The cap turns by minus speed times frame time and is then wrapped back into 0 to
                // 2π; e.g. angle 0.1 over 1/60 s gives 0.1 - 0.133 = -0.033, and adding 6.283
                // gives 6.250.
                m_SpriteParts[1].m_Angle += 0.0f - m_RollingSpeed *
                    (float)gameTime.ElapsedGameTime.TotalSeconds;

                while (m_SpriteParts[1].m_Angle < 0)
                    m_SpriteParts[1].m_Angle += (float)Math.PI * 2;
            }
            else if (SceneManager.Camera.InFrustum(Position, 128))
            {
                // Triggering happens once, when the camera check with 128 succeeds; after that
                // only the spin branch runs.
                Trigger();
            }

            (m_Colliders[0] as LineCollider).V1 = Position - new Vector2(96, 96);
            (m_Colliders[0] as LineCollider).V2 = Position;

            // Only a triggered barrel can be removed, and only when the wider 512 camera check
            // fails.
            if (m_Triggered == true && SceneManager.Camera.InFrustum(Position, 512) == false)
            {
                ToBeRemoved = true;
            }
        }

        public override void Hit(float damage)
        {
            base.Hit(damage);

            Audio.PlaySound("hit_wood");

            // After Destroy, every collider is flagged for removal, so the barrel stops blocking
            // or sensing.
            Destroy();
            
            // remove all colliders
            for (int a = 0; a < m_Colliders.Count; a++)
            {
                m_Colliders[a].ToBeRemoved = true;
            }

            // disable sprites (no drawing)
            m_SpriteParts.Clear();
            // Only the emitters remain in the sprite list, so the body and cap vanish while the
            // particles keep drawing.
            m_SpriteParts.Add(m_DustEmitter);
            m_SpriteParts.Add(m_PartsEmitter);

            // blast things
            for (int a = 0; a < 4; a++)
            {
                // Four dust and seven debris particles are emitted in the same frame.
                m_DustEmitter.Emit("dust");
            }

            for (int a = 0; a < 7; a++)
            {

                m_PartsEmitter.Emit("barrel");
            }
        }

        #endregion
        

        public void Trigger()
        {
            m_Triggered = true;
            // A negative X velocity sends the barrel left.
            m_Velocity.X = -m_RollingSpeed;
        }
    }
}
