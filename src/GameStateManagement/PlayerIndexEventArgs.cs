using System;
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// Event data that carries the PlayerIndex which raised the event; read-only after
    /// construction.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        PlayerIndex playerIndex;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        // Property for retrieving the PlayerIndex when required
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
