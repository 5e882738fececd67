/*
 * Lists enemy behaviour states, ending with a NULL sentinel.
 */
namespace Lumberjack
{
    public enum EnemyState
    {
        Idle,
        Running,
        Attacking,
        Dying,
        NULL
    }


}
