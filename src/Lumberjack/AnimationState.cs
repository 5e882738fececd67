namespace Lumberjack
{
    /// <summary>
    /// These are the animation states you can be in
    /// </summary>
    public enum AnimationState
    {
        Stopped,
        Playing,
        Rewinding,

        /// <summary>
        /// Sentinel marking no state; it sits just after the real states.
        /// </summary>
        NULL    // first value above counts up                // counting up is based on first value in list
    }


}
