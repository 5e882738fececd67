namespace Lumberjack
{
    /// <summary>
    /// These are the things that can happen when an animation finishes
    /// </summary>
    public enum OnFinishAnimation
    {
        Stop,           // just stop playing
        Loop,           // loop back to the start
        Rewind,         // rewinds the animation
        RewindLoop,     // rewinds then loops        - currently this actually plays it backwards

        NULL
    }


}
