namespace GameStateManagement
{
    /// <summary>
    /// The different playstates available in the game
    /// </summary>
    public enum PlayState
    {
        Playing,     // this can be a varies set of
        /// <summary>
        /// Sentinel meaning no play state has been set.
        /// </summary>
        NULL        // first value above counts up                // counting up is based on first value in list
    }
}
