/*
 * Drives whole game scenarios through the shared fixture: a new game, finishing levels, the
 * trial's end, death and restart, pausing, a second player joining and leaving, the auto tester
 * and the boss level. It also makes direct checks on breakables, the stag's rush and circle
 * colliders. Tests set positions, health and save data through SceneManager.SceneObjects and
 * Globals instead of playing, then step frames until the expected screen is on top. Dispose puts
 * back the auto tester, the trial state and the main menu after each test, so every test starts
 * from the same place.
 */
using System;
using System.Diagnostics;
using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Lumberjack.Tests
{
    [Collection("Game")]
    public class GameplayTests : IDisposable
    {
        readonly GameFixture game;

        public GameplayTests(GameFixture game)
        {
            this.game = game;
        }

        public void Dispose()
        {
            AutoTester.Enabled = false;
            Guide.MarkBoughtForTest(false);
            game.ResetToMainMenu();
        }

        /// <summary>
        /// The first Player in the scene; after a restart this is a new object, which the death
        /// test relies on.
        /// </summary>
        Player Player
        {
            get { return game.Screens.SceneManager.SceneObjects.OfType<Player>().First(); }
        }

        /// <summary>
        /// Level indices are zero-based: StartLevel(0) plays the level whose data is
        /// level_01_demo.xml, and StartLevel(19) plays level_20.xml, as the tests below pair them.
        /// </summary>
        GameplayScreen StartLevel(int level)
        {
            Globals.CurrentSave.level = level;
            return (GameplayScreen)game.ShowOnly(new GameplayScreen());
        }

        [Fact]
        public void NewGameRunsTheIntroStoryThenTheFirstLevel()
        {
            game.ResetToMainMenu();
            Globals.CurrentSave.level = 0;
            // Enter on a fresh main menu starts the game, and the story screen comes up over a
            // gameplay screen beneath it.
            game.Press(Keys.Enter);
            game.FramesUntil(() => game.Top is StoryScreen);
            Assert.Contains(game.Screens.GetScreens(), s => s is GameplayScreen);

            // A right click skips the rest of the story.
            InputState input = new InputState();
            // MouseState takes x, y and the scroll wheel, then the left, middle and right buttons
            // and the two extra buttons, so only the right button is down here.
            input.CurrentMouseState = new MouseState(0, 0, 0, ButtonState.Released, ButtonState.Released, ButtonState.Pressed, ButtonState.Released, ButtonState.Released);
            game.Top.HandleInput(input, new GameTime());
            game.FramesUntil(() => game.Top is GameplayScreen && game.Top.ScreenState == ScreenState.Active);

            // Skipping the story leaves the first level running with no axe in hand yet.
            Assert.Equal(0, Globals.CurrentSave.level);
            Assert.False(Player.HasAxe);
        }

        [Fact]
        public void PassingTheLevelEndShowsTheSummaryThenTheNextLevelAndSavesIt()
        {
            StartLevel(0);
            Level level;
            Globals.LoadLevel("level_01_demo.xml", out level);
            Stats.SetStat("Kills", 3);

            Player.Position = new Vector2(level.LevelEnd + 10, Player.Position.Y);
            game.FramesUntil(() => game.Top is BetweenLevelsScreen);
            BetweenLevelsScreen summary = (BetweenLevelsScreen)game.Top;
            // Level index 0 shows as number 1 on the summary, with the kill count set above.
            Assert.Equal(3, summary.Kills);
            Assert.Equal(1, summary.LevelNumber);
            game.FramesFor(1.2);
            Assert.True(AudioTests.Theme("LevelClearMusic").IsPlaying);

            // The next level loads behind the summary once it has faded in, with its own limits.
            game.FramesUntil(() => Globals.CurrentSave.level == 1);
            Level next;
            Globals.LoadLevel("level_02_demo.xml", out next);
            var limits = (System.Collections.Generic.List<Vector2>)typeof(GameplayScreen).GetField("m_BottomLimits", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(game.Screens.GetScreens().OfType<GameplayScreen>().Single());
            // The gameplay screen's bottom limits must equal the next level's list without its
            // last point.
            Assert.Equal(next.BottomLimits.Take(next.BottomLimits.Count - 1), limits);
            game.Press(Keys.Space);
            game.FramesUntil(() => game.Top is GameplayScreen);
            // Space leaves the summary, and the player starts the new level left of where the old
            // one ended.
            Assert.True(Player.Position.X < level.LevelEnd);
        }

        [Fact]
        public void AfterTheFourthDemoLevelTheTrialEndsAtTheSellScreen()
        {
            game.ResetToMainMenu();
            // A summary built by hand as if the fourth level were done; with the game unbought,
            // going on from it must end at the sell screen.
            BetweenLevelsScreen summary = new BetweenLevelsScreen(new System.Collections.Generic.List<PlayerIndex> { PlayerIndex.One });
            summary.LevelNumber = 4;
            game.Screens.AddScreen(summary, PlayerIndex.One);
            game.FramesFor(1.5);

            game.Press(Keys.Space);
            game.FramesUntil(() => game.Top is SellScreen);
        }

        [Fact]
        public void ADeadPlayerThrowsTheWeaponAndSpaceRestartsTheLevel()
        {
            StartLevel(0);
            Player dead = Player;
            dead.Damage(1000);

            // Stepped at 60 updates a second, so the whole flight can be followed.
            GameTime step = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
            // The first update after the fatal damage makes the player dead and adds exactly one
            // FlyingWeapon to its sprite parts.
            dead.Update(step);
            Assert.Equal(PlayerState.Dead, dead.CurrentState);
            FlyingWeapon axe = dead.m_SpriteParts.OfType<FlyingWeapon>().Single();
            float highest = 0;
            // Ninety steps are 1.5 s; highest keeps the most negative Y offset, since up is
            // negative on screen.
            for (int i = 0; i < 90; i++)
            {
                dead.Update(step);
                highest = Math.Min(highest, axe.m_Offset.Y);
            }
            // The throw rose over 250 units, and the weapon is back at offset 0 after the flight
            // and stays there one step later.
            Assert.True(highest < -250, "thrown up");
            Assert.Equal(0, axe.m_Offset.Y);
            dead.Update(step);
            Assert.Equal(0, axe.m_Offset.Y);
            game.Frames(1);

            game.Press(Keys.Space);
            game.Frames(1);
            // Space on a dead player's level puts a new, living Player in the scene.
            Assert.NotSame(dead, Player);
            Assert.NotEqual(PlayerState.Dead, Player.CurrentState);

            // A chainsaw in hand is what flies instead.
            dead = Player;
            dead.HasChainsaw = true;
            dead.Damage(1000);
            dead.Update(step);
            Assert.Equal("Objects/get_chainsaw", dead.m_SpriteParts.OfType<FlyingWeapon>().Single().m_TextureName);
        }

        [Fact]
        public void EscapePausesAndQuitGoesBackToTheMainMenu()
        {
            StartLevel(0);

            game.Press(Keys.Escape);
            PauseMenuScreen pause = Assert.IsType<PauseMenuScreen>(game.Top);
            // With the game unbought, the pause menu starts with the unlock entry.
            Assert.Equal(new[] { "UNLOCK FULL GAME", "RESUME", "OPTIONS", "QUIT" }, GameFixture.EntryTexts(pause));
            game.Press(Keys.Enter);
            game.FramesUntil(() => game.Top is GameplayScreen);

            game.Press(Keys.Escape);
            game.Press(Keys.Down);
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            MessageBoxScreen box = Assert.IsType<MessageBoxScreen>(game.Top);
            MenuTests.Accept(box);
            game.FramesUntil(() => game.Top is MainMenuScreen);
        }

        [Fact]
        public void StartOnAnotherPadJoinsASignedInPlayerAndBackLeaves()
        {
            StartLevel(0);
            InputState pad = new InputState();

            // Start counts as a fresh press each time because the previous pad state is empty; up
            // to three presses are allowed, stopping once a second player is in the scene.
            for (int press = 0; press < 3 && game.Screens.SceneManager.SceneObjects.OfType<Player>().Count() < 2; press++)
            {
                pad.LastGamePadStates[1] = new GamePadState();
                pad.CurrentGamePadStates[1] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(Buttons.Start), new GamePadDPad());
                game.Top.HandleInput(pad, new GameTime());
            }
            Assert.Contains(Gamer.SignedInGamers, g => g.PlayerIndex == PlayerIndex.Two);
            Assert.Contains(game.Screens.SceneManager.SceneObjects.OfType<Player>(), p => p.PlayerIndex == PlayerIndex.Two);

            pad.LastGamePadStates[1] = new GamePadState();
            // Back on that same pad must remove player two within two frames.
            pad.CurrentGamePadStates[1] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(Buttons.Back), new GamePadDPad());
            game.Top.HandleInput(pad, new GameTime());
            game.Frames(2);
            Assert.DoesNotContain(game.Screens.SceneManager.SceneObjects.OfType<Player>(), p => p.PlayerIndex == PlayerIndex.Two);
        }

        [Fact]
        public void TheAutoTesterWalksRightArmedAndUnhurt()
        {
            AutoTester.Enabled = true;
            StartLevel(0);
            float start = Player.Position.X;
            // The damage comes before the run; after a second the auto tester must have armed the
            // player, moved it over 20 units right and brought its health to at least 100.
            Player.Damage(50);

            game.FramesFor(1);

            Assert.True(Player.HasAxe);
            Assert.True(Player.Position.X > start + 20);
            Assert.True(Player.Health >= 100);
        }

        [Fact]
        public void TheBossLevelRunsItsWavesToTheStagAndEndsInTheOutro()
        {
            // The boss level is played as a bought game; Dispose puts the trial state back.
            Guide.MarkBoughtForTest(true);
            game.Frames(1);
            GameplayScreen boss = StartLevel(19);
            Level level;
            Globals.LoadLevel("level_20.xml", out level);

            // At x = 2900 the player must set off every boulder within two frames.
            Player.Position = new Vector2(2900, Player.Position.Y);
            game.Frames(2);
            Assert.All(game.Screens.SceneManager.SceneObjects.OfType<Boulder>(), b => Assert.True(b.Triggered));

            // Each wave comes once the one before is down; the stag joins after the sixth.
            Stag stag = game.Screens.SceneManager.SceneObjects.OfType<Stag>().Single();
            // waves counts frames that found living non-stag enemies, each of which is killed at
            // once, so the count is at least the number of waves; the loop gives up after 120 s of
            // real time.
            int waves = 0;
            Stopwatch clock = Stopwatch.StartNew();
            while (!stag.Triggered && clock.Elapsed.TotalSeconds < 120)
            {
                var enemies = game.Screens.SceneManager.SceneObjects.OfType<Enemy>().Where(e => !(e is Stag) && e.CurrentState != EnemyState.Dying).ToList();
                if (enemies.Count > 0)
                    waves++;
                foreach (Enemy enemy in enemies)
                    enemy.Damage(10000);
                game.Frames(1);
            }
            Assert.True(stag.Triggered);
            Assert.True(waves >= 6);

            // Killing the stag and then passing the level end brings up the outro story, with the
            // main menu at the bottom of the stack.
            stag.Damage(100000);
            game.Frames(2);
            Player.Position = new Vector2(level.LevelEnd + 10, Player.Position.Y);
            game.FramesUntil(() => game.Top is StoryScreen);
            Assert.IsType<MainMenuScreen>(game.Screens.GetScreens()[0]);
        }

        [Fact]
        public void AHiddenBreakableStaysPutWhileItShakes()
        {
            StartLevel(0);
            Breakable breakable = game.Screens.SceneManager.SceneObjects.OfType<Breakable>().First();
            Vector2 position = breakable.Position;
            // One hit and one update start the shake; two draws while hidden must not move the
            // breakable.
            breakable.Hit(1);
            breakable.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));
            breakable.Visible = false;

            breakable.Draw(new GameTime(), game.Screens.SpriteBatch);
            breakable.Draw(new GameTime(), game.Screens.SpriteBatch);
            Assert.Equal(position, breakable.Position);
        }

        /// <summary>
        /// Subclasses Stag to reach its state methods and run one rush by hand: two ticks, first
        /// 100 left of the target, then 100 right of it.
        /// </summary>
        class RushingStag : Stag
        {
            public EnemyState RushPast(Vector2 target)
            {
                Init();
                SetTarget(target);
                SetState(EnemyState.Attacking);
                OnEnterState(EnemyState.Attacking);
                GameTime step = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
                Position = target - new Vector2(100, 0);
                TickState(EnemyState.Attacking, step);
                Position = target + new Vector2(100, 0);
                TickState(EnemyState.Attacking, step);
                // Once past the target, the desired state must have gone back to Idle.
                return m_DesiredState;
            }
        }

        [Fact]
        public void TheStagsRushEndsOncePastItsTarget()
        {
            Assert.Equal(EnemyState.Idle, new RushingStag().RushPast(new Vector2(500, 400)));
        }

        [Fact]
        public void CirclesOnTheSameCentreStillNameEachOther()
        {
            // Same centre and radius, the second in the sensor group: a records the contact by the
            // sensor's ID yet gets no push, its response magnitude staying 0.
            CircleCollider a = new CircleCollider { Center = new Vector2(10, 10), Radius = 5 };
            CircleCollider sensor = new CircleCollider { Center = new Vector2(10, 10), Radius = 5, GroupID = CollisionGroup.SENSOR };

            a.ApplyCollision(Collision.CheckCollision(a, sensor));
            Assert.True(a.IsCollidingWith(sensor.ColliderID));
            Assert.Equal(0, a.ResponseAccumulator.Magnitude);
        }

        [Fact]
        public void TheAxeIsPickedUpAndItsSwingsHurtAnEnemy()
        {
            StartLevel(0);
            Item axe = game.Screens.SceneManager.SceneObjects.OfType<Axe>().Single();
            Player.Position = axe.Position;
            game.FramesUntil(() => Player.HasAxe, 5);

            Raccoon raccoon = game.Screens.SceneManager.SceneObjects.OfType<Raccoon>().First();
            float health = raccoon.Health;
            // Swings until the raccoon's health drops, at most ten times, each a Z press followed
            // by 0.3 s of frames.
            for (int swing = 0; swing < 10 && raccoon.Health == health; swing++)
            {
                // Off the raccoon's line by a little: a centre right on the attack line is no hit.
                Player.Position = raccoon.Position - new Vector2(90, 10);
                game.Press(Keys.Z);
                game.FramesFor(0.3);
            }
            Assert.True(raccoon.Health < health);
        }
    }
}
