using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

namespace Lumberjack {
// a bundling of all the different attributes and counting up a level
// used when (de)serializing levels to/from XML
public struct Level
{
    /// <summary>
    /// Struct fields: a default Level has null lists and zero numbers.
    /// </summary>
    public int LevelNumber;                // overall level number
    public bool PlayerHasChainsaw;
    public bool PlayerHasAxe;

    /// <summary>
    /// List of scene objects (background objects) to be added to the scene graph
    /// </summary>
    public List<SceneObject> SceneObjects;

    /// <summary>
    /// List of pbhysics objects (projectiles, blocks, terrain, etc.) to be added to the physics object list
    /// </summary>
    public List<Enemy> EnemyList;
    /// <summary>
    /// Items and breakables are kept in separate lists from enemies, by type.
    /// </summary>
    public List<Item> ItemList;
    public List<Breakable> BreakableList;

    /// <summary>
    /// List of top limits and bottom limits points to be used
    /// for calculating where players can go
    /// </summary>
    public List<Vector2> TopLimits;
    /// <summary>
    /// Paired with TopLimits to bound vertical movement along the level.
    /// </summary>
    public List<Vector2> BottomLimits;

    /// <summary>
    /// List of player start locations
    /// </summary>
    public List<PlayerStart> PlayerStarts;

    /// <summary>
    /// List of camera toggel locations, and target locations
    /// </summary>
    public List<CameraState> CameraTargets;

    /// <summary>
    /// The end of the level. Will likely be the size of one full level
    /// </summary>
    public float LevelEnd;

    /// <summary>
    /// You will be unable to go to the left past this
    /// </summary>
    public float LevelStartLimit;
}

}
