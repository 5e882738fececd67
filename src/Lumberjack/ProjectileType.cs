/*
 * Lists projectile kinds, rock and arrow, plus a NULL sentinel.
 */
namespace Lumberjack
{
    public enum ProjectileType
    {
        Rock,
        Arrow,

        NULL
    }
}
