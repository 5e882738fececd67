using Microsoft.Xna.Framework;

namespace Lumberjack
{
    /// <summary>
    /// A player start location
    /// </summary>
    public struct PlayerStart
    {
        /// <summary>
        /// An int that shadows the XNA PlayerIndex type name within this struct.
        /// </summary>
        public int PlayerIndex;
        public Vector2 Position;
    }
}
