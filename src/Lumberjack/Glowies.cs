using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace Lumberjack
{
    /// <summary>
    /// Ambient glowing particles drifting within a bounded region.
    /// </summary>
    public class Glowies : SceneObject
    {
        #region Member Variables

        protected List<GlowNode> m_Nodes;

        protected int left;
        protected int right;
        protected int top;
        protected int bottom;

        protected Texture2D m_Blank;

        protected int count;

        #endregion
        #region Accessors

        /// <summary>
        /// Gets or sets the left boundary within which the glowies can live.
        /// </summary>
        public int Left
        {
            get { return left; }
            set { left = value; }
        }

        /// <summary>
        /// Gets or sets the right boundary within which the glowies can live.
        /// </summary>
        public int Right
        {
            get { return right; }
            set { right = value; }
        }

        /// <summary>
        /// Gets or sets the top boundary within which the glowies can live.
        /// </summary>
        public int Top
        {
            get { return top; }
            set { top = value; }
        }

        /// <summary>
        /// Gets or sets the lower boundary within which the glowies can live.
        /// </summary>
        public int Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }

        /// <summary>
        /// Gets or sets the number of 'glowies' to be emitted.
        /// </summary>
        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        #endregion

        /// <summary>
        /// Constructor taking the boundaries and the number of glowies.
        /// </summary>
        public Glowies(int left, int right, int top, int bottom, int count)
        {
            m_Initialized = false;
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
            this.count = count;
        }

        /// <summary>
        /// Default constructor to take advantage of automatic XML serialization creation.
        /// </summary>
        public Glowies()
        {
            m_Initialized = false;
            left = 0;
            right = 0;
            top = 0;
            bottom = 0;
            count = 0;
        }

        /// <summary>
        /// Initializes the glowies with random positions and velocities.
        /// </summary>
        public override bool Init()
        {
            base.Init();

            m_Nodes = new List<GlowNode>();
            for(int i=0; i<count; i++)
            {
                GlowNode n = new GlowNode();
                // Positions are drawn as whole numbers within the bounds, so nodes start on
                // integer coordinates even though they move in fractions later.
                n.position = new Vector2(Globals.RandIntRange(left, right), Globals.RandIntRange(top, bottom));
                // Each axis speed lies in [-0.25, 0.25] per frame, so a node's speed stays at most
                // about 0.35 (0.25 times the square root of 2).
                n.velocity = new Vector2(Globals.RandFloatRange(-0.25f, 0.25f), Globals.RandFloatRange(-0.25f, 0.25f));
                // Nodes start fully transparent in the fade-in state, so none of them pops into
                // view on the first frame.
                n.alpha = 0.0f;
                n.scale = n.velocity.Length();
                n.state = 0;
                m_Nodes.Add(n);
            }

            return true;
        }

        /// <summary>
        /// Called once during gameplay or map editing.
        /// </summary>
        public override void Load(ContentManager contentManager)
        {
            base.Load(contentManager);
            m_Blank = contentManager.Load<Texture2D>("Textures/blank");
        }

        /// <summary>
        /// Generally occurs on a per frame basis.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!m_Initialized || !m_Active)
            {
                return;
            }

            for (int i = 0; i < m_Nodes.Count; i++)
            {
                // Motion is applied per frame, not scaled by elapsed time, so drift speed depends
                // on frame rate while fading does not.
                m_Nodes[i].position += m_Nodes[i].velocity;

                switch (m_Nodes[i].state)
                {
                    case 0: // fade in
                        // Fading runs at one unit of alpha per second, so a full fade-in takes
                        // about one second of game time.
                        m_Nodes[i].alpha += 1.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (m_Nodes[i].alpha >= 1.0f)
                        {
                            m_Nodes[i].alpha = 1.0f;
                            m_Nodes[i].state = 1;
                        }
                        break;

                    case 1: // decide whether the glowy should die out
                        // With a 1% chance each frame, a visible node lasts about 100 frames on
                        // average before it starts to fade out.
                        if (Globals.RandFloatRange(0.0f, 1.0f) < 0.01f)
                        {
                            m_Nodes[i].state = 2;
                        }
                        break;

                    case 2: // fade out
                        m_Nodes[i].alpha -= 1.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (m_Nodes[i].alpha <= 0.0f)
                        {
                            // Alpha is not clamped here and can dip slightly below zero; the check
                            // below treats anything under 0.01 as invisible.
                            m_Nodes[i].state = 0;
                        }
                        break;
                }

                // Exact equality holds only after the fade-in clamp sets alpha to 1, so this
                // branch applies only to fully visible nodes.
                if (m_Nodes[i].alpha == 1.0f)
                {// start dying out once out of bounds
                    // The bottom edge is not tested, so a visible node can drift below Bottom
                    // until its random fade-out begins.
                    if ((m_Nodes[i].position.X > right) || (m_Nodes[i].position.X < left) || (m_Nodes[i].position.Y < top))
                    {
                        m_Nodes[i].state = 2;
                    }
                }
                else if (m_Nodes[i].alpha < 0.01f)
                {// flip the vector
                    // Reversal happens only while a node is invisible, so a change of direction is
                    // never seen on screen.
                    if ((m_Nodes[i].position.X > right) || (m_Nodes[i].position.X < left))
                    {
                        m_Nodes[i].velocity.X *= -1.0f;
                    }

                    if ((m_Nodes[i].position.Y < top) || (m_Nodes[i].position.Y > bottom))
                    {
                        m_Nodes[i].velocity.Y *= -1.0f;
                    }

                    // A node that is invisible but still in bounds also goes back to fade-in, so
                    // it reappears wherever it drifted.
                    m_Nodes[i].state = 0;
                }
            }
        }

        /// <summary>
        /// Generally occurs on a per frame basis.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (!m_Initialized || !m_Visible)
            {
                return;
            }

            Rectangle drawRect = new Rectangle(0, 0, 2, 2);
            for (int i = 0; i < m_Nodes.Count; i++)
            {
                // perform crude frustum culling horizontally:
                if ((Position.X < -Globals.SCREEN_WIDTH) || (Position.X > Globals.SCREEN_WIDTH))
                {
                    continue;
                }

                // Faster nodes get a larger layer offset, so speed doubles as depth; for example a
                // speed of 0.2 gives an offset of 0.8.
                float scale = 4.0f * m_Nodes[i].velocity.Length();
                Vector2 parallaxOffset = SceneManager.Camera.GetParallaxOffset(Position, Layer + scale);
                float newLayer = Layer + scale;
                // This maps the layer range [-1, 1] onto the [0, 1] depth range that SpriteBatch
                // accepts.
                newLayer = (newLayer + 1.0f) / 2.0f;

                drawRect.X = (int)(m_Nodes[i].position.X - 1.0f + parallaxOffset.X);
                drawRect.Y = (int)(m_Nodes[i].position.Y - 1.0f + parallaxOffset.Y);

                // The alpha from 0 to 1 becomes a colour alpha from 0 to 255, so the 2x2 quad's
                // green tint fades along with the node.
                spriteBatch.Draw(m_Blank, drawRect, null, new Color(0, 255, 0, (int)(255.0f * m_Nodes[i].alpha)), 0.0f, new Vector2(2.0f), SpriteEffects.None, newLayer);
            }
        }

        /// <summary>
        /// Cleans up.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
