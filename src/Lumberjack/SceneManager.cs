/*
 * Owns the list of scene objects together with the camera, bloom post-process component and
 * content manager they share, and drives their per-frame update and drawing. Objects must be added
 * after Init, since AddSceneObject, Update and the draw methods do nothing before it. Update moves
 * the camera, optionally ticks the objects, then drops those flagged ToBeRemoved. Draw renders in
 * two blend passes, and Clear rebuilds everything through Init.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using BloomPostprocess;

namespace Lumberjack
{
    public class SceneManager
    {
        private bool m_Initialized;
        public Texture2D BlankTexture
        {
            get { return m_BlankTexture; }
            set { m_BlankTexture = value; }
        }
        public SpriteFont Font { get { return m_Font; } }
        public Camera Camera { get { return m_SceneCamera; } set { m_SceneCamera = value; } }
        public BloomComponent Bloom { get { return m_BloomComponent; } set { m_BloomComponent = value; } }
        public bool BloomEnabled { get { return m_BloomEnabled; } set { m_BloomEnabled = value; } }
        /// <summary>
        /// The device is read through the game on each access rather than stored.
        /// </summary>
        public GraphicsDevice Graphics { get { return m_Game.GraphicsDevice; } }
        public ContentManager Content { get { return content; } }
        public List<SceneObject> SceneObjects { get { return m_SceneObjects; } }
        public GameStateManagement.GameplayScreen GameplayScreen { get { return m_GameplayScreen; } set { m_GameplayScreen = value; } }

        private Game m_Game;
        private List<SceneObject> m_SceneObjects;

        private Texture2D m_BlankTexture;
        private SpriteFont m_Font;
        private Camera m_SceneCamera;
        private BloomComponent m_BloomComponent;
        private bool m_BloomEnabled;

        private ContentManager content;
        private GameStateManagement.GameplayScreen m_GameplayScreen;

        public SceneManager(Game game)
        {
            m_Initialized = false;
            m_SceneObjects = new List<SceneObject>();
            m_Game = game;
        }

        /// <summary>
        /// Also called again by Clear, so each call makes a new camera, replaces the bloom
        /// component among the game's components and makes a new content manager.
        /// </summary>
        public bool Init()
        {
            m_Initialized = true;
            m_SceneCamera = new Camera(Globals.SCREEN_WIDTH, Globals.SCREEN_HEIGHT);

            // The old component would otherwise keep drawing its stale scene every frame.
            if (m_BloomComponent != null)
            {
                m_Game.Components.Remove(m_BloomComponent);
                m_BloomComponent.Dispose();
            }
            m_BloomComponent = new BloomComponent(m_Game);
            m_BloomComponent.Settings = BloomPostprocess.BloomSettings.PresetSettings[6];
            m_Game.Components.Add(m_BloomComponent);

            // Every object added later loads through this manager, so Clear's Unload frees their
            // assets as well.
            content = new ContentManager(m_Game.Services, "Content");

            m_BlankTexture = content.Load<Texture2D>("Textures/blank");
            m_Font = content.Load<SpriteFont>("Fonts/menufont");

            return true;
        }
        
        public void Update(GameTime gameTime, bool tickObjects)
        {
            if (!m_Initialized)
                return;

            m_SceneCamera.Update(gameTime);

            // With tickObjects false the camera still moves and removals still run, but no object
            // is updated.
            if(tickObjects)
            for (int i = 0; i < m_SceneObjects.Count; ++i)
            {
                m_SceneObjects[i].Update(gameTime);
            }

            // Bloom visibility is copied from the flag on each update, so a change to BloomEnabled
            // takes effect on the next Update.
            m_BloomComponent.Visible = m_BloomEnabled;

            // RemoveAt shifts later items down, so i steps back to check the one moved into place.
            for (int i = 0; i < m_SceneObjects.Count; ++i)
            {
                if (m_SceneObjects[i].ToBeRemoved)
                {
                    // Each collider of the object is flagged ToBeRemoved as well before the object
                    // leaves the list.
                    for (int j = 0; j < m_SceneObjects[i].m_Colliders.Count; ++j)
                    {
                        m_SceneObjects[i].m_Colliders[j].ToBeRemoved = true;
                    }
                    m_SceneObjects.RemoveAt(i);
                    --i;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime, bool clearScreen)
        {
            if (!m_Initialized)
                return;

            // draw all scene objects...
            if(m_BloomComponent != null)
                m_BloomComponent.BeginDraw();
            // This runs after BeginDraw, so when bloom exists it clears the bloom component's
            // target, and all drawing below lands there.
            m_Game.GraphicsDevice.Clear(Color.Black);

            {
                // draw all non-additive alphablended sprites
                spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.PointWrap, DepthStencilState.Default, RasterizerState.CullCounterClockwise, null, m_SceneCamera.ViewMatrix);

                // Pass one: every alpha-blended object goes into the single batch begun above,
                // sorted back to front by layer depth, so depth rather than list order decides
                // overlap.
                for (int i = 0; i < m_SceneObjects.Count; ++i)
                {
                    // The comparison is by reference against the shared BlendState.AlphaBlend
                    // instance, so an equivalent custom state falls into the second pass.
                    if (m_SceneObjects[i].BlendState == BlendState.AlphaBlend)
                        m_SceneObjects[i].Draw(gameTime, spriteBatch);
                }

                spriteBatch.End();
            }

            // Pass two: each object with any other blend state gets its own deferred batch, after
            // all alpha-blended sprites and in list order.
            for (int i = 0; i < m_SceneObjects.Count; ++i)
            {
                if (m_SceneObjects[i].BlendState != BlendState.AlphaBlend)
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, m_SceneObjects[i].BlendState, SamplerState.PointWrap, DepthStencilState.Default, RasterizerState.CullCounterClockwise, null, m_SceneCamera.ViewMatrix);

                        m_SceneObjects[i].Draw(gameTime, spriteBatch);

                    spriteBatch.End();
                }
            }
        }

        public void DrawHandles(SpriteBatch spriteBatch, GameTime gameTime, bool clearScreen)
        {
            if (!m_Initialized)
                return;


            // Handles, and the collision shapes below, use the same camera transform as Draw, so
            // they line up with the sprites.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.PointWrap, DepthStencilState.Default, RasterizerState.CullCounterClockwise, null, m_SceneCamera.ViewMatrix);

            for (int i = 0; i < m_SceneObjects.Count; ++i)
            {
                m_SceneObjects[i].DrawHandle(gameTime, spriteBatch);
            }

            spriteBatch.End();
        }

        public void DrawCollision(SpriteBatch spriteBatch, GameTime gameTime, PrimitiveLine line)
        {
            if (!m_Initialized)
                return;


            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.PointWrap, DepthStencilState.Default, RasterizerState.CullCounterClockwise, null, m_SceneCamera.ViewMatrix);

            for (int i = 0; i < m_SceneObjects.Count; ++i)
            {
                m_SceneObjects[i].DrawCollision(gameTime, spriteBatch, line);
            }

            spriteBatch.End();
        }

        private void CheckForRemovals()
        {
            // This is the same removal pass as at the end of Update, with i stepped back after
            // each RemoveAt.
            for (int i = 0; i < m_SceneObjects.Count; ++i)
            {
                if (m_SceneObjects[i].ToBeRemoved)
                {
                    for (int j = 0; j < m_SceneObjects[i].m_Colliders.Count; ++j)
                    {
                        m_SceneObjects[i].m_Colliders[j].ToBeRemoved = true;
                    }
                    m_SceneObjects.RemoveAt(i);
                    --i;
                }
            }
        }

        public void Clear()
        {
            // Content is unloaded before the objects are destroyed; Init then makes a new content
            // manager, camera and bloom component.
            content.Unload();

            foreach (SceneObject obj in m_SceneObjects)
                obj.Destroy();
            m_SceneObjects.Clear();

            this.Camera = new Camera(Globals.SCREEN_WIDTH, Globals.SCREEN_HEIGHT);
            Init();
        }

        public void Destroy()
        {
            if (!m_Initialized)
                return;

           foreach(SceneObject obj in m_SceneObjects)
                obj.Destroy();

           // Only the bloom component is disposed here; the content manager and the object list
           // are left as they are.
           if(m_BloomComponent != null)
            m_BloomComponent.Dispose();
        }

        public void AddSceneObject(SceneObject obj)
        {
            if (!m_Initialized)
                return;

            // The back-reference is set before Load, so SceneManager is already assigned when the
            // object's Load runs with the shared content manager.
            obj.SceneManager = this;
            obj.Load(content);
            m_SceneObjects.Add(obj);
        }

        public void RemoveSceneObject(SceneObject obj)
        {
            if (!m_Initialized)
                return;

            // Unlike the ToBeRemoved flag, which waits for Update, this destroys and removes
            // matching entries at once.
            for (int i = 0; i < m_SceneObjects.Count; ++i)
            {
                if (m_SceneObjects[i] == obj)
                {
                    m_SceneObjects[i].Destroy();
                    m_SceneObjects.RemoveAt(i);
                }
            }
        }

    }
}
