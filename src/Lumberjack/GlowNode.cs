using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Lumberjack
{
    /// <summary>
    /// Glow particle data with position, velocity, alpha, a state number and a scale.
    /// </summary>
    public class GlowNode
    {
        public Vector2 p;
        public Vector2 v;
        public float a;
        public int state;
        public float scale;

        public GlowNode()
        {
        }
    }
}
