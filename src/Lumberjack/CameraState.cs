/*
 * Holds one camera setting in the scene, with position, target, zoom and an active flag, and draws
 * it as a translucent marker: a red cross plus a dark box the size of the screen divided by zoom,
 * centered on the position. HandleIntersects maps a screen point through the inverse view matrix
 * and tests it against a 64 by 64 handle around the position.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Lumberjack
{
    public class CameraState : SceneObject
    {
        public Vector2 m_Position;
        public Vector2 m_Target;

        public float m_Zoom;

        public bool m_Active;

        public CameraState()
        {
            m_Position = Vector2.Zero;
            m_Zoom = 1.0f;
            m_Target = Vector2.Zero;
            m_Active = true;
        }

       
        public void Draw(SpriteBatch spriteBatch, Texture2D blank)
        {
            spriteBatch.Draw(blank, new Rectangle((int)(m_Position.X - 32), (int)(m_Position.Y - 8), 64, 16), new Color(128, 0, 0, 64));
            spriteBatch.Draw(blank, new Rectangle((int)(m_Position.X - 8), (int)(m_Position.Y - 32), 16, 64), new Color(128, 0, 0, 64));
            // At zoom 2 the box is half the screen width and height, showing what this camera
            // would frame.
            spriteBatch.Draw(blank, new Rectangle((int)(m_Position.X - (Globals.SCREEN_WIDTH / m_Zoom * 0.5f)), (int)(m_Position.Y - (Globals.SCREEN_HEIGHT / m_Zoom * 0.5f)),
                (int)(Globals.SCREEN_WIDTH / m_Zoom), (int)(Globals.SCREEN_HEIGHT / m_Zoom)), new Color(32, 0, 0, 64));
        }

        public bool HandleIntersects(Vector2 p, Camera camera)
        {
            // Converts screen coordinates into world space so the test matches where the marker
            // was drawn.
            Vector2 worldPoint = Vector2.Transform(p, Matrix.Invert(camera.ViewMatrix));

            Rectangle r = new Rectangle((int)(m_Position.X - 32), (int)(m_Position.Y - 32), 64, 64);

            if (r.Contains((int)worldPoint.X, (int)worldPoint.Y))
            {
                return true;
            }

            return false;
        }
    }
}
