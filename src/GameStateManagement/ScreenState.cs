namespace GameStateManagement
{
    /// <summary>
    /// These tell the state of screen creation and deletion
    /// </summary>
    public enum ScreenState
    {
        /// <summary>
        /// A screen moves through these states in order as it is shown and hidden.
        /// </summary>
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
