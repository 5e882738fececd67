namespace Lumberjack
{
    public enum MusicState
    {
        MenuMusic,    // title screen
        LevelMusic, // gameplay
        LevelClearMusic, // clear level
        BossMusic,  // boss fight

        /// <summary>
        /// Sentinel meaning no track state set.
        /// </summary>
        NULL        // first value above counts up                // counting up is based on first value in list
    }
}
