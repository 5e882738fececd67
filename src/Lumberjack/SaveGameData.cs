/*
 * Holds the values a saved game keeps: audio volumes, the rumble setting, level and upgrades. A
 * new record starts at 0.75 volume with rumble on, level 0, no boosts and no revive.
 */
namespace Lumberjack
{
    public class SaveGameData
    {
        public float musicVolume;
        public float soundVolume;
        public bool rumbleEnabled;
        public int level;
        public float healthBoost;
        public float speedBoost;
        public bool hasRevive;

        public SaveGameData()
        {
            musicVolume = 0.75f;
            soundVolume = 0.75f;
            rumbleEnabled = true;
            level = 0;
            healthBoost = 0.0f;
            speedBoost = 0.0f;
            hasRevive = false;
        }
    }
}
