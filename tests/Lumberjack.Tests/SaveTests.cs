/*
 * Checks how options and progress reach the save file SaveData/SaveGame01 under the fixture's save
 * folder. The paths covered are the options screen, Globals.SaveGame and Globals.LoadGame, both in
 * and out of the trial, and the cases where the file is missing or damaged or saving is off. Buy
 * leaves the trial and waits a frame for Globals.TRIAL to follow, while Read deserializes the file
 * directly to see what was written. xUnit builds the class for each test and calls Dispose after
 * each one, which turns saving back on and returns to the trial.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using GameStateManagement;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Lumberjack.Tests
{
    [Collection("Game")]
    public class SaveTests : IDisposable
    {
        readonly GameFixture game;
        readonly string saveFile;

        public SaveTests(GameFixture game)
        {
            this.game = game;
            saveFile = Path.Combine(game.SaveFolder, "SaveData", "SaveGame01");
        }

        public void Dispose()
        {
            Globals.SaveGamesEnabled = true;
            Guide.MarkBoughtForTest(false);
            // One frame lets the game pick up the trial state again.
            game.Frames(1);
        }

        void Buy()
        {
            Guide.MarkBoughtForTest(true);
            game.Frames(1);
            Assert.False(Globals.TRIAL);
        }

        static SaveGameData Read(string file)
        {
            // A missing or malformed file throws here and fails the test.
            using (FileStream stream = File.OpenRead(file))
                return (SaveGameData)new XmlSerializer(typeof(SaveGameData)).Deserialize(stream);
        }

        [Fact]
        public void OptionsBackWritesTheVolumesEvenInTheTrial()
        {
            game.ResetToMainMenu();
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            // Down then Enter opens Options. No Buy runs, so the volumes are set and saved while
            // still in the trial.
            game.FramesUntil(() => game.Top is OptionsMenuScreen && game.Top.ScreenState == ScreenState.Active);

            Globals.MUSIC_VOLUME = 0.25f;
            Globals.SOUND_VOLUME = 0.8f;
            game.Press(Keys.Escape);

            // The file is read straight after Escape with no extra frame, so the write happens
            // while the key is handled.
            SaveGameData saved = Read(saveFile);
            Assert.Equal(0.25f, saved.musicVolume);
            Assert.Equal(0.8f, saved.soundVolume);
        }

        [Fact]
        public void OptionsAndProgressSurviveASaveAndAFreshLoad()
        {
            Buy();
            Globals.MUSIC_VOLUME = 0.2f;
            Globals.SOUND_VOLUME = 0.9f;
            Globals.RUMBLE_ACTIVE = false;
            // SaveGame stores the global options with the given progress. The globals are changed
            // afterwards, so only a load from the file can bring back 0.2, 0.9 and false.
            Assert.True(Globals.SaveGame(new SaveGameData { level = 5, hasRevive = true }));

            Globals.MUSIC_VOLUME = 1.0f;
            Globals.SOUND_VOLUME = 1.0f;
            Globals.RUMBLE_ACTIVE = true;
            SaveGameData loaded;
            Assert.True(Globals.LoadGame(out loaded));

            Assert.Equal(5, loaded.level);
            Assert.True(loaded.hasRevive);
            Assert.Equal(0.2f, Globals.MUSIC_VOLUME);
            Assert.Equal(0.9f, Globals.SOUND_VOLUME);
            Assert.False(Globals.RUMBLE_ACTIVE);
        }

        [Fact]
        public void AMissingSaveGivesDefaultsAndWritesOne()
        {
            Buy();
            // With the file gone, LoadGame reports false, hands back defaults and writes a new
            // file.
            File.Delete(saveFile);

            SaveGameData loaded;
            Assert.False(Globals.LoadGame(out loaded));

            Assert.Equal(0, loaded.level);
            Assert.False(loaded.hasRevive);
            Assert.True(File.Exists(saveFile));
        }

        [Fact]
        public void ADamagedSaveGivesDefaults()
        {
            Buy();
            // The XML is cut off inside an element, so it cannot be deserialized.
            File.WriteAllText(saveFile, "<SaveGameData><level>not a number");

            SaveGameData loaded;
            Assert.False(Globals.LoadGame(out loaded));

            Assert.Equal(0, loaded.level);
            Assert.False(loaded.hasRevive);
        }

        [Fact]
        public void TheTrialLoadsNoProgress()
        {
            Buy();
            Assert.True(Globals.SaveGame(new SaveGameData { level = 7 }));
            // Back in the trial, the saved level 7 is not returned even though it is on disk.
            Guide.MarkBoughtForTest(false);
            game.Frames(1);

            SaveGameData loaded;
            Assert.False(Globals.LoadGame(out loaded));
            Assert.Equal(0, loaded.level);
        }

        [Fact]
        public void NoSaveWritesNothing()
        {
            // The file is deleted first, so its absence proves SaveGame wrote nothing.
            File.Delete(saveFile);
            Globals.SaveGamesEnabled = false;

            Assert.False(Globals.SaveGame(new SaveGameData()));
            Assert.False(File.Exists(saveFile));
        }

        [Fact]
        public void ASavedLevelShowsContinueWhichLoadsIt()
        {
            Buy();
            Assert.True(Globals.SaveGame(new SaveGameData { level = 2 }));
            Globals.CurrentSave = null;

            GameScreen menu = game.ResetToMainMenu();
            // Continue becomes the first entry and is the one Enter picks. The unlock entry is
            // gone because the game was bought.
            game.FramesUntil(() => GameFixture.EntryTexts(menu)[0] == "Continue");
            Assert.DoesNotContain("Unlock full game", GameFixture.EntryTexts(menu));

            game.Press(Keys.Enter);
            game.FramesUntil(() => game.Top is GameplayScreen);
            // The level is read from GameplayScreen's private m_Level field.
            Level level = (Level)typeof(GameplayScreen).GetField("m_Level", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(game.Top);
            Assert.Equal(2, level.LevelNumber);
        }
    }
}
