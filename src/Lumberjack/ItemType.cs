/*
 * Lists item kinds, including the Bacon pickup, plus a NULL sentinel.
 */
namespace Lumberjack
{
    public enum ItemType
    {
        Axe,
        Chainsaw,
        BearTrap,
        Bacon,
        Beer,
        Syrup,
        NULL
    }
    


}
