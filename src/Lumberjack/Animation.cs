/*
 * Plays a sequence of sprite-sheet frame numbers over time. Update moves an index through the
 * frame list at a fixed rate, forward while Playing and backward while Rewinding. When the index
 * runs past either end, the finish action decides whether to loop, bounce back or stop.
 * CurrentFrameOnSheet maps the index to the sheet frame that callers draw. A new animation starts
 * Stopped at index 0, so a caller must set CurrentState to Playing before it moves.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Lumberjack
{
    public class Animation
    {
        #region Fields

        private string m_Name;
        private int m_FramesPerSecond;
        private int m_CurrentFrame;
        private int[] m_Frames;
        private OnFinishAnimation m_FinishAction;
        private AnimationState m_CurrentState;
        private float m_Timer;

        #endregion

        #region Properties
        public string Name
        {
            get { return m_Name; }
        }

        public int FramesPerSecond
        {
            get { return m_FramesPerSecond; }
        }

        public AnimationState CurrentState
        {
            get { return m_CurrentState; }
            set { m_CurrentState = value; }
        }

        public int CurrentFrameIndex
        {
            get { return m_CurrentFrame; }
            set { m_CurrentFrame = value; }
        }

        /// <summary>
        /// Reads the frame list at the current index. The index is valid only from 0 to the list
        /// length minus one, and AnimationFinished restores that range whenever Update steps
        /// outside it.
        /// </summary>
        public int CurrentFrameOnSheet
        {
            get { return m_Frames[m_CurrentFrame]; }
        }

        #endregion


        #region Methods
        public Animation(string name, int[] frames, int framesPerSecond, OnFinishAnimation finishAction)
        {
            m_Name = name;
            m_Frames = frames;
            m_FramesPerSecond = framesPerSecond;
            m_FinishAction = finishAction;
            m_CurrentState = AnimationState.Stopped;
            m_CurrentFrame = 0;
            m_Timer = 0.0f;
        }

        public void Update(GameTime gameTime)
        {
            switch(m_CurrentState)
            {
                case(AnimationState.Playing):
                {
                    m_Timer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // A frame lasts just over 1/fps seconds: at 15 fps the timer must pass about
                    // 0.0667 s. The timer is set to zero rather than reduced, so the time past the
                    // threshold is dropped and at most one frame changes per update.
                    if (m_Timer > 1.0f / m_FramesPerSecond)
                    {
                        m_Timer = 0.0f;
                        m_CurrentFrame++;
                        // Stepping past the last entry hands control to the finish action before
                        // the index is read again.
                        if (m_CurrentFrame >= m_Frames.Length)
                        {
                            AnimationFinished();
                        }
                    }
                    break;
                }

                case (AnimationState.Rewinding):
                {
                    m_Timer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_Timer > 1.0f / m_FramesPerSecond)
                    {
                        m_Timer = 0.0f;
                        m_CurrentFrame--;
                        if (m_CurrentFrame < 0)
                        {
                            AnimationFinished();
                        }
                    }
                    break;
                }

                case(AnimationState.Stopped):
                {
                    break;
                }

                case(AnimationState.NULL):
                {
                    break;
                }
            }

            
        }

        public void ResetTimer()
        {
            m_Timer = 0.0f;
        }

        private void AnimationFinished()
        {
            switch(m_FinishAction)
            {
                case(OnFinishAnimation.Loop):
                {
                    m_CurrentFrame = 0;
                    m_Timer = 0.0f;
                    CurrentState = AnimationState.Playing;
                    break;
                }

                case(OnFinishAnimation.Rewind):
                {
                    // Reaching the start while rewinding ends the animation, stopped at index 0.
                    if(CurrentState == AnimationState.Rewinding)
                    {
                        m_CurrentFrame = 0;
                        CurrentState = AnimationState.Stopped;
                    }
                    else
                    {
                        m_Timer = 0.0f;
                        // The index is one past the end here, so subtracting 2 lands on the
                        // second-last entry and the last frame is not shown twice: with 4 entries
                        // the order is 0,1,2,3,2,1,0.
                        m_CurrentFrame -= 2;
                        CurrentState = AnimationState.Rewinding;
                    }
                    break;
                }

                case(OnFinishAnimation.RewindLoop):
                {
                    if(CurrentState == AnimationState.Rewinding)
                    {
                        m_Timer = 0.0f;
                        // The index is -1 here, so adding 2 resumes playing at index 1 without
                        // repeating entry 0. A 4-entry list then cycles 0,1,2,3,2,1,0,1,2,3 and so
                        // on.
                        m_CurrentFrame += 2;
                        CurrentState = AnimationState.Playing;
                    }
                    else
                    {
                        m_Timer = 0.0f;
                        m_CurrentFrame -= 2;
                        CurrentState = AnimationState.Rewinding;
                    }
                    break;
                }

                case(OnFinishAnimation.Stop):
                {
                    // Stop holds the last entry rather than returning to the first.
                    m_CurrentFrame = m_Frames.Length - 1;
                    CurrentState = AnimationState.Stopped;
                    break;
                }

                case(OnFinishAnimation.NULL):
                {
                    break;
                }
            }
        }

        #endregion

    }
}
