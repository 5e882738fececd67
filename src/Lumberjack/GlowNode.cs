/*
 * A plain data holder for one glowing point, with position, velocity, alpha, an integer state and
 * scale, and no behaviour of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Lumberjack
{
    public class GlowNode
    {
        public Vector2 position;
        public Vector2 velocity;
        public float alpha;
        public int state;
        public float scale;

        public GlowNode()
        {
        }
    }
}
