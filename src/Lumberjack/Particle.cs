/*
 * A plain mutable record of one particle's state, with public fields and an empty constructor.
 * Every value starts at its type default until whoever creates the particle sets it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lumberjack
{
    public class Particle
    {
        public static int instanceCounter;

        public ParticleType controller;
        public Vector2 position;
        public float angle;
        public Color color;
        public Vector2 velocity;
        public float angularVelocity;
        public float scale;
        public float timer;
        public float duration;
        public int texture;
        public int emitY;
        public bool hitGround;
        public float delay;
        
        public Particle()
        {
        }
    }
}
