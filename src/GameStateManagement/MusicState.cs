namespace GameStateManagement
{
    public enum MusicState
    {
        /// <summary>
        /// Only one menu state exists in this namespace.
        /// </summary>
        MenuMusic    // title screen
    }
}
