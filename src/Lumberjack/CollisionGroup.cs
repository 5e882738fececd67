/*
 * Lists collision groups; ALL comes first, so it is the default.
 */
namespace Lumberjack
{
    public enum CollisionGroup
    {
        ALL,
        PLAYER,
        ENEMY,
        TERRAIN,
        SENSOR,
    }

}
