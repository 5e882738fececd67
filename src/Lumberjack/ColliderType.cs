/*
 * Lists collider shapes; NULL comes first, so it is the default.
 */
namespace Lumberjack
{

public enum ColliderType
{
    NULL,

    LINE,
    CIRCLE
}

}
