/*
 * Holds the program's shared state as static fields, including display size, player count,
 * volumes, rumble and mode flags, along with the helpers that use it. Save data goes to an
 * EasyStorage PlayerSaveDevice as XML, in container "SaveData", file "SaveGame01"; level layouts
 * are XML files under Content/Levels. InitSaveDevice must run first: SaveGame and LoadGame return
 * false while no device exists, and Save and Load dereference it directly. SaveGame copies the
 * volume and rumble globals into the save and LoadGame copies them back, which keeps those fields
 * paired with the stored data. It also maps level numbers to file names and titles and provides
 * random-range helpers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using EasyStorage;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;

namespace Lumberjack
{
    class Globals
    {
        /// <summary>
        /// One shared generator for RandIntRange and RandFloatRange.
        /// </summary>
        private static Random Random = new Random();
        public static bool PC_CONTROLS = false;
        public static bool DEBUG = false;
        public static bool TRIAL = false;
        public static int SCREEN_WIDTH = 1280;
        public static int SCREEN_HEIGHT = 720;
        /// <summary>
        /// Built once when the class initializes, from the 1280 × 720 defaults; later changes to
        /// SCREEN_WIDTH or SCREEN_HEIGHT do not update it.
        /// </summary>
        public static Rectangle SCREEN_RECT = new Rectangle(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT);
        public static GraphicsDevice GraphicsDevice;
        /// <summary>
        /// Base co-op damage factor, divided by the number of extra players in QueryDamageModifier.
        /// </summary>
        private static float COOP_DAMAGE_MODIFIER = 0.75f;
        public static int NUMBER_OF_PLAYERS = 1;
        public static float MUSIC_VOLUME = 0.3f;
        public static float SOUND_VOLUME = 0.5f;
        public static bool RUMBLE_ACTIVE = true;
        public static bool SaveGamesEnabled = true;


        public static PlayerSaveDevice saveDevice;

        public static SaveGameData CurrentSave;

        /// <summary>
        /// Creates the per-player save device, adds it to the game's components and prompts for
        /// storage. A cancelled selector is answered with the Nothing response and a disconnect
        /// with Force, both aimed at the same player. CurrentSave then starts as a fresh default
        /// object.
        /// </summary>
        public static void InitSaveDevice(PlayerIndex player, Game game)
        {
            var device = new PlayerSaveDevice(player);
            game.Components.Add(device);
            Globals.saveDevice = device;

            device.DeviceSelectorCanceled += (s, e) =>
            {
                e.Response = SaveDeviceEventResponse.Nothing;
                e.PlayerToPrompt = player;
            };

            device.DeviceDisconnected += (s, e) =>
            {
                e.Response = SaveDeviceEventResponse.Force;
                e.PlayerToPrompt = player;
            };

            device.PromptForDevice();

            // These completion handlers are attached after the prompt and have empty bodies.
            saveDevice.SaveCompleted += saveDevice_SaveCompleted;
            saveDevice.LoadCompleted += saveDevice_LoadCompleted;

            CurrentSave = new SaveGameData();  

            SaveDeviceInitialized = true;
        }

        static void saveDevice_SaveCompleted(object sender, FileActionCompletedEventArgs args)
        {
        }

        static void saveDevice_LoadCompleted(object sender, FileActionCompletedEventArgs args)
        {
        }



        /// <summary>
        /// Returns true once the Save call comes back without throwing. A disabled save system, a
        /// missing device, a device that is not ready or any exception gives false. Before writing,
        /// the current volume and rumble globals are stamped into data, so the caller's object
        /// changes as well.
        /// </summary>
        public static bool SaveGame(SaveGameData data)
        {
            if (!SaveGamesEnabled)
                return false;

            if (saveDevice == null)
                return false;

            try
            {
                if (saveDevice == null)
                    return false;

                if (saveDevice.IsReady)
                {
                    data.rumbleEnabled = Globals.RUMBLE_ACTIVE;
                    data.musicVolume = Globals.MUSIC_VOLUME;
                    data.soundVolume = Globals.SOUND_VOLUME;

                    // The whole object is serialized as XML into SaveGame01 in the SaveData
                    // container.
                    saveDevice.Save("SaveData", "SaveGame01", stream =>
                    {
                        var serializer = new XmlSerializer(typeof(SaveGameData));
                        serializer.Serialize(stream, data);
                    });
                    return true;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Always hands back a usable object. Disabled saves, no device, trial mode, a device that
        /// is not ready and any exception each yield a new SaveGameData and return false. Only a
        /// successful read returns true, after the loaded volumes and rumble flag overwrite the
        /// globals.
        /// </summary>
        public static bool LoadGame(out SaveGameData data)
        {
            if (!SaveGamesEnabled)
            {
                data = new SaveGameData();
                return false;
            }

            if (saveDevice == null)
            {
                data = new SaveGameData();
                return false;
            }

            // Trial mode never reads a save, even when one exists.
            if (TRIAL)
            {
                data = new SaveGameData();
                return false;
            }

            try
            {

                if (saveDevice.IsReady)
                {
                    SaveGameData holder = new SaveGameData();
                    // On first run there is no file yet, so a default one is written, carrying the
                    // current volume and rumble globals, and false tells the caller nothing was
                    // loaded.
                    if (!saveDevice.FileExists("SaveData", "SaveGame01"))
                    {
                        data = new SaveGameData();
                        SaveGame(data);
                        return false;
                    }
                        

                    // holder keeps its default value unless this callback has assigned it by the
                    // time Load returns.
                    saveDevice.Load("SaveData", "SaveGame01", stream =>
                    {
                        var serializer = new XmlSerializer(typeof(SaveGameData));
                        holder = (SaveGameData)serializer.Deserialize(stream);
                    });

                    data = holder;
                    // Stored settings take effect at once by overwriting the globals that the
                    // options screen reads and edits.
                    MUSIC_VOLUME = data.musicVolume;
                    SOUND_VOLUME = data.soundVolume;
                    RUMBLE_ACTIVE = data.rumbleEnabled;

                    return true;
                }
                else
                {
                    data = new SaveGameData();
                    return false;
                }
            }
            catch
            {
                data = new SaveGameData();
                return false;
            }
        }

        /// <summary>
        /// Reads Content/Levels/ plus levelname from the title container and deserializes a Level.
        /// A missing file or bad XML returns false with level set to default(Level).
        /// </summary>
        public static bool LoadLevel(string levelname, out Level level)
        {
            try
            {
                string basename = @"Content/Levels/";
                string filename = basename + levelname;


                    XmlSerializer serializer = new XmlSerializer(typeof(Level));
                    using (Stream stream = TitleContainer.OpenStream(filename))
                    {
                        level = (Level)serializer.Deserialize(stream);
                    }

                return true;
            }
            catch
            {
                level = default(Level);
                return false;
            }
        }

        /// <summary>
        /// Writes to the relative path Content/Levels/ plus levelname through a plain FileStream,
        /// resolved against the process's current directory rather than the title container.
        /// FileMode.Create truncates an existing file, and any exception gives false.
        /// </summary>
        public static bool SaveLevel(string levelname, Level level)
        {
            try
            {
                string basename = @"Content/Levels/";
                string filename = basename + levelname;


                    using (Stream stream = new FileStream(filename, FileMode.Create))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(Level));
                        serializer.Serialize(stream, level);
                    }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Requires InitSaveDevice to have run. Writes savestring as a single line through
        /// SaveAsync, so true means the write was queued, not that it finished.
        /// </summary>
        public static bool Save(string containerName, string filename, string savestring)
        {
            if (saveDevice.IsReady)
            {

                saveDevice.SaveAsync(containerName, filename, stream =>
                {
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        writer.WriteLine(savestring);
                    }
                });
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Requires InitSaveDevice to have run. Only the first line of the file is returned; it
        /// stays empty if the callback never assigns holder, and ReadLine gives null for an empty
        /// file.
        /// </summary>
        public static bool Load(string containerName, string filename, out string loadstring)
        {
            if (saveDevice.IsReady)
            {
                loadstring = "";
                string holder = "";

                saveDevice.Load(containerName, filename, stream =>
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        holder = reader.ReadLine();
                    }
                });

                loadstring = holder;
                return true;
            }
            else
            {
                loadstring = "";
                return false;
            }
        }

        /// <summary>
        /// A single player takes full damage. Otherwise 0.75 is split across the extra players: 2
        /// players give 0.75, 3 give 0.375 and 4 give 0.25.
        /// </summary>
        public static float QueryDamageModifier()
        {
            if (NUMBER_OF_PLAYERS == 1)
                return 1.0f;

            return COOP_DAMAGE_MODIFIER / (NUMBER_OF_PLAYERS - 1);
        }

        /// <summary>
        /// Trial mode offers demo files for levels 0 to 3 only, while the full game covers 0 to 19.
        /// Any other number, including negatives, gives an empty string.
        /// </summary>
        public static string QueryLevelFilename(int levelNumber)
        {
            if (TRIAL)
            {
                switch (levelNumber)
                {
                    case 0:
                        return "level_01_demo.xml";
                    case 1:
                        return "level_02_demo.xml";
                    case 2:
                        return "level_03_demo.xml";
                    case 3:
                        return "level_04_demo.xml";
                    default:
                        return "";
                }
            }

            switch (levelNumber)
            {
                case 0:
                    return "level_01.xml";
                case 1:
                    return "level_02.xml";
                case 2:
                    return "level_03.xml";
                case 3:
                    return "level_04.xml";
                case 4:
                    return "level_05.xml";
                case 5:
                    return "level_06.xml";
                case 6:
                    return "level_07.xml";
                case 7:
                    return "level_08.xml";
                case 8:
                    return "level_09.xml";
                case 9:
                    return "level_10.xml";
                case 10:
                    return "level_11.xml";
                case 11:
                    return "level_12.xml";
                case 12:
                    return "level_13.xml";
                case 13:
                    return "level_14.xml";
                case 14:
                    return "level_15.xml";
                case 15:
                    return "level_16.xml";
                case 16:
                    return "level_17.xml";
                case 17:
                    return "level_18.xml";
                case 18:
                    return "level_19.xml";
                case 19:
                    return "level_20.xml";
            }

            return "";
        }

        /// <summary>
        /// Titles for levels 1 to 19; level 0 and numbers outside 0..19 give an empty string.
        /// </summary>
        public static string QueryLevelFunnyName(int levelNumber)
        {
            switch (levelNumber)
            {
                case 0:
                    return "";
                case 1:
                    return "RACCOON CITY";
                case 2:
                    return "DIRTY HOBOS";
                case 3:
                    return "DON'T THROW STONES";
                case 4:
                    return "WHO LET THE WOLVES OUT";
                case 5:
                    return "SONIC THE PORCUPINE";
                case 6:
                    return "CHILLTOWN";
                case 7:
                    return "HURDLES";
                case 8:
                    return "THE SHIELD";
                case 9:
                    return "FOREST CHAINSAW MASSACRE";
                case 10:
                    return "SAWDOMY";
                case 11:
                    return "IT'S BARBARIC";
                case 12:
                    return "CHOP";
                case 13:
                    return "DEAD ANIMAL TRAPS";
                case 14:
                    return "HIGH STRUNG";
                case 15:
                    return "BEAR NECESSITIES";
                case 16:
                    return "BEARLY MAKING IT";
                case 17:
                    return "IT'S A TRAP!";
                case 18:
                    return "THE LEGION";
                case 19:
                    return "FINAL BOSS";
            }

            return "";
        }

        /// <summary>
        /// Opens the Marketplace for the given player unless a Guide dialog is already showing. If
        /// that throws, an alert message box is shown instead, and a failure there is swallowed as
        /// well. Every path returns false.
        /// </summary>
        public static bool UnlockGame(PlayerIndex index)
        {
            try
            {
                    if (!Guide.IsVisible)
                        Guide.ShowMarketplace(index);
            }
            catch (Exception)
            {
                try
                {

                    if (!Guide.IsVisible)
                    {
                        int? returned = null;
                        Guide.BeginShowMessageBox("Unlock", "Unable to unlock full game with the current gamer account.", new[] { "OK" }, 0, MessageBoxIcon.Alert, result =>
                        {
                            returned = Guide.EndShowMessageBox(result);
                        }, null);
                    }
                }
                catch
                {

                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// The cast truncates toward zero, so for non-negative bounds the result lies in [min,
        /// max): min 2 and max 5 give 2, 3 or 4, never 5. With a negative min, truncation rounds
        /// toward zero rather than down, so min -3 and max 0 can return 0 from a value like -0.03.
        /// </summary>
        public static int RandIntRange(int min, int max)
        {
            return (int)(Random.NextDouble() * (max - min) + min);
        }

        /// <summary>
        /// The result lies in [min, max), since NextDouble stays below 1.
        /// </summary>
        public static float RandFloatRange(float min, float max)
        {
            return (float)Random.NextDouble() * (max - min) + min;
        }


        /// <summary>
        /// Set to true only by InitSaveDevice.
        /// </summary>
        public static bool SaveDeviceInitialized = false;
    }
}
