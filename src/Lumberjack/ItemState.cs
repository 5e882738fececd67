namespace Lumberjack
{
    public enum ItemState
    {
        NotHeld,
        Held,

        /// <summary>
        /// Sentinel for an item with no state set.
        /// </summary>
        NULL    // first value above counts up                // counting up is based on first value in list
    }


}
