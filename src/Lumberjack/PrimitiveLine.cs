using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lumberjack
{
    /// <summary>
    /// A strip of straight lines through a list of points, drawn by stretching a one pixel texture
    /// along each segment. Points are relative to Position; Colour tints every segment.
    /// </summary>
    public class PrimitiveLine
    {
        private Texture2D m_Pixel;
        private List<Vector2> m_Vectors;

        public Color Colour;
        public Vector2 Position;

        public PrimitiveLine(Texture2D pixel)
        {
            m_Pixel = pixel;
            m_Vectors = new List<Vector2>();
            Colour = Color.White;
            Position = Vector2.Zero;
        }

        public void ClearVectors()
        {
            m_Vectors.Clear();
        }

        public void AddVector(Vector2 vector)
        {
            m_Vectors.Add(vector);
        }

        /// <summary>
        /// Replaces the points with a closed ring of the given number of sides around Position.
        /// </summary>
        public void CreateCircle(float radius, int sides)
        {
            m_Vectors.Clear();

            float step = MathHelper.TwoPi / sides;

            for (int i = 0; i <= sides; i++)
            {
                float angle = step * i;
                m_Vectors.Add(new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * radius);
            }
        }

        /// <summary>
        /// Draws inside the caller's Begin/End, in whatever transform that batch uses.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            for (int i = 1; i < m_Vectors.Count; i++)
            {
                Vector2 start = Position + m_Vectors[i - 1];
                Vector2 segment = m_Vectors[i] - m_Vectors[i - 1];
                float angle = (float)Math.Atan2(segment.Y, segment.X);

                spriteBatch.Draw(m_Pixel, start, null, Colour, angle, Vector2.Zero,
                    new Vector2(segment.Length(), 1.0f), SpriteEffects.None, 0.0f);
            }
        }
    }
}
