/*
 * Plays looping music themes as a small state machine that crossfades between them, and plays any
 * named cue on request. Init must run first: it loads the engine and banks and resets the states
 * and fade levels. SetState only records a request, and the per-frame Update applies it by calling
 * OnExitState for the old theme, OnEnterState for the new one and then TickState. TickState keeps
 * the current theme looping, fades it in and fades out the theme held as the previous state. All
 * state is static and shared by every instance.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace Lumberjack
{
    /// <summary>
    /// The instance properties below return the static objects, so every instance sees the same
    /// engine and banks.
    /// </summary>
    public class Audio
    {
        /**
         *  Sound engine
         */
        private static AudioEngine  audioEngine;
        private static WaveBank     waveBank;
        private static SoundBank    soundBank;
        private static AudioCategory musicCategory;
        private static AudioCategory soundCategory;

        /**
         *  Properties
         */
        public AudioEngine  AudioEngine     { get { return audioEngine; } }
        public WaveBank     WaveBank        { get { return waveBank; } }
        public SoundBank    SoundBank       { get { return soundBank; } }

        /**
         *  Music states
         */
        private static MusicState     m_CurrentState;
        /// <summary>
        /// The desired state is the pending request from SetState and becomes current on the next
        /// Update. The previous state is the theme that TickState is fading out.
        /// </summary>
        private static MusicState     m_DesiredState;
        private static MusicState     m_PreviousState;

        /**
         *  Cue instances
         */
        static Cue MenuMusic;
        /// <summary>
        /// Each cue is null until its theme is first entered, and a theme whose cue has ended gets
        /// a new cue from PlaySound.
        /// </summary>
        static Cue LevelMusic;
        static Cue LevelClearMusic;
        static Cue BossMusic;

        /**
         *  Initializer
         */
        public static void Init(string audioEngineLocation, string waveBankLocation, string soundBankLocation)
        {
            audioEngine     = new AudioEngine(audioEngineLocation);
            waveBank        = new WaveBank(audioEngine, waveBankLocation);
            soundBank       = new SoundBank(audioEngine, soundBankLocation);

            musicCategory   = audioEngine.GetCategory("Music");
            soundCategory   = audioEngine.GetCategory("Default");
            // NULL matches no case in the switches, so nothing plays or fades until the first
            // SetState.
            m_CurrentState  = MusicState.NULL;
            m_DesiredState  = MusicState.NULL;
            m_PreviousState = MusicState.NULL;

            // With these values no fade is pending. A speed of 1 makes each fade last one second
            // of game time.
            m_CrossfadeOut      = 0.0f;
            m_CrossfadeIn       = 1.0f;
            m_CrossfadeEnabled  = true;
            m_CrossfadeSpeed    = 1.0f;
        }

        public static void Update(GameTime gameTime)
        {
            // A change is applied only here, so when several SetState calls come in one frame, the
            // last one that differs from the current theme wins.
            if (m_DesiredState != m_CurrentState)
            {
                // A theme still fading out from the change before would no longer be tracked, so
                // its fade is ended now, which stops it.
                if (m_CrossfadeOut > 0.0f && m_PreviousState != m_DesiredState)
                {
                    m_CrossfadeOut = 0.0f;
                    // A fresh GameTime has zero elapsed time, so this call moves no fade level. It
                    // only writes Volume 0 to the old previous cue and, since its fade-out is now
                    // 0, stops and disposes it.
                    TickState(m_CurrentState, new GameTime());
                }
                // OnEnterState resets the fade levels after OnExitState has run, and the previous
                // state is set before TickState runs below, so the old theme fades from 1 while
                // the new one rises from 0.
                OnExitState(m_CurrentState);
                m_PreviousState = m_CurrentState;
                OnEnterState(m_DesiredState);
                m_CurrentState = m_DesiredState;
            }
            TickState(m_CurrentState, gameTime);
            // Category volumes are reset every frame from the global settings, overriding any
            // other change made to them.
            musicCategory.SetVolume(Globals.MUSIC_VOLUME);
            soundCategory.SetVolume(Globals.SOUND_VOLUME);
            // The engine applies cue variables such as Volume and retires finished cues here.
            audioEngine.Update();
        }

        /**
         *  Functions for handling music state logic
         */
        public static void OnEnterState(MusicState state)
        {
            if (m_CrossfadeEnabled)
            {
                m_CrossfadeIn   = 0.0f;
                m_CrossfadeOut  = 1.0f;
            }
            switch (state)
            {
                case MusicState.MenuMusic:
                    // A cue still playing is kept. For example, going from Menu to Level and back
                    // to Menu within a second reuses the fading Menu cue, and its volume climbs
                    // again from 0 rather than a second copy starting.
                    if (MenuMusic == null || !MenuMusic.IsPlaying)
                        MenuMusic       = PlaySound("Menu Theme");
                    break;
                case MusicState.LevelMusic:
                    if (LevelMusic == null || !LevelMusic.IsPlaying)
                        LevelMusic      = PlaySound("Level Theme");
                    break;
                case MusicState.LevelClearMusic:
                    if (LevelClearMusic == null || !LevelClearMusic.IsPlaying)
                        LevelClearMusic = PlaySound("Level Clear Theme");
                    break;
                case MusicState.BossMusic:
                    if (BossMusic == null || !BossMusic.IsPlaying)
                        BossMusic       = PlaySound("Boss Theme");
                    break;
            }
        }
        /// <summary>
        /// Fade levels run from 0 to 1 and are written to the cues' Volume variable. The speed is
        /// the change in level per second.
        /// </summary>
        private static bool     m_CrossfadeEnabled;
        private static float    m_CrossfadeSpeed;
        private static float    m_CrossfadeOut;
        private static float    m_CrossfadeIn;
        /// <summary>
        /// The cue for the given state is used without a null check, so this relies on OnEnterState
        /// having created it. Update passes the current state both times it calls this method.
        /// </summary>
        public static void TickState(MusicState state, GameTime gameTime)
        {
            switch (state)
            {
                case MusicState.MenuMusic:
                    {
                        if (!MenuMusic.IsPlaying)
                            MenuMusic = PlaySound("Menu Theme");
                        break;
                    }
                case MusicState.LevelMusic:
                    {
                        if (!LevelMusic.IsPlaying)
                            LevelMusic = PlaySound("Level Theme");
                        break;
                    }
                case MusicState.LevelClearMusic:
                    {
                        if (!LevelClearMusic.IsPlaying)
                            LevelClearMusic = PlaySound("Level Clear Theme");
                        break;
                    }
                case MusicState.BossMusic:
                    {
                        if (!BossMusic.IsPlaying)
                            BossMusic = PlaySound("Boss Theme");
                        break;
                    }
            }
            if (m_CrossfadeEnabled)
            {
                if (m_CrossfadeIn < 1.0f || m_CrossfadeOut > 0.0f)
                {
                    // At speed 1 and 60 frames per second, each step moves a level by about
                    // 0.0167, so a fade takes about 60 frames. The last step can overshoot past 1
                    // or below 0.
                    if (m_CrossfadeIn < 1.0f)
                        m_CrossfadeIn   += (float)gameTime.ElapsedGameTime.TotalSeconds * m_CrossfadeSpeed;
                    if (m_CrossfadeOut > 0.0f)
                        m_CrossfadeOut  -= (float)gameTime.ElapsedGameTime.TotalSeconds * m_CrossfadeSpeed;

                    switch (state)
                    {
                        case MusicState.MenuMusic:
                            if (MenuMusic.IsPlaying)
                                MenuMusic.SetVariable("Volume", m_CrossfadeIn);
                            break;
                        case MusicState.LevelMusic:
                            if (LevelMusic.IsPlaying)
                                LevelMusic.SetVariable("Volume", m_CrossfadeIn);
                            break;
                        case MusicState.LevelClearMusic:
                            if (LevelClearMusic.IsPlaying)
                                LevelClearMusic.SetVariable("Volume", m_CrossfadeIn);
                            break;
                        case MusicState.BossMusic:
                            if (BossMusic.IsPlaying)
                                BossMusic.SetVariable("Volume", m_CrossfadeIn);
                            break;
                    }

                    // The outgoing cue is stopped and disposed on the frame its fade-out level
                    // reaches 0 or below.
                    switch (m_PreviousState)
                    {
                        case MusicState.MenuMusic:
                            if (MenuMusic.IsPlaying)
                            {
                                MenuMusic.SetVariable("Volume", m_CrossfadeOut);
                                if (m_CrossfadeOut <= 0.0f)
                                {
                                    MenuMusic.Stop(AudioStopOptions.Immediate);
                                    MenuMusic.Dispose();
                                }
                            }
                            break;
                        case MusicState.LevelMusic:
                            if (LevelMusic.IsPlaying)
                            {
                                LevelMusic.SetVariable("Volume", m_CrossfadeOut);
                                if (m_CrossfadeOut <= 0.0f)
                                {
                                    LevelMusic.Stop(AudioStopOptions.Immediate);
                                    LevelMusic.Dispose();
                                }
                            }
                            break;
                        case MusicState.LevelClearMusic:
                            if (LevelClearMusic.IsPlaying)
                            {
                                LevelClearMusic.SetVariable("Volume", m_CrossfadeOut);
                                if (m_CrossfadeOut <= 0.0f)
                                {
                                    LevelClearMusic.Stop(AudioStopOptions.Immediate);
                                    LevelClearMusic.Dispose();
                                }
                            }
                            break;
                        case MusicState.BossMusic:
                            if (BossMusic.IsPlaying)
                            {
                                BossMusic.SetVariable("Volume", m_CrossfadeOut);
                                if (m_CrossfadeOut <= 0.0f)
                                {
                                    BossMusic.Stop(AudioStopOptions.Immediate);
                                    BossMusic.Dispose();
                                }
                            }
                            break;
                    }
                }
            }
        }

        public static void OnExitState(MusicState state)
        {
            // With crossfading on, nothing happens here, because TickState fades the exiting theme
            // out as the previous state. With it off, the cue must exist and is stopped at once.
            if(!m_CrossfadeEnabled)
            {
                switch (state)
                {
                    case MusicState.MenuMusic:
                        MenuMusic.Stop(AudioStopOptions.Immediate);
                        MenuMusic.Dispose();
                        break;
                    case MusicState.LevelMusic:
                        LevelMusic.Stop(AudioStopOptions.Immediate);
                        LevelMusic.Dispose();
                        break;
                    case MusicState.LevelClearMusic:
                        LevelClearMusic.Stop(AudioStopOptions.Immediate);
                        LevelClearMusic.Dispose();
                        break;
                    case MusicState.BossMusic:
                        BossMusic.Stop(AudioStopOptions.Immediate);
                        BossMusic.Dispose();
                        break;
                }
            }
        }

        /**
         *  Other functions
         */
        public static Cue PlaySound(string cueName)
        {
            // Each call gets a new cue from the sound bank. It is returned so the caller can stop
            // it or set its variables later.
            Cue cue = soundBank.GetCue(cueName);
            cue.Play();
            return cue;
        }

        /**
         *  Set the music state for crossfading the audio
         */
        public static void SetState(MusicState state)
        {
            // Asking for the current theme is ignored even while another change is pending, so
            // that pending change still goes ahead.
            if (m_CurrentState != state && m_DesiredState != state)
            {
                m_DesiredState = state;
            }
        }
    }
}
