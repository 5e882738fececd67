/*
 * Holds the settings for one kind of particle: start and end colour and alpha, gravity, and base
 * values with matching range fields for angle, distance, duration and angular velocity. The
 * constructor sets nothing, so unset fields stay zero or null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Lumberjack
{
    public class ParticleType
    {
        public string name;
        public int[] frames;
        public float startAlpha;
        public float endAlpha;
        public Color startColor;
        public Color endColor;
        public Vector2 gravity;
        public float angle;
        public float distance;
        public float duration;
        public float angleRange;
        public float distanceRange;
        public float durationRange;
        public float angularVelocity;
        public float angularVelocityRange;

        public ParticleType()
        {
        }
    }
}
