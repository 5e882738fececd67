/*
 * Lists breakable object kinds, with NULL as a trailing sentinel.
 */
namespace Lumberjack
{
    public enum BreakableType
    {
        Barricade,
        FallenTree,
        RollingLog,
        ChoppingTree,

        NULL
    }


}
