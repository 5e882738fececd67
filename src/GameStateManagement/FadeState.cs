namespace GameStateManagement
{
    /// <summary>
    /// These are the different states of fading
    /// </summary>
    public enum FadeState
    {
        FadeIn,
        FadeOut,
        /// <summary>
        /// Default once a fade in or out has finished.
        /// </summary>
        NoFade
    }
}
