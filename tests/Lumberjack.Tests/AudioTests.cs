/*
 * Checks the game's Audio class by reading its private cue and category fields and stepping
 * Audio.Update by hand. It covers a menu-to-level crossfade, that every cue name the game plays is
 * in the loaded banks, and that the options' music volume reaches the music category.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Lumberjack.Tests
{
    [Collection("Game")]
    public class AudioTests
    {
        public AudioTests(GameFixture game)
        {
        }

        /// <summary>
        /// Reads a private static Cue field of Audio by name; GameplayTests also uses it to check
        /// which theme is playing.
        /// </summary>
        internal static Cue Theme(string name)
        {
            return (Cue)typeof(Audio).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// Each pass is one update with 0.1 s elapsed and zero total time, so Run(0.5f) is five
        /// updates (t = 0 to 0.4).
        /// </summary>
        static void Run(float seconds)
        {
            for (float t = 0; t < seconds; t += 0.1f)
                Audio.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1)));
        }

        [Fact]
        public void MenuThemeCrossfadesIntoTheLevelTheme()
        {
            Audio.SetState(MusicState.MenuMusic);
            Run(1.2f);
            Cue menu = Theme("MenuMusic");
            Assert.True(menu.IsPlaying);

            // Half a second into the crossfade both themes play at a middle volume, and after
            // about 0.8 s more the menu theme has stopped.
            Audio.SetState(MusicState.LevelMusic);
            Run(0.5f);
            Cue level = Theme("LevelMusic");
            Assert.True(level.IsPlaying);
            Assert.True(menu.IsPlaying);
            Assert.InRange(level.GetVariable("Volume"), 0.3f, 0.7f);
            Assert.InRange(menu.GetVariable("Volume"), 0.3f, 0.7f);

            Run(0.8f);
            Assert.True(level.IsPlaying);
            Assert.False(menu.IsPlaying);
        }

        [Fact]
        public void EveryCueTheGamePlaysIsInTheBanks()
        {
            foreach (string cue in new[] { "Menu Theme", "Level Theme", "Level Clear Theme", "Boss Theme", "hit_wood", "hit_flesh", "raccoon", "whoosh", "footstep_dirt", "axeGet", "chainStart", "chainsawIdle", "chainAttack01", "chainAttack02" })
            {
                Cue played = Audio.PlaySound(cue);
                Assert.True(played.IsPlaying, cue);
                played.Stop(AudioStopOptions.Immediate);
            }
        }

        [Fact]
        public void TheMusicVolumeFromTheOptionsReachesTheMusicCategory()
        {
            Globals.MUSIC_VOLUME = 0.4f;
            Run(0.1f);

            object music = typeof(Audio).GetField("musicCategory", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            float[] volume = (float[])music.GetType().GetField("_volume", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(music);
            Assert.Equal(0.4f, volume[0]);
        }
    }
}
