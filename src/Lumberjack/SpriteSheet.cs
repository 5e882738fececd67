/*
 * A sprite part that draws one frame at a time from a texture laid out as a grid of equal frames,
 * taking the frame from whichever named animation is current. AddAnimation registers animations,
 * and PlayAnimation, StopAnimation and RewindAnimation pick the current one by name. Update
 * advances the current animation and, with motion blur on, keeps a fading trail of earlier frames.
 * Draw maps the frame number to a source rectangle and draws the trail before the frame itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Lumberjack
{
    public class SpriteSheet : SpritePart
    {
        List<Animation> m_Animations;
        /// <summary>
        /// Index into m_Animations, or -1 for none. Update and Draw skip their work at -1, but
        /// CurrentState and CurrentAnimation index with it, so they need a current animation.
        /// </summary>
        int m_CurrentAnimation;
        int m_FrameWidth;
        int m_FrameHeight;

        //Motion blur
        bool m_MotionBlur;
        float m_MotionBlurFadeSpeed;

        /// <summary>
        /// Parallel lists: m_BlurAlpha[i] is the remaining opacity of m_BlurFrames[i], so entries
        /// are added and removed together.
        /// </summary>
        List<float> m_BlurAlpha;
        List<Rectangle> m_BlurFrames;

        public int TextureWidth { get { return m_Texture.Width; } }
        public int TextureHeight { get { return m_Texture.Height; } }
        public AnimationState CurrentState { get { return m_Animations[m_CurrentAnimation].CurrentState; } }
        public Animation CurrentAnimation { get { return m_Animations[m_CurrentAnimation]; } }

        public bool MotionBlur { get { return m_MotionBlur; } set { m_MotionBlur = value; } }
        public float MotionBlurFadeSpeed { get { return m_MotionBlurFadeSpeed; } set { m_MotionBlurFadeSpeed = value; } }

        //Constructors etc

        public SpriteSheet(string textureName, int frameWidth, int frameHeight)
            :
            base(textureName)
        {
            m_CurrentAnimation = -1;

            m_Animations = new List<Animation>();

            m_FrameWidth = frameWidth;
            m_FrameHeight = frameHeight;

            m_BlurFrames = new List<Rectangle>();
            m_BlurAlpha = new List<float>();
            m_MotionBlur = false;
            m_MotionBlurFadeSpeed = 7.0f;
        }

        /// <summary>
        /// Leaves the frame size at 0, motion blur off and the fade speed at the field default of
        /// 0.
        /// </summary>
        public SpriteSheet()
            :
            base("")
        {
            m_CurrentAnimation = -1;

            m_Animations = new List<Animation>();

            m_FrameWidth = 0;
            m_FrameHeight = 0;

            m_BlurFrames = new List<Rectangle>();
            m_BlurAlpha = new List<float>();
        }

        public override void Update(GameTime gameTime)
        {
            if (m_CurrentAnimation > -1 && m_CurrentAnimation < m_Animations.Count)
            {
                int previousFrame = m_Animations[m_CurrentAnimation].CurrentFrameIndex;

                m_Animations[m_CurrentAnimation].Update(gameTime);

                if (m_MotionBlur)
                {
                    // Each trail frame fades by elapsed seconds times the fade speed, so with the
                    // default of 7 a new entry lasts about 1/7 s. Removing at i and stepping i
                    // back keeps the next entry from being skipped.
                    for (int i = 0; i < m_BlurFrames.Count; i++)
                    {
                        m_BlurAlpha[i] -= (float)gameTime.ElapsedGameTime.TotalSeconds * m_MotionBlurFadeSpeed;

                        if (m_BlurAlpha[i] <= 0.0f)
                        {
                            m_BlurFrames.RemoveAt(i);
                            m_BlurAlpha.RemoveAt(i);

                            i--;
                        }
                    }

                    // An entry is added whenever the position in the frame list changes, so
                    // repeated sheet frames, such as a four-step wind-up on frame 0, still add
                    // entries.
                    if(previousFrame != m_Animations[m_CurrentAnimation].CurrentFrameIndex)
                    {
                        // Frames are numbered row by row, and the X offset wraps into rows of the
                        // texture width. With 384-wide frames on a 1152-wide texture, sheet frame
                        // 4 gives 1536, which wraps to X 384 and Y 384. After the modulo X is
                        // below the width, so the loop body runs at most once; Draw uses the same
                        // mapping.
                        int sourceX = m_FrameWidth * m_Animations[m_CurrentAnimation].CurrentFrameOnSheet;
                        int sourceY = 0;
                        while (sourceX >= TextureWidth)
                        {
                            sourceY += m_FrameHeight * (sourceX / TextureWidth);
                            sourceX %= TextureWidth;
                        }

                        Rectangle blurFrame = new Rectangle(sourceX, sourceY, m_FrameWidth, m_FrameHeight);
                        m_BlurFrames.Add(blurFrame);
                        m_BlurAlpha.Add(1.0f);
                    }
                }
            }
        }

        public override void Draw(SceneObject parent, SpriteBatch spriteBatch)
        {
            if (m_Texture == null)
            {
                return;
            }

            if (m_CurrentAnimation < 0)
            {
                return;
            }

            //Sweeeeet bitwise operator!
            SpriteEffects effects = (m_FlipX ? SpriteEffects.FlipHorizontally : SpriteEffects.None) | (m_FlipY ? SpriteEffects.FlipVertically : SpriteEffects.None);

            Vector2 parallaxOffset = Vector2.Zero;

            // Parallax applies only to parents that allow it and whose layer lies outside 0 to
            // 0.1.
            if (!parent.NoParallax)
            {
                if (parent.Layer < 0.0f || parent.Layer > 0.1f)
                {
                    parallaxOffset = parent.SceneManager.Camera.GetParallaxOffset(parent.Position, parent.Layer);
                }
            }

            int sourceX = m_FrameWidth * m_Animations[m_CurrentAnimation].CurrentFrameOnSheet;
            int sourceY = 0;
            while (sourceX >= TextureWidth)
            {
                sourceY += m_FrameHeight * (sourceX / TextureWidth);
                sourceX %= TextureWidth;
            }

            m_Source = new Rectangle(sourceX, sourceY, m_FrameWidth, m_FrameHeight);

            float depth = parent.Layer + m_LayerAdjust;

            if (parent.UseLayerAdjustment)
            {
                depth += parent.LayerAdjustment;
            }

            // Maps a depth in the range -1 to 1 onto SpriteBatch's 0 to 1; for example, a layer of
            // -0.5 becomes 0.25.
            depth = (depth + 1) / 2;

            if (m_MotionBlur)
            {
                // Trail frames are drawn at the same position and depth as the current frame, each
                // with the tint's alpha scaled by its own fade.
                for (int i = 0; i < m_BlurFrames.Count; i++)
                {
                    spriteBatch.Draw(m_Texture, parent.Position + m_Offset + parallaxOffset, m_BlurFrames[i], new Color(m_Tint.R, m_Tint.G, m_Tint.B) * ((m_Tint.A * m_BlurAlpha[i]) / 255.0f), parent.Angle + m_Angle, m_Origin, parent.Scale * m_Scale, effects, depth);
                }
            }

            // Multiplying the opaque tint by A/255 scales all four channels, so the tint's alpha
            // fades the whole colour; an A of 128 gives a factor of about 0.5.
            spriteBatch.Draw(m_Texture, parent.Position + m_Offset + parallaxOffset, m_Source, new Color(m_Tint.R, m_Tint.G, m_Tint.B) * (m_Tint.A / 255.0f), parent.Angle + m_Angle, m_Origin, parent.Scale * m_Scale, effects, depth);
        }

        /// <summary>
        /// An existing name is kept unless overwrite is set; in that case the old entry is removed
        /// and the new one appended at the end. The current animation stays current, and an
        /// overwritten current one is followed to its new entry.
        /// </summary>
        public void AddAnimation(string name, int[] frames, int framesPerSecond, OnFinishAnimation finishAction, bool overwrite = false)
        {
            // The animation is built before the duplicate check and is discarded when the name
            // exists and overwrite is off.
            Animation addMe = new Animation(name, frames, framesPerSecond, finishAction);

            for (int i = 0; i < m_Animations.Count; i++)
            {
                if (m_Animations[i].Name == name)
                {
                    if (overwrite)
                    {
                        m_Animations.RemoveAt(i);
                        // After removal, Count equals the index the appended entry will get. With
                        // three animations, current 1 and a match at 1, removal leaves two,
                        // current becomes 2, and the append lands at index 2. A current index
                        // above i moves down one because the list shifted.
                        if (m_CurrentAnimation > i)
                            m_CurrentAnimation--;
                        else if (m_CurrentAnimation == i)
                            m_CurrentAnimation = m_Animations.Count;
                        break;
                    }
                    return;
                }
            }

            m_Animations.Add(addMe);
        }

        public void PlayAnimation(string name, bool restart)
        {
            for (int i = 0; i < m_Animations.Count; i++)
            {
                if (m_Animations[i].Name == name)
                {
                    // Without restart, the animation resumes from its frame and timer; an unknown
                    // name changes nothing.
                    if (restart)
                    {
                        m_Animations[i].ResetTimer();
                        m_Animations[i].CurrentFrameIndex = 0;
                    }

                    m_Animations[i].CurrentState = AnimationState.Playing;
                    m_CurrentAnimation = i;
                    return;
                }
            }
        }

        public void StopAnimation(string name)
        {
            for (int i = 0; i < m_Animations.Count; i++)
            {
                if (m_Animations[i].Name == name)
                {
                    m_Animations[i].CurrentState = AnimationState.Stopped;
                    // With no current animation, Draw returns early and nothing is drawn until
                    // another animation is played.
                    m_CurrentAnimation = -1;
                    return;
                }
            }
        }

        public void RewindAnimation(string name)
        {
            for (int i = 0; i < m_Animations.Count; i++)
            {
                if (m_Animations[i].Name == name)
                {
                    // The frame index and timer are left as they are, unlike a restarted
                    // PlayAnimation.
                    m_Animations[i].CurrentState = AnimationState.Rewinding;
                    m_CurrentAnimation = i;
                    return;
                }
            }
        }
    }
}
