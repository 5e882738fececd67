/*
 * Provides the drawable pieces that scene objects are built from, plus a gamepad rumble envelope.
 * SpritePart draws one texture relative to a parent SceneObject, combining the parent's position,
 * angle, scale and layer with its own offsets and mapping the layer into the 0 to 1 depth range
 * that SpriteBatch uses. Emitter is a SpritePart that keeps named particle types and spawns,
 * moves, fades and removes particles, counting them in one static counter shared by every emitter.
 * Its Draw records the parent position that Emit and Update later use for ground height.
 * RumbleEvent steps left and right motor levels through wait, fade-in, sustain, fade-out and dead
 * states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;



namespace Lumberjack
{
    /// <summary>
    /// The XmlInclude attributes let XmlSerializer write and read Emitter and SpriteSheet instances
    /// where a SpritePart is declared.
    /// </summary>
    [XmlInclude(typeof(SpriteSheet))]
    [XmlInclude(typeof(Emitter))]
    public class SpritePart
    {
        /// <summary>
        /// Excluded from serialization; Load rebuilds it from m_TextureName.
        /// </summary>
        [XmlIgnore]
        public Texture2D m_Texture;
        public string m_TextureName;
        public Vector2 m_Offset;
        public Vector2 m_Origin;
        public Vector2 m_Scale;
        public float m_Angle;
        public Color m_Tint;
        /// <summary>
        /// A zero width or height means draw the whole texture, which is what both constructors
        /// set.
        /// </summary>
        public Rectangle m_Source;
        public bool m_FlipX;
        public bool m_FlipY;
        public float m_LayerAdjust;

        public SpritePart(string textureName)
        {
            m_TextureName = textureName;
            m_Scale = Vector2.One;
            m_Tint = Color.White;
            m_Source = new Rectangle(0, 0, 0, 0);
            m_FlipX = false;
            m_FlipY = false;
        }
        public SpritePart()
        {
            m_TextureName = "";
            m_Scale = Vector2.One;
            m_Tint = Color.White;
            m_Source = new Rectangle(0, 0, 0, 0);
            m_FlipX = false;
            m_FlipY = false;
        }

        public virtual void Update(GameTime gameTime)
        {
        }
        public virtual void Draw(SceneObject parent, SpriteBatch spriteBatch)
        {
            SpriteEffects effects;
            // Both flags may be set; the flags are OR-ed so the sprite is then mirrored on both
            // axes.
            effects = (m_FlipX ? SpriteEffects.FlipHorizontally : SpriteEffects.None) | (m_FlipY ? SpriteEffects.FlipVertically : SpriteEffects.None);
            Vector2 layerOffset;
            layerOffset = Vector2.Zero;
            if (!parent.NoParallax)
            {
                // Parallax applies only outside layers 0 to 0.1; objects in that band move exactly
                // with the world.
                if (parent.Layer < 0.0f || parent.Layer > 0.1f)
                {
                    layerOffset = parent.SceneManager.Camera.GetParallaxOffset(parent.Position, parent.Layer);
                }
            }

            // calculate layer
            float calculatedLayer;
            calculatedLayer = parent.Layer + m_LayerAdjust;
            if (parent.UseLayerAdjustment)
            {
                calculatedLayer += parent.LayerAdjustment;
            }
            // Maps a layer in -1..1 onto SpriteBatch's 0..1 depth; for example layer 0.2 with
            // m_LayerAdjust -0.075 gives 0.125, then (0.125 + 1) / 2 = 0.5625.
            calculatedLayer = (calculatedLayer + 1.0f) / 2.0f;

            if (m_Source.Width == 0 || m_Source.Height == 0)
            {
                // The tint is rebuilt from RGB and scaled by A / 255, giving premultiplied alpha;
                // A = 128 scales every channel by about 0.5.
                spriteBatch.Draw(m_Texture, parent.Position + m_Offset + layerOffset, null,
                new Color(m_Tint.R, m_Tint.G, m_Tint.B) * (m_Tint.A / 255.0f),
                parent.Angle + m_Angle, m_Origin, parent.Scale * m_Scale, effects, calculatedLayer);
            }
            else
            {
                spriteBatch.Draw(m_Texture, parent.Position + m_Offset + layerOffset, m_Source,
                    new Color(m_Tint.R, m_Tint.G, m_Tint.B) * (m_Tint.A / 255.0f),
                    parent.Angle + m_Angle, m_Origin, parent.Scale * m_Scale, effects,
                    calculatedLayer);
            }

        }

        public virtual bool Load(ContentManager contentManager)
        {
            if (m_TextureName != string.Empty)
            {
                // Content paths get the "Textures/" prefix, so names are stored without it; an
                // empty name leaves m_Texture unset.
                m_Texture = contentManager.Load<Texture2D>("Textures/" + m_TextureName);
            }
            return true;
        }

        public virtual bool Unload()
        {
            if (m_Texture != null)
            {
                if (!m_Texture.IsDisposed)
                {
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Particle positions are relative to the parent, so particles follow a moving parent;
    /// ParticleType and Particle are reference types, as the element assignments below require, so
    /// every particle shares its type object and later Set calls reach live particles.
    /// </summary>
    public class Emitter : SpritePart
    {
        private List<ParticleType> m_ParticleTypes;
        public List<Particle> m_Particles;
        private List<Texture2D> m_ParticleTextures;
        private String[] m_ParticleTextureNames;
        private int m_FrameWidth;
        private int m_FrameHeight;
        private bool m_CollideGround;
        /// <summary>
        /// Written only by Draw, so Emit and ground collision use the parent position from the most
        /// recent Draw, or zero before any Draw.
        /// </summary>
        private Vector2 m_LastParentPosition;

        private bool m_Sequential;
        private int m_SequenceCounter;

        public Emitter(String[] textureNames, bool sequential, int frameWidth, int frameHeight, bool collideGround = false)
            : base(string.Empty)
        {
            m_Sequential = sequential;
            m_SequenceCounter = 0;

            m_FrameWidth = frameWidth;
            m_FrameHeight = frameHeight;
            m_ParticleTypes = new List<ParticleType>();
            m_Particles = new List<Particle>();
            // Every particle texture pivots on the center of one frame size, for example (16.5,
            // 21.5) for 33 by 43.
            m_Origin = new Vector2(frameWidth, frameHeight) * 0.5f;
            m_ParticleTextureNames = textureNames;
            m_ParticleTextures = new List<Texture2D>();
            m_CollideGround = collideGround;
        }

        /// <summary>
        /// This parameterless constructor starts with no particle textures.
        /// </summary>
        public Emitter()
            : base("") 
        {
            m_FrameWidth = 0;
            m_FrameHeight = 0;
            m_ParticleTypes = new List<ParticleType>();
            m_Particles = new List<Particle>();
            m_Origin = new Vector2(0.0f, 0.0f);
            m_ParticleTextureNames = new String[0];
            m_ParticleTextures = new List<Texture2D>();
            m_Sequential = false;
            m_SequenceCounter = 0;
        }

        public override bool Load(ContentManager contentManager)
        {
            foreach (String name in m_ParticleTextureNames)
            {
                if (name != string.Empty)
                {
                    // Empty names are skipped, so the texture indices a particle stores follow the
                    // order of the names that remain.
                    m_ParticleTextures.Add(contentManager.Load<Texture2D>("Textures/" + name));
                }
            }
            return true;
        }

        public override void Update(GameTime gameTime)
        {
                for (int i = 0; i < m_Particles.Count; ++i)
                {
                    if (m_Particles[i].delay > 0.0f)
                    {
                        m_Particles[i].delay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                        // Once the delay runs out the particle moves in that same update, with its
                        // lifetime starting only then.
                        if (m_Particles[i].delay > 0.0f)
                        {
                            continue;
                        }
                    }
                    ParticleType pt = m_Particles[i].controller;
                    m_Particles[i].timer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    m_Particles[i].color.R = (Byte)MathHelper.Lerp(pt.startColor.R, pt.endColor.R, m_Particles[i].timer / m_Particles[i].duration);
                    m_Particles[i].color.G = (Byte)MathHelper.Lerp(pt.startColor.G, pt.endColor.G, m_Particles[i].timer / m_Particles[i].duration);
                    m_Particles[i].color.B = (Byte)MathHelper.Lerp(pt.startColor.B, pt.endColor.B, m_Particles[i].timer / m_Particles[i].duration);
                    // Alpha types hold 0 to 1 and are scaled to a byte here; t is timer /
                    // duration, so 1 to 0 over a 1 second life gives 128 at 0.5 s.
                    m_Particles[i].color.A = (Byte)(255.0f * MathHelper.Lerp(pt.startAlpha, pt.endAlpha, m_Particles[i].timer / m_Particles[i].duration));
                    // Gravity is added once per update call, not scaled by elapsed time; at 60
                    // updates a second a gravity of 15 adds about 900 units/s of downward speed
                    // each second.
                    m_Particles[i].velocity += pt.gravity;
                    m_Particles[i].position += m_Particles[i].velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    m_Particles[i].angle += m_Particles[i].angularVelocity;

                    m_Particles[i].hitGround = false;
                    // A falling particle below the height it was emitted at bounces: Y velocity
                    // flips and the step is redone upward.
                    if (m_CollideGround && m_Particles[i].position.Y + m_LastParentPosition.Y > m_Particles[i].emitY && m_Particles[i].velocity.Y > 0.0f)
                    {
                        m_Particles[i].velocity.Y *= -1;
                        m_Particles[i].position += m_Particles[i].velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        m_Particles[i].hitGround = true;
                    }


                    if (m_Particles[i].timer >= m_Particles[i].duration)
                    {
                        // The static counter is shared by every emitter; i-- keeps the loop from
                        // skipping the element that slid into this slot.
                        Particle.instanceCounter--;
                        m_Particles.RemoveAt(i);
                        i--;
                    }
                    else if (m_Particles[i].hitGround)
                    {
                        // A bounced particle lives for one more update, then its full timer
                        // removes it.
                        m_Particles[i].timer = m_Particles[i].duration;
                    }
                }
        }

        public override void Draw(SceneObject parent, SpriteBatch spriteBatch)
        {
            SpriteEffects effects;
            effects = (m_FlipX ? SpriteEffects.FlipHorizontally : SpriteEffects.None) | (m_FlipY ? SpriteEffects.FlipVertically : SpriteEffects.None);

            Vector2 layerOffset;
            layerOffset = Vector2.Zero;

            float layer = 0.0f;

            Vector2 parentPosition;

            float parentAngle = 0.0f;
            Vector2 parentScale = Vector2.One;
            
            parentPosition = Vector2.Zero;

            // With a null parent, particles are drawn at their emitter-relative positions, at
            // depth 0, with neither m_Angle nor m_Scale applied.
            if (parent != null)
            {
                if (!parent.NoParallax)
                {
                    if (parent.Layer < 0.0f || parent.Layer > 0.1f)
                    {
                        layerOffset = parent.SceneManager.Camera.GetParallaxOffset(parent.Position, parent.Layer);
                    }
                }

                // calculate layer
                layer = parent.Layer + m_LayerAdjust;
                if (parent.UseLayerAdjustment)
                {
                    layer += parent.LayerAdjustment;
                }
                layer = (layer + 1.0f) / 2.0f;

                m_LastParentPosition = parent.Position + layerOffset;
                parentPosition = parent.Position + layerOffset;
                parentAngle = parent.Angle + m_Angle;
                parentScale = parent.Scale * m_Scale;
            }
            
            for (int i = 0; i < m_Particles.Count; ++i)
            {
                if (m_Particles[i].delay > 0.0f)
                {
                    // Delayed trail copies stay hidden until their delay has passed in Update.
                    continue;
                }
                spriteBatch.Draw(
                    m_ParticleTextures[m_Particles[i].texture], m_Particles[i].position + parentPosition, null,
                    new Color(m_Particles[i].color.R, m_Particles[i].color.G, m_Particles[i].color.B) * (m_Particles[i].color.A / 255.0f),
                m_Particles[i].angle + parentAngle, m_Origin, m_Particles[i].scale * parentScale, effects,
                spriteBatch.GraphicsDevice.BlendState == BlendState.Additive ? 0.0f : layer);
            }
        }

        public void NewType(String name, int[] frames, bool replace = false)
        {
            for (int i = 0; i < m_ParticleTypes.Count; ++i)
            {
                if (m_ParticleTypes[i].name == name)
                {
                    // Without replace an existing type of that name is kept untouched; with
                    // replace it is removed and the new one appended at the end.
                    if (replace)
                    {
                        m_ParticleTypes.RemoveAt(i);
                        break;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            
            ParticleType newT = new ParticleType();
            newT.name = name;
            newT.frames = frames;
            m_ParticleTypes.Add(newT);
        }

        public void Emit(string name, bool trail = false)
        {
            // The cap is checked before adding, so with a trail the count can pass 250 by up to
            // four.
            if (Particle.instanceCounter > 250)
            {
                return;
            }
            // A name with no matching type leaves a fresh ParticleType with its default values.
            ParticleType pt = new ParticleType();
            for (int i = 0; i < m_ParticleTypes.Count; ++i)
            {
                if (m_ParticleTypes[i].name == name)
                {
                    pt = m_ParticleTypes[i];
                    break;
                }
            }

            Particle p = new Particle();
            p.controller = pt;
            p.position = m_Offset;
            // Stores the world Y of the emission point so Update can bounce particles that fall
            // below it.
            p.emitY = (int)(m_LastParentPosition.Y + m_Offset.Y);

            if (m_Sequential)
            {
                p.texture = m_SequenceCounter;
                m_SequenceCounter++;
                // Round-robin: with seven textures the indices run 0 to 6, then wrap back to 0.
                if (m_SequenceCounter >= m_ParticleTextures.Count)
                {
                    m_SequenceCounter = 0;
                }
            }
            else
            {
                p.texture = Globals.RandIntRange(0, m_ParticleTextures.Count);
            }

            p.angularVelocity = pt.angularVelocity + Globals.RandFloatRange(-1.0f, 1.0f) * pt.angularVelocityRange;
            p.timer = 0.0f;
            p.duration = pt.duration + Globals.RandFloatRange(-1.0f, 1.0f) * pt.durationRange;
            float distance = pt.distance + Globals.RandFloatRange(-1.0f, 1.0f) * pt.distanceRange;
            // Speed is set so the particle covers its distance over its lifetime, ignoring
            // gravity: 512 over 1 second is 512 units/s.
            float speed = distance / p.duration;
            float angle = pt.angle + Globals.RandFloatRange(-1.0f, 1.0f) * pt.angleRange;
            // Angle 0 points right and -π/2 up, because screen Y grows downward.
            Vector2 direction = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
            p.velocity = direction * speed;
            p.scale = 1.0f;
            m_Particles.Add(p);
            Particle.instanceCounter++;

            if (trail)
            {
                // Adds three copies sharing the texture, velocity and duration, with scales 0.75,
                // 0.5, 0.25 and delays 0.065, 0.13, 0.195 seconds.
                for (int i = 1; i < 4; ++i)
                {
                    Particle p2 = new Particle();
                    p2.controller = pt;
                    p2.position = m_Offset;
                    p2.emitY = p.emitY;
                    p2.texture = p.texture;
                    p2.timer = 0.0f;
                    p2.duration = p.duration;
                    p2.velocity = p.velocity;
                    p2.scale = 1.0f - ((i) / 4.0f);
                    p2.delay = (0.065f) * i;
                    m_Particles.Add(p2);
                    Particle.instanceCounter++;
                }
            }
        }

        public void SetAlpha(String name, float start, float finish)
        {
            int j = -1;
            for (int i = 0; i < m_ParticleTypes.Count; ++i)
            {
                if (m_ParticleTypes[i].name == name)
                {
                    j = i;
                    break;
                }
            }
            // NewType must run first for this name; if none matches, j stays -1 and the list
            // indexer throws ArgumentOutOfRangeException.
            m_ParticleTypes[j].startAlpha = start;
            m_ParticleTypes[j].endAlpha = finish;
        }

        public void SetColor(String name, Color start, Color finish)
        {
            int j = -1;
            for (int i = 0; i < m_ParticleTypes.Count; ++i)
            {
                if (m_ParticleTypes[i].name == name)
                {
                    j = i;
                    break;
                }
            }
            // Each channel is blended linearly from start to finish over the particle's life.
            m_ParticleTypes[j].startColor = start;
            m_ParticleTypes[j].endColor = finish;
        }

        public void SetGravity(String name, Vector2 gravity)
        {
            int j = -1;
            for (int i = 0; i < m_ParticleTypes.Count; ++i)
            {
                if (m_ParticleTypes[i].name == name)
                {
                    j = i;
                    break;
                }
            }
            // The same name lookup as SetAlpha, so an unknown name throws here too.
            m_ParticleTypes[j].gravity = gravity;
        }

        /// <summary>
        /// angularVelocity comes before the ranges; each range is a ± spread around its base value,
        /// drawn fresh per particle in Emit.
        /// </summary>
        public void SetMotion(String name, float angle, float distance, float duration, 
            float angularVelocity, float angleRange, float distanceRange, float durationRange, 
            float angularVelocityRange)
        {
            int j = -1;
            for (int i = 0; i < m_ParticleTypes.Count; ++i)
            {
                if (m_ParticleTypes[i].name == name)
                {
                    j = i;
                    break;
                }
            }
            m_ParticleTypes[j].angle = angle;
            m_ParticleTypes[j].distance = distance;
            m_ParticleTypes[j].duration = duration;
            m_ParticleTypes[j].angleRange = angleRange;
            m_ParticleTypes[j].distanceRange = distanceRange;
            m_ParticleTypes[j].durationRange = durationRange;
            m_ParticleTypes[j].angularVelocity = angularVelocity;
            m_ParticleTypes[j].angularVelocityRange = angularVelocityRange;
        }

        public override bool Unload()
        {
            return base.Unload();
        }
    }
    /// <summary>
    /// Steps motor levels through a timed envelope; call Update every frame and read LeftMotor and
    /// RightMotor afterwards.
    /// </summary>
    public class RumbleEvent
    {

        private float m_LeftMotorTarget;
        private float m_RightMotorTarget;

        private float m_LeftMotor;
        private float m_RightMotor;

        private float m_FadeIn;
        private float m_FadeOut;
        private float m_TimeOut;
        private float m_Timer;

        private PlayerIndex m_PlayerIndex;

        private RumbleState m_CurrentState;
        public PlayerIndex PlayerIndex
        {
            get
            {
                return m_PlayerIndex;
            }
        }
        public float LeftMotorTarget
        {
            get
            {
                return m_LeftMotorTarget;
            }
            set
            {
                m_LeftMotorTarget = value;
            }
        }
        public float RightMotorTarget
        {
            get
            {
                return m_RightMotorTarget;
            }
            set
            {
                m_RightMotorTarget = value;
            }
        }
        public float LeftMotor
        {
            get
            {
                return m_LeftMotor;
            }
        }
        public float RightMotor
        {
            get
            {
                return m_RightMotor;
            }
        }
        public float FadeIn
        {
            get
            {
                return m_FadeIn;
            }
            set
            {
                m_FadeIn = value;
            }
        }
        public float FadeOut
        {
            get
            {
                return m_FadeOut;
            }
            set
            {
                m_FadeOut = value;
            }
        }
        public float TimeOut
        {
            get
            {
                return m_TimeOut;
            }
            set
            {
                m_TimeOut = value;
            }
        }
        public float Timer
        {
            get
            {
                return m_Timer;
            }
        }
        public RumbleState CurrentState
        {
            get
            {
                return m_CurrentState;
            }
        }
        public RumbleEvent(float leftTarget, float rightTarget, float fadeIn, float fadeOut, float timeOut, PlayerIndex player)
        {
            m_LeftMotorTarget = leftTarget;
            m_RightMotorTarget = rightTarget;
            m_FadeIn = fadeIn;
            m_FadeOut = fadeOut;
            m_TimeOut = timeOut;
            m_CurrentState = RumbleState.Waiting;
            m_PlayerIndex = player;
            m_Timer = 0.0f;
        }

        public void Update(GameTime gameTime)
        {
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            switch (m_CurrentState)
            { 
                case RumbleState.FadeIn:
                {
                    m_Timer += deltaTime;
                    // Linear ramp: target 1.0 with a 0.5 second fade-in gives 0.5 after 0.25
                    // seconds.
                    m_LeftMotor = m_LeftMotorTarget * (m_Timer / m_FadeIn);
                    m_RightMotor = m_RightMotorTarget * (m_Timer / m_FadeIn);
                    if (m_Timer >= m_FadeIn)
                    {
                        m_Timer = 0.0f;
                        // Clamps to the target, because the last step can overshoot past the fade
                        // time.
                        m_LeftMotor = m_LeftMotorTarget;
                        m_RightMotor = m_RightMotorTarget;
                        m_CurrentState = RumbleState.Sustain;
                    }
                } break;
                case RumbleState.FadeOut:
                {
                    m_Timer += deltaTime;
                    // Ramps down from the target rather than from the current level, so a target
                    // changed mid-fade makes the level jump.
                    m_LeftMotor = m_LeftMotorTarget * (1.0f - (m_Timer / m_FadeOut));
                    m_RightMotor = m_RightMotorTarget * (1.0f - (m_Timer / m_FadeOut));
                    if (m_Timer >= m_FadeOut)
                    {
                        m_Timer = 0.0f;
                        m_LeftMotor = 0.0f;
                        m_RightMotor = 0.0f;
                        m_CurrentState = RumbleState.Dead;
                    }
                } break;
                case RumbleState.Sustain:
                {
                    // A time-out of zero or less keeps the rumble at its target until something
                    // else ends it.
                    if (m_TimeOut > 0.0f)
                    {
                        m_Timer += deltaTime;
                        if (m_Timer >= m_TimeOut)
                        {
                            if (m_FadeOut > 0.0f)
                            {
                                m_CurrentState = RumbleState.FadeOut;
                                m_Timer = 0.0f;
                            }
                            else
                            {
                                // With no fade-out the motors stay at target for this frame and
                                // drop to zero on the next Update, in the Dead case.
                                m_CurrentState = RumbleState.Dead;
                            }
                        }
                    }
                    // Reapplied each frame, so changing a target through its setter takes effect
                    // at once.
                    m_LeftMotor = m_LeftMotorTarget;
                    m_RightMotor = m_RightMotorTarget;
                } break;
                // Dead has no way out; motors stay at zero from then on.
                case RumbleState.Dead:
                {
                    m_LeftMotor = 0.0f;
                    m_RightMotor = 0.0f;
                    m_Timer = 0.0f;
                } break;
                case RumbleState.Waiting:
                {
                    // The first Update only chooses a state; a zero fade-in starts straight at
                    // full target.
                    if (m_FadeIn > 0.0f)
                    {
                        m_CurrentState = RumbleState.FadeIn;
                        m_LeftMotor = 0.0f;
                        m_RightMotor = 0.0f;
                        m_Timer = 0.0f;
                    }
                    else
                    {
                        m_CurrentState = RumbleState.Sustain;
                        m_LeftMotor = m_LeftMotorTarget;
                        m_RightMotor = m_RightMotorTarget;
                        m_Timer = 0.0f;
                    }
                } break;
            }
        }

    }
}
