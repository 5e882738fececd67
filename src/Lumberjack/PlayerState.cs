/*
 * Lists player action states, ending with a NULL sentinel.
 */
namespace Lumberjack
{
    public enum PlayerState
    {
        Idle,
        Running,
        LightAttacking,
        HeavyAttacking,
        PickupAxe,
        PickupChainsaw,
        Dead,

        NULL
    }


}
