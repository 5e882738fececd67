/*
 * Lists the eleven enemy kinds, followed by a trailing NULL sentinel value.
 */
namespace Lumberjack
{
    public enum EnemyType
    {
        Barbarian,
        Bear,
        Hobo,
        Hunter,
        Raccoon,
        Porcupine,
        Sawbot,
        Rascal,
        Shieldboy,
        Stag,
        Wolf,

        NULL
    }
}
