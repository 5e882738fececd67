/*
 * Loads every full and demo level file through Globals.LoadLevel and checks what gameplay relies
 * on: the level number, a single player start, ordered limits and the axe flag. It also checks
 * that the files together use every enemy, item, breakable and scene object kind listed. A third
 * test checks which file name Globals.QueryLevelFilename gives for an index, in and out of the
 * trial.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Lumberjack.Tests
{
    [Collection("Game")]
    public class LevelTests
    {
        public LevelTests(GameFixture game)
        {
        }

        /// <summary>
        /// Yields pairs of file name and expected zero-based level number: the twenty full levels
        /// come first, so index 19 is level_20.xml, then the four demo levels, whose numbers
        /// restart at 0; for example i = 3 in the second loop gives level_04_demo.xml with number
        /// 3.
        /// </summary>
        static IEnumerable<object[]> Files()
        {
            for (int i = 0; i < 20; i++)
                yield return new object[] { string.Format("level_{0:D2}.xml", i + 1), i };
            for (int i = 0; i < 4; i++)
                yield return new object[] { string.Format("level_{0:D2}_demo.xml", i + 1), i };
        }

        [Fact]
        public void EveryLevelFileLoadsWithWhatGameplayNeeds()
        {
            foreach (object[] file in Files())
            {
                Level level;
                Assert.True(Globals.LoadLevel((string)file[0], out level), (string)file[0]);

                int number = (int)file[1];
                Assert.Equal(number, level.LevelNumber);
                Assert.Single(level.PlayerStarts);
                Assert.True(level.TopLimits.Count >= 2 && level.BottomLimits.Count >= 2);
                Assert.True(level.TopLimits[0].Y < level.BottomLimits[0].Y);
                // The player must start on X between the left start limit and the level end.
                Assert.True(level.LevelEnd > level.PlayerStarts[0].Position.X);
                Assert.True(level.LevelStartLimit < level.PlayerStarts[0].Position.X);
                // Only level number 0 starts without the axe; every later level, full or demo, has
                // it.
                Assert.True(level.PlayerHasAxe == (number > 0), "the axe is picked up in the first level only");
            }
        }

        [Fact]
        public void TheLevelsHoldEveryKindTheSerializerKnows()
        {
            // The LoadLevel result is ignored here because the first test covers load failures; a
            // null level would throw in the query below.
            List<Level> levels = Files().Select(f => { Level l; Globals.LoadLevel((string)f[0], out l); return l; }).ToList();
            // Missing lists count as empty, and the set keeps runtime type names, so a kind counts
            // once it appears in any level.
            HashSet<string> kinds = new HashSet<string>(levels.SelectMany(l =>
                (l.EnemyList ?? new List<Enemy>()).Cast<object>()
                .Concat(l.ItemList ?? new List<Item>())
                .Concat(l.BreakableList ?? new List<Breakable>())
                .Concat(l.SceneObjects ?? new List<SceneObject>()))
                .Select(o => o.GetType().Name));

            foreach (string kind in new[] { "Raccoon", "Hobo", "Rascal", "Wolf", "Porcupine", "Shieldboy", "Sawbot", "Barbarian", "Hunter", "Bear", "Stag",
                "Axe", "Chainsaw", "Beer", "Bacon", "Syrup", "BearTrap", "ChoppingTree", "FallenTree", "RollingLog", "Barricade", "Boulder", "Glowies" })
                Assert.Contains(kind, kinds);
            Assert.Contains(levels, l => l.CameraTargets != null && l.CameraTargets.Count > 0);

            // Index 19 is level_20.xml, the last full level.
            Level boss = levels[19];
            Assert.Single(boss.EnemyList.OfType<Stag>());
            Assert.True(boss.SceneObjects.OfType<Boulder>().Count() >= 4);
            Assert.True(boss.BottomLimits.Last().X > 2835 && boss.LevelEnd > 2835);
        }

        [Fact]
        public void TheTrialKnowsOnlyTheFourDemoLevels()
        {
            Globals.TRIAL = true;
            // In the trial, index 3 maps to the last demo file and index 4 to an empty name.
            Assert.Equal("level_04_demo.xml", Globals.QueryLevelFilename(3));
            Assert.Equal("", Globals.QueryLevelFilename(4));

            // After a purchase TRIAL is copied from Guide.IsTrialMode, and the same indices map to
            // the full files.
            Guide.MarkBoughtForTest(true);
            Globals.TRIAL = Guide.IsTrialMode;
            Assert.Equal("level_05.xml", Globals.QueryLevelFilename(4));
            Assert.Equal("level_20.xml", Globals.QueryLevelFilename(19));

            // The trial is restored because the tests in the "Game" collection share one fixture
            // and its state.
            Guide.MarkBoughtForTest(false);
            Globals.TRIAL = Guide.IsTrialMode;
        }
    }
}
