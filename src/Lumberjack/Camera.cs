/*
 * A spring-following 2D camera that builds the view matrix for sprite batches and maps screen
 * points back to world space. Position is stored negated: SetPosition(v) stores -v and a target of
 * -v minus half the screen, so the spring settles with world point v at the screen centre. Each
 * Update applies spring and damping, eases zoom, steps or spins the angle, then rebuilds
 * ViewMatrix, which InFrustum and ScreenToWorld read.
 */
using System;
using Microsoft.Xna.Framework;

namespace Lumberjack
{
    public class Camera
    {
        private int m_ScreenWidth;
        private int m_ScreenHeight;

        private Vector2 m_Velocity;
        private Vector2 m_Position;
        private Vector2 m_TargetPosition;

        private float m_Angle;
        private float m_AngularVelocity;
        private float m_TargetAngle;

        bool m_xParallax;
        bool m_yParallax;
        private float m_ParallaxScale;

        /// <summary>
        /// SpringStrength scales the pull per unit of stretch; SpringLength, scaled by zoom, is a
        /// slack radius inside which no pull is applied.
        /// </summary>
        private float m_SpringStrength;
        private float m_SpringLength;

        private float m_Zoom;
        private float m_ZoomLerp;
        private float m_TargetZoom;


        private Matrix m_ViewMatrix;

        public float AngularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = value; }
        }

        public Vector2 Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }

        public float Zoom
        {
            get { return m_Zoom; }
            set { m_Zoom = value; }
        }
        public float ZoomLerp
        {
            get { return m_ZoomLerp; }
            set { m_ZoomLerp = value; }
        }
        public Matrix ViewMatrix
        {
            get { return m_ViewMatrix; }
            set { m_ViewMatrix = value; }
        }
        public bool XParallax
        {
            get { return m_xParallax; }
            set { m_xParallax = value; }
        }
        public bool YParallax
        {
            get { return m_yParallax; }
            set { m_yParallax = value; }
        }
        public float SpringStrength
        {
            get { return m_SpringStrength; }
            set { m_SpringStrength = value; }
        }
        public float SpringLength
        {
            get { return m_SpringLength; }
            set { m_SpringLength = value; }
        }
        public float Angle
        {
            get { return m_Angle; }
            set { m_Angle = value; }
        }

        public Camera(int screenWidth, int screenHeight)
        {
            m_ScreenWidth = screenWidth;
            m_ScreenHeight = screenHeight;
            Init();
        }

        public void Init()
        {
            m_Velocity = Vector2.Zero;
            m_Position = Vector2.Zero;
            // The target starts equal to Position plus the screen-centre offset, so the spring is
            // at rest after Init.
            m_TargetPosition = m_Position + new Vector2(-m_ScreenWidth / 2f, -m_ScreenHeight / 2f);

            m_Angle = 0;
            m_AngularVelocity = 0;
            m_TargetAngle = 0;

            m_SpringStrength = 0.01f;
            m_SpringLength = 64f;

            m_Zoom = 1;
            m_ZoomLerp = 0.99f;
            m_TargetZoom = 1;

            m_ParallaxScale = 0.3f;
            m_xParallax = false;
            m_yParallax = false;

            m_ViewMatrix = Matrix.Identity;
        }

        public void Update(GameTime gameTime)
        {
            if (m_SpringLength != 0)
            {
                Vector2 screenCentre = new Vector2(-m_ScreenWidth / 2f, -m_ScreenHeight / 2f);
                float distance = Vector2.Distance(m_Position + screenCentre, m_TargetPosition);
                // Worked case: strength 0.01, zoom 1, length 64 and distance 164 give an excess of
                // 100 and a force of -1, so velocity gains one unit toward the target this update.
                if (distance != 0 && distance > m_SpringLength * m_Zoom)
                {
                    distance -= m_SpringLength * m_Zoom;

                    float springForce = -m_SpringStrength * m_Zoom * distance;
                    Vector2 distVec = (m_Position + screenCentre) - m_TargetPosition;
                    distVec.Normalize();
                    m_Velocity += distVec * springForce;

                }
                if (float.IsNaN(m_Velocity.X))
                    m_Velocity.X = 0;
                if (float.IsNaN(m_Velocity.Y))
                    m_Velocity.Y = 0;
                m_Position += m_Velocity;

                float DAMPING = 0.9f;
                // Velocity keeps 90% of itself each update, so with no pull it falls to about a
                // third after ten updates.
                m_Velocity *= DAMPING;

            }
            else
            {
                m_Velocity = Vector2.Zero;
                m_Position = m_TargetPosition;
            }

            // Lerp(target, zoom, 0.99) is target + 0.99 * (zoom - target), closing 1% of the gap
            // per update: easing from zoom 2 toward 1 gives 1.99 next.
            m_Zoom = MathHelper.Lerp(m_TargetZoom, m_Zoom, m_ZoomLerp);

            // A nonzero angular velocity spins freely and ignores the target angle; stepping
            // toward the target resumes only once it is zero.
            if (m_AngularVelocity != 0)
            {
                m_Angle += m_AngularVelocity;
            }
            else
            {
                if (m_TargetAngle != m_Angle)
                {
                    // Steps 0.5 radians per update toward the target and clamps on overshoot, so a
                    // target 1.2 away is reached on the third update.
                    if (m_TargetAngle < m_Angle)
                    {
                        m_Angle -= .5f;
                        if (m_TargetAngle > m_Angle)
                            m_Angle = m_TargetAngle;
                    }
                    else
                    {
                        m_Angle += .5f;
                        if (m_TargetAngle < m_Angle)
                            m_Angle = m_TargetAngle;
                    }
                }
            }

            // Applied left to right on row vectors: shift by the stored (negated) position,
            // rotate, zoom, then move the origin to the screen centre.
            m_ViewMatrix =
                Matrix.CreateTranslation(new Vector3(m_Position.X, m_Position.Y, 0)) * //Screen Position
                Matrix.CreateRotationZ(m_Angle) *
                Matrix.CreateScale(new Vector3(m_Zoom, m_Zoom, 1)) *
                Matrix.CreateTranslation(new Vector3(m_ScreenWidth * 0.5f, m_ScreenHeight * 0.5f, 0));

        }
        public void Move(Vector2 direction, float magnitude)
        {
            m_TargetPosition += direction * magnitude;
        }

        public void SetZoom(float amount)
        {
            m_Zoom = m_TargetZoom = amount;
        }
        public void SmoothZoom(float amount)
        {
            m_TargetZoom = amount;
        }
        public void SetTarget(Vector2 v)
        {

            // Only the target moves; Update's spring then carries the camera until v sits at the
            // screen centre.
            m_TargetPosition = v * -1 - new Vector2(m_ScreenWidth, m_ScreenHeight) * 0.5f;
        }
        public void SetPosition(Vector2 v)
        {
            // Position and target are both set and velocity is zeroed, so the camera jumps with no
            // spring motion.
            m_Position = v * -1;
            m_TargetPosition = v * -1 - new Vector2(m_ScreenWidth, m_ScreenHeight) * 0.5f;
            m_Velocity = Vector2.Zero;
        }
        public void SetParallaxScale(float parallaxScale)
        {
            m_ParallaxScale = parallaxScale;
        }
        public void SetTargetRotation(float rotation)
        {
            m_TargetAngle = rotation;
        }

        public bool InFrustum(Vector2 position, float radius)
        {
            // The test runs in screen space using the last ViewMatrix: the point must lie within
            // the screen rectangle widened by the radius on each side.
            Vector2 v = Vector2.Transform(position, m_ViewMatrix);

            if (v.X + radius >= 0 && v.X - radius <= m_ScreenWidth && v.Y + radius >= 0 && v.Y - radius <= m_ScreenHeight)
            {
                return true;
            }
            return false;
        }

        public bool InFrustum(Vector2 position, Vector2 radius)
        {
            Vector2 v = Vector2.Transform(position, m_ViewMatrix);

            if (v.X + radius.X >= 0 && v.X - radius.X <= m_ScreenWidth && v.Y + radius.Y >= 0 && v.Y - radius.Y <= m_ScreenHeight)
            {
                return true;
            }
            return false;
        }

        public Vector2 ScreenToWorld(Vector2 screen, float layer)
        {
            // Layer -1 returns the point unchanged and layer 0 uses depth 1; layer 2 at the
            // default scale of 0.3 gives depth 1.6.
            if (layer == -1)
                return screen;

            float depth = 1;
            if (layer != 0)
            {
                depth = (1 + layer * m_ParallaxScale);
            }

            Matrix transform = Matrix.Invert(m_ViewMatrix);

            // Only the translation terms of the inverted view are scaled, and only on the axes
            // with parallax enabled.
            if(m_xParallax)
            transform.M41 *= depth;
            if(m_yParallax)
            transform.M42 *= depth;
            

            return Vector2.Transform(screen, transform);
        }

        public Vector2 GetParallaxOffset(Vector2 p, float layer)
        {
            if (layer == 0)
                return Vector2.Zero;
            Vector2 difference = Position - p;
            // Returns (p - Position) times layer and scale, zeroed on axes without parallax:
            // Position (100,0), p at the origin, layer 1 and scale 0.3 give (-30,0).
            return -difference * layer * m_ParallaxScale * new Vector2((XParallax ? 1 : 0), (YParallax ? 1 : 0));
        }

    }
}
