/*
 * Lists which weapon is held; None comes first, so it is the default.
 */
namespace Lumberjack
{
    public enum WeaponState
    {
        None,
        Axe,
        Chainsaw,
    }
}
