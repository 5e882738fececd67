/*
 * Steps AutoTester.Update by hand to check that its attack delay counts down to zero and stops
 * there, and that its attack toggle flips at a steady pace.
 */
using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace Lumberjack.Tests
{
    [Collection("Game")]
    public class AutoTesterTests
    {
        static void Run(float seconds)
        {
            // Starting half a step in keeps every t well clear of the bound, so Run(0.5f) is five
            // 0.1 s updates and Run(1.5f) fifteen.
            for (float t = 0.05f; t < seconds; t += 0.1f)
                AutoTester.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1)));
        }

        [Fact]
        public void UpdateCountsTheAttackDelayDownAndTogglesAtASteadyPace()
        {
            AutoTester.Init();
            AutoTester.AttackDelay = 0.75f;

            Run(0.5f);
            Assert.InRange(AutoTester.AttackDelay, 0.2f, 0.3f);
            Run(0.5f);
            Assert.Equal(0.0f, AutoTester.AttackDelay);
            Assert.False(AutoTester.AttackToggler);

            Run(0.6f);
            Assert.True(AutoTester.AttackToggler);
            Run(1.5f);
            Assert.False(AutoTester.AttackToggler);
            Run(1.5f);
            Assert.True(AutoTester.AttackToggler);
        }
    }
}
