/*
 * Lists the phases of a rumble, from waiting through fade out.
 */
namespace Lumberjack
{
    public enum RumbleState
    {
        Waiting,       
        FadeIn,  
        Sustain,
        FadeOut,
        Dead            // removed
    }


}
