/*
 * Draws a four-player heads-up display with one panel per screen corner. Each panel shows a health
 * bar with a fading damage trail, a health readout, a revive marker, a weapon icon, a portrait and
 * a name, and an empty slot can show a join prompt instead. Per-player state lives in parallel
 * four-element arrays indexed by slot: 0 top-left, 1 top-right, 2 bottom-left, 3 bottom-right. The
 * setters find a slot by searching PlayerIndices, so a player's index must be stored there first.
 * Init must run before Update, Draw or any setter, because it creates the arrays, and Load must
 * run before Draw renders anything.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using GameStateManagement;

namespace Lumberjack
{
    public class HUD
    {
        /// <summary>
        /// Distance of every panel from its own screen corner; Draw mirrors it per corner by
        /// multiplying by sign vectors such as (1,-1) or -1.
        /// </summary>
        Vector2 m_Inset;

        /// <summary>
        /// Maps each slot to the gamepad using it; null marks an empty slot, which Draw fills with
        /// the join prompt. The setters match against this array, and the first matching slot wins.
        /// </summary>
        PlayerIndex?[]  m_PlayerIndices;
        public PlayerIndex?[]   PlayerIndices           { get { return m_PlayerIndices;     }   set { m_PlayerIndices = value; } }

        /// <summary>
        /// Maximum health per slot, used as the denominator of the health-bar fraction.
        /// </summary>
        int[]           m_BaseHealth;
        public int[]    BaseHealth                      { get { return m_BaseHealth;        }   set { m_BaseHealth = value; } }

        /// <summary>
        /// Last health value reported through SetPlayerHealth, compared against the new value there
        /// to work out the damage change.
        /// </summary>
        int[]           m_CurrentHealth;

        /// <summary>
        /// Recent damage not yet faded, drawn as a yellow trail beside the red bar at two pixels
        /// per point.
        /// </summary>
        float[]         m_DamageAmount;
        public float[]  DamageAmount                    { get { return m_DamageAmount;      }   set { m_DamageAmount = value;} }

        /// <summary>
        /// Seconds a damage trail holds at full length after a change before it starts shrinking.
        /// </summary>
        float           m_DamageFadeTime;
        /// <summary>
        /// Per-slot countdown of the hold; Update shrinks the trail only while this is zero.
        /// </summary>
        float[]         m_DamageFadeTimer;

        /// <summary>
        /// Read only by Draw; only Axe and Chainsaw draw an icon.
        /// </summary>
        WeaponState[]   m_WeaponStates;
        public WeaponState[]        WeaponStates        { get { return m_WeaponStates;      }   set { m_WeaponStates = value; } }

        /// <summary>
        /// Text drawn under each portrait frame; Init fills placeholders and SetPlayerName
        /// overwrites them.
        /// </summary>
        string[]        m_GamerTags;
        public string[] GamerTags                       { get { return m_GamerTags;         }   set { m_GamerTags = value; } }

        Texture2D[]     m_GamerIcons;
        public Texture2D[]  GamerIcons                  { get { return m_GamerIcons;        }   set { m_GamerIcons = value; } }

        /// <summary>
        /// When set, Draw shows a "+1" beside that slot's health readout.
        /// </summary>
        bool[]              m_HasRevive;

        SpriteFont      m_HUDFont;
        Texture2D       m_Blank;
        Texture2D       m_HealthFrame;
        Texture2D       m_WeaponFrame;
        Texture2D       m_PortraitFrame;
        Texture2D       m_HealthBar;
        Texture2D       m_AxeIcon;
        Texture2D       m_ChainsawIcon;
        Texture2D       m_PortraitOne;
        Texture2D       m_PortraitTwo;
        Texture2D       m_PortraitThree;
        Texture2D       m_PortraitFour;

        /// <summary>
        /// Recounted on every Update; Draw uses it to decide which empty slots show the join
        /// prompt.
        /// </summary>
        int             connectedControllerCount;
        /// <summary>
        /// Set by Load; Draw returns early until both this flag and m_Initialized are true.
        /// </summary>
        bool            m_Loaded;
        bool            m_Initialized;


        
        /// <summary>
        /// Both readiness flags start false, so Update and Draw do nothing until Init (and Load,
        /// for Draw) have run.
        /// </summary>
        public HUD()
        {
            m_Initialized   = false;
            m_Loaded        = false;
        }

        /// <summary>
        /// Resets every slot to empty, full health of 100, no damage trail and no revive. Calling
        /// it again discards any names, weapons and health already set.
        /// </summary>
        public void Init ()
        {
            // The full-health bar is 192 pixels wide, starting 4 pixels inside this inset.
            m_Inset = new Vector2(84, 72);

            // The array defaults to zeros, so no slot starts in a hold.
            m_DamageFadeTime    = 0.4f;
            m_DamageFadeTimer   = new float[4];

            // All four slots start empty.
            m_PlayerIndices = new PlayerIndex?[]
            {
                null,
                null,
                null,
                null,
            };

            m_BaseHealth = new int[]
            {
                100, 100, 100, 100
            };

            m_CurrentHealth = new int[]
            {
                100, 100, 100, 100
            };

            m_WeaponStates = new WeaponState[4];

            // Placeholder names, shown until SetPlayerName replaces them.
            m_GamerTags = new string[]
            {
                "P1",
                "P2",
                "P3",
                "P4"
            };

            m_GamerIcons = new Texture2D[4];

            m_DamageAmount      = new float[4]; 
            m_HasRevive         = new bool[4];

            m_Initialized   = true;
        }
        /// <summary>
        /// Loads the font and every texture Draw needs from the content pipeline; the portraits are
        /// assigned one per slot in corner order.
        /// </summary>
        public void Load ( ContentManager content )
        {
            m_HUDFont       = content.Load<SpriteFont>  ( @"Fonts/HUDFont" );
            m_Blank         = content.Load<Texture2D>   ( @"Textures/blank" );
            m_HealthFrame   = content.Load<Texture2D>   ( @"Textures/UI/healthFrame" );
            m_WeaponFrame   = content.Load<Texture2D>   ( @"Textures/UI/weaponFrame" );
            m_PortraitFrame = content.Load<Texture2D>   ( @"Textures/UI/portraitFrame" );
            m_HealthBar     = content.Load<Texture2D>   ( @"Textures/UI/healthBar" );
            m_AxeIcon       = content.Load<Texture2D>   ( @"Textures/UI/axeIcon" );
            m_ChainsawIcon  = content.Load<Texture2D>   ( @"Textures/UI/chainsawIcon" );
            m_PortraitOne   = content.Load<Texture2D>   ( @"Textures/UI/portraitOne" );
            m_PortraitTwo   = content.Load<Texture2D>   ( @"Textures/UI/portraitTwo" );
            m_PortraitThree = content.Load<Texture2D>   ( @"Textures/UI/portraitThree" );
            m_PortraitFour  = content.Load<Texture2D>   ( @"Textures/UI/portraitFour" );

            m_Loaded        = true;
        }

        /// <summary>
        /// Does nothing before Init because it indexes the arrays Init creates.
        /// </summary>
        public void Update ( GameTime gameTime )
        {
            if ( !m_Initialized )
                return;

            // Counts connected gamepads from scratch each frame, so the join prompts follow
            // controllers being plugged in or removed.
            connectedControllerCount = 0;
            for (int i = 0; i < InputState.MaxInputs; i++ )
            {
                if ( GamePad.GetCapabilities ( (PlayerIndex)i ).IsConnected )
                {
                    connectedControllerCount++;
                }
            }

            // Runs the damage trail as two phases: a timed hold set by SetPlayerHealth, then an
            // exponential shrink.
            for ( int i = 0; i < 4; i++ )
            {
                // Counts the hold down by real elapsed seconds and clamps it at zero, so the next
                // frame falls into the shrink branch.
                if ( m_DamageFadeTimer[i] > 0 )
                {
                    m_DamageFadeTimer[i] -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if ( m_DamageFadeTimer[i] < 0 )
                    {
                        m_DamageFadeTimer[i] = 0;
                    }
                }
                else
                {
                    // Removes 10% of the remaining trail on every update rather than per second,
                    // so the shrink rate depends on frame rate. Example: 20 becomes 18, then 16.2,
                    // then 14.58.
                    m_DamageAmount[i]   = MathHelper.Lerp(m_DamageAmount[i], 0, 0.1f );
                }
            }
        }

        /// <summary>
        /// Renders all four corner panels. allPlayersDead suppresses the join prompts but not the
        /// panels of players already in a slot.
        /// </summary>
        public void Draw ( SpriteBatch spriteBatch, bool allPlayersDead )
        {
            if ( !m_Initialized || !m_Loaded )
                return;

            // Slot k shows this prompt only if it is empty and more than k controllers are
            // connected. Example: with two pads and slot 0 taken, slot 1 shows it (2 > 1) but slot
            // 2 does not (2 > 2 is false).
            string joinPrompt = "Press START to join";
            Vector2 resolution = new Vector2(Globals.SCREEN_WIDTH, Globals.SCREEN_HEIGHT);

            // Top-left panel: every position is m_Inset plus a fixed offset, so nothing needs
            // mirroring.
            if ( m_PlayerIndices[0] != null )
            {
	            spriteBatch.Draw ( m_HealthFrame,   m_Inset, Color.White );
	            spriteBatch.Draw ( m_PortraitFrame, m_Inset + new Vector2(0, 44), Color.White );
	            spriteBatch.Draw ( m_WeaponFrame,   m_Inset + new Vector2(68, 44), Color.White );
	            spriteBatch.DrawString ( m_HUDFont, m_GamerTags[0], m_Inset + new Vector2(0, 112), Color.White );
	            
	            // Scales the bar to the health fraction. Example: 75 of 100 gives 0.75 × 192 = 144
	            // pixels.
	            float healthSize = ((float)m_CurrentHealth[0] / (float)m_BaseHealth[0]) * 192;
	
	            // The red bar starts 4 pixels inside the frame. A 2-pixel white divider marks its
	            // end, and the yellow trail continues from there, so red plus yellow shows the
	            // health held before the recent damage.
	            spriteBatch.Draw ( m_HealthBar, new Rectangle((int)(m_Inset.X + 4), (int)(m_Inset.Y + 4), (int)healthSize, 32), Color.Red );
	            spriteBatch.Draw ( m_Blank, new Rectangle(    (int)(m_Inset.X + 2 + (int)healthSize), (int)(m_Inset.Y + 4), 2, 32), Color.White );
	            // The cast applies to m_DamageAmount before doubling, so the trail width here
	            // moves in steps of two pixels.
	            spriteBatch.Draw ( m_HealthBar, new Rectangle((int)(m_Inset.X + 4 + (int)healthSize), (int)(m_Inset.Y + 4), (int)m_DamageAmount[0] * 2, 32), Color.Yellow );
	            spriteBatch.Draw ( m_Blank, new Rectangle(    (int)(m_Inset.X + 4 + (int)healthSize + m_DamageAmount[0] * 2), (int)(m_Inset.Y + 4), 2, 32), Color.White );
	            
	            string currentHealth = m_CurrentHealth[0] + "/" + m_BaseHealth[0];
	            // Draws the text twice, first in black two pixels lower as a shadow, then in
	            // white. The origin at half the measured size centres the text on the given point
	            // at 0.75 scale.
	            spriteBatch.DrawString ( m_HUDFont, currentHealth, m_Inset + new Vector2(100, 22), Color.Black, 0, m_HUDFont.MeasureString(currentHealth) * 0.5f, 0.75f, SpriteEffects.None, 0 );
	            spriteBatch.DrawString ( m_HUDFont, currentHealth, m_Inset + new Vector2(100, 20), Color.White, 0, m_HUDFont.MeasureString(currentHealth) * 0.5f, 0.75f, SpriteEffects.None, 0 );
	
	            // The revive marker uses the same shadow-then-text pattern, 220 pixels right of
	            // the inset.
	            if ( m_HasRevive[0] ) 
	            {
	                string revive = "+1";
		            spriteBatch.DrawString ( m_HUDFont, revive, m_Inset + new Vector2(220, 22), Color.Black, 0, m_HUDFont.MeasureString(revive) * 0.5f, 1, SpriteEffects.None, 0 );
		            spriteBatch.DrawString ( m_HUDFont, revive, m_Inset + new Vector2(220, 20), Color.White, 0, m_HUDFont.MeasureString(revive) * 0.5f, 1, SpriteEffects.None, 0 );
	            }
	
	            // Any other weapon state leaves the weapon frame empty.
	            if ( m_WeaponStates[0] == WeaponState.Axe ) 
	            {
	                spriteBatch.Draw ( m_AxeIcon, m_Inset + new Vector2(77, 59), Color.White );
	            }
	            else if ( m_WeaponStates[0] == WeaponState.Chainsaw )
	            {
	                spriteBatch.Draw ( m_ChainsawIcon, m_Inset + new Vector2(74,58), Color.White );
	            }
	
	            spriteBatch.Draw ( m_PortraitOne, m_Inset + new Vector2(4,48), Color.White );
            }
            else if ( connectedControllerCount > 0 && !allPlayersDead)
            {
                // Multiplying by (1,1) leaves the inset unchanged, so the prompt sits where the
                // panel would be.
                spriteBatch.DrawString ( m_HUDFont, joinPrompt, m_Inset * new Vector2(1,1), Color.White );
            }

            // Top-right panel: the X positions are measured back from resolution.X, and each
            // texture's width is subtracted so its right edge keeps the inset from the screen
            // edge.
            if ( m_PlayerIndices[1] != null )
            {
	            // Works out to (resolution.X − inset.X − width, inset.Y), which mirrors slot 0's
	            // frame horizontally.
	            spriteBatch.Draw ( m_HealthFrame,   new Vector2(resolution.X, 0) - m_Inset * new Vector2(1,-1) - new Vector2(m_HealthFrame.Width,0), Color.White );
	            spriteBatch.Draw ( m_PortraitFrame, new Vector2(resolution.X, 0) - (m_Inset * new Vector2(1,-1) + new Vector2(0,-44)) - new Vector2(m_PortraitFrame.Width,0), Color.White );
	            spriteBatch.Draw ( m_WeaponFrame,   new Vector2(resolution.X, 0) - (m_Inset * new Vector2(1,-1) + new Vector2(68, -44)) - new Vector2(m_WeaponFrame.Width, 0), Color.White );
	            // The origin (text width, 0) anchors the name by its right edge, so longer names
	            // grow leftwards.
	            spriteBatch.DrawString ( m_HUDFont, m_GamerTags[1], new Vector2(resolution.X, 0) - (m_Inset * new Vector2(1,-1) + new Vector2(0, -112)), Color.White, 0, m_HUDFont.MeasureString(m_GamerTags[1]) * new Vector2(1,0), 1, SpriteEffects.None, 0 );
	            
	            float healthSize = ((float)m_CurrentHealth[1] / (float)m_BaseHealth[1]) * 192;
	
	            // The bar's right end stays fixed 4 pixels inside the inset while its left end
	            // moves, so lost health shrinks it toward the right edge. Example: 144 pixels of
	            // health at inset 84 starts the bar at resolution.X − 232.
	            spriteBatch.Draw ( m_HealthBar, new Rectangle((int)(resolution.X - (m_Inset.X + 4 + healthSize)), (int)(m_Inset.Y + 4), (int)(healthSize + 0.75f), 32), Color.Red );
	            spriteBatch.Draw ( m_Blank, new Rectangle(    (int)(resolution.X - (m_Inset.X + healthSize + 4)), (int)(m_Inset.Y + 4), 4, 32), Color.White );
	            // Here the yellow trail sits to the left of the red bar and ends where the red bar
	            // begins.
	            spriteBatch.Draw ( m_HealthBar, new Rectangle((int)(resolution.X - (m_Inset.X + 4 + healthSize + m_DamageAmount[1] * 2)), (int)(m_Inset.Y + 4), (int)(m_DamageAmount[1] * 2), 32), Color.Yellow );
	            spriteBatch.Draw ( m_Blank, new Rectangle((int)(resolution.X - (m_Inset.X + 4 + healthSize + m_DamageAmount[1] * 2)), (int)(m_Inset.Y + 4), 2, 32), Color.White );
	            
	            string currentHealth = m_CurrentHealth[1] + "/" + m_BaseHealth[1];
	            // Same centred shadow text as slot 0, at −100 from the mirrored inset instead of
	            // +100.
	            spriteBatch.DrawString ( m_HUDFont, currentHealth, m_Inset * new Vector2(-1,1) + resolution * new Vector2(1,0) + new Vector2(-100, 22), Color.Black, 0, m_HUDFont.MeasureString(currentHealth) * 0.5f, 0.75f, SpriteEffects.None, 0 );
	            spriteBatch.DrawString ( m_HUDFont, currentHealth, m_Inset * new Vector2(-1,1) + resolution * new Vector2(1,0) + new Vector2(-100, 20), Color.White, 0, m_HUDFont.MeasureString(currentHealth) * 0.5f, 0.75f, SpriteEffects.None, 0 );
	
	            if ( m_HasRevive[1] ) 
	            {
	                string revive = "+1";
		            spriteBatch.DrawString ( m_HUDFont, revive, m_Inset * new Vector2(-1,1) + resolution * new Vector2(1,0) + new Vector2(-220, 22), Color.Black, 0, m_HUDFont.MeasureString(revive) * 0.5f, 1, SpriteEffects.None, 0 );
		            spriteBatch.DrawString ( m_HUDFont, revive, m_Inset * new Vector2(-1,1) + resolution * new Vector2(1,0) + new Vector2(-220, 20), Color.White, 0, m_HUDFont.MeasureString(revive) * 0.5f, 1, SpriteEffects.None, 0 );
	            }
	
	            if ( m_WeaponStates[1] == WeaponState.Axe ) 
	            {
	                spriteBatch.Draw ( m_AxeIcon, resolution * new Vector2(1,0) + m_Inset * new Vector2(-1,1) + new Vector2(-77-m_AxeIcon.Width, 59), Color.White );
	            }
	            else if ( m_WeaponStates[1] == WeaponState.Chainsaw )
	            {
	                spriteBatch.Draw ( m_ChainsawIcon,  resolution * new Vector2(1,0) + m_Inset * new Vector2(-1,1) + new Vector2(-72-m_ChainsawIcon.Width, 58), Color.White );
	            }
	
	            spriteBatch.Draw ( m_PortraitTwo, resolution * new Vector2(1,0) + m_Inset * new Vector2(-1,1) + new Vector2(-4-m_PortraitTwo.Width,48), Color.White );
            }
            else if ( connectedControllerCount > 1 && !allPlayersDead)
            {
                // The origin (text width, 0) right-aligns the prompt against the mirrored inset.
                spriteBatch.DrawString ( m_HUDFont, joinPrompt, m_Inset * new Vector2(-1,1) + resolution * new Vector2(1,0), Color.White, 0, m_HUDFont.MeasureString(joinPrompt) * new Vector2(1,0), 1, SpriteEffects.None, 0 );
            }

            // Bottom-left panel: the Y positions are measured up from resolution.Y, and texture
            // heights are subtracted so bottom edges keep the inset from the screen bottom.
            if ( m_PlayerIndices[2] != null )
            {
	            // Works out to (inset.X, resolution.Y − inset.Y − height), which mirrors slot 0's
	            // frame vertically.
	            spriteBatch.Draw ( m_HealthFrame,   resolution * new Vector2(0,1) + m_Inset * new Vector2(1,-1) - new Vector2(0, m_HealthFrame.Height), Color.White );
	            spriteBatch.Draw ( m_PortraitFrame, resolution * new Vector2(0,1) + m_Inset * new Vector2(1,-1) - new Vector2(0, m_PortraitFrame.Height+44), Color.White );
	            spriteBatch.Draw ( m_WeaponFrame,   resolution * new Vector2(0,1) + m_Inset * new Vector2(1,-1) - new Vector2(-68, m_WeaponFrame.Height+44), Color.White );
	            // The origin (0, text height) anchors the name by its bottom edge.
	            spriteBatch.DrawString ( m_HUDFont, m_GamerTags[2], m_Inset * new Vector2(1,-1) + resolution * new Vector2(0,1) + new Vector2(0, -112), Color.White, 0, m_HUDFont.MeasureString(m_GamerTags[2]) * new Vector2(0,1), 1, SpriteEffects.None, 0 );
	            
	            float healthSize = ((float)m_CurrentHealth[2] / (float)m_BaseHealth[2]) * 192;
	
	            // The bar's top is taken from the health bar texture's height, so the drawn
	            // 32-pixel rectangle lines up with where the texture would sit.
	            spriteBatch.Draw ( m_HealthBar, new Rectangle((int)(m_Inset.X + 4), (int)(resolution.Y - (m_Inset.Y + m_HealthBar.Height + 4)), (int)healthSize, 32), Color.Red );
	            spriteBatch.Draw ( m_Blank, new Rectangle(    (int)(m_Inset.X + 4 + healthSize), (int)(resolution.Y - (m_Inset.Y + m_HealthBar.Height + 4)), 2, 32), Color.White );
	            spriteBatch.Draw ( m_HealthBar, new Rectangle((int)(m_Inset.X + 4 + healthSize), (int)(resolution.Y - (m_Inset.Y + m_HealthBar.Height + 4)), (int)(m_DamageAmount[2] * 2), 32), Color.Yellow );
	            spriteBatch.Draw ( m_Blank, new Rectangle(    (int)(m_Inset.X + 2 + healthSize  + m_DamageAmount[2] * 2), (int)(resolution.Y - (m_Inset.Y + m_HealthBar.Height + 4)), 2, 32), Color.White );
	            
	            string currentHealth = m_CurrentHealth[2] + "/" + m_BaseHealth[2];
	            // The shadow is drawn at −20 and the text at −22, so the shadow still falls two
	            // pixels below the text, as it does in the top panels.
	            spriteBatch.DrawString ( m_HUDFont, currentHealth, m_Inset * new Vector2(1,-1) + resolution * new Vector2(0,1) + new Vector2(100, -20), Color.Black, 0, m_HUDFont.MeasureString(currentHealth) * 0.5f, 0.75f, SpriteEffects.None, 0 );
	            spriteBatch.DrawString ( m_HUDFont, currentHealth, m_Inset * new Vector2(1,-1) + resolution * new Vector2(0,1) + new Vector2(100, -22), Color.White, 0, m_HUDFont.MeasureString(currentHealth) * 0.5f, 0.75f, SpriteEffects.None, 0 );
	
	            if ( m_HasRevive[2] ) 
	            {
	                string revive = "+1";
		            spriteBatch.DrawString ( m_HUDFont, revive, m_Inset * new Vector2(1,-1) + resolution * new Vector2(0,1) + new Vector2(220, -20), Color.Black, 0, m_HUDFont.MeasureString(revive) * 0.5f, 1, SpriteEffects.None, 0 );
		            spriteBatch.DrawString ( m_HUDFont, revive, m_Inset * new Vector2(1,-1) + resolution * new Vector2(0,1) + new Vector2(220, -22), Color.White, 0, m_HUDFont.MeasureString(revive) * 0.5f, 1, SpriteEffects.None, 0 );
	            }
	
	            if ( m_WeaponStates[2] == WeaponState.Axe ) 
	            {
	                spriteBatch.Draw ( m_AxeIcon, resolution * new Vector2(0,1) + m_Inset * new Vector2(1,-1) + new Vector2(77, -59-m_AxeIcon.Height), Color.White );
	            }
	            else if ( m_WeaponStates[2] == WeaponState.Chainsaw )
	            {
	                spriteBatch.Draw ( m_ChainsawIcon,  resolution * new Vector2(0,1) + m_Inset * new Vector2(1,-1) + new Vector2(72, -58-m_ChainsawIcon.Height), Color.White );
	            }
	
	            spriteBatch.Draw ( m_PortraitThree, resolution * new Vector2(0,1) + m_Inset * new Vector2(1,-1) + new Vector2(4, -48-m_PortraitTwo.Height), Color.White );
            }
            else if ( connectedControllerCount > 2 && !allPlayersDead)
            {
                // The origin (0, text height) bottom-aligns the prompt against the mirrored inset.
                spriteBatch.DrawString ( m_HUDFont, joinPrompt, m_Inset * new Vector2(1,-1) + resolution * new Vector2(0,1), Color.White, 0, m_HUDFont.MeasureString(joinPrompt) * new Vector2(0,1), 1, SpriteEffects.None, 0 );
            }

            // Bottom-right panel: both axes are mirrored, so every position starts from resolution
            // minus the inset and subtracts the texture's full size.
            if ( m_PlayerIndices[3] != null )
            {
	            // Works out to (resolution.X − inset.X − width, resolution.Y − inset.Y − height).
	            spriteBatch.Draw ( m_HealthFrame,   resolution + m_Inset * -1 - new Vector2(m_HealthFrame.Width, m_HealthFrame.Height), Color.White );
	            spriteBatch.Draw ( m_PortraitFrame, resolution + m_Inset * -1 - new Vector2(m_PortraitFrame.Width, m_PortraitFrame.Height + 44), Color.White );
	            spriteBatch.Draw ( m_WeaponFrame,   resolution + m_Inset * -1 - new Vector2(m_WeaponFrame.Width + 68, m_WeaponFrame.Height + 44), Color.White );
	            // Using the full measured size as origin anchors the name by its bottom-right
	            // corner.
	            spriteBatch.DrawString ( m_HUDFont, m_GamerTags[3], m_Inset * -1 + resolution + new Vector2(0, -112), Color.White, 0, m_HUDFont.MeasureString(m_GamerTags[3]), 1, SpriteEffects.None, 0 );
	            
	            float healthSize = ((float)m_CurrentHealth[3] / (float)m_BaseHealth[3]) * 192;
	
	            // Combines slot 1's right-anchored bar with slot 2's bottom-anchored row.
	            spriteBatch.Draw ( m_HealthBar, new Rectangle((int)(resolution.X - (m_Inset.X + 4 + healthSize)), (int)(resolution.Y - (m_Inset.Y + 4 + m_HealthBar.Height)), (int)(healthSize + 0.75f), 32), Color.Red );
	            spriteBatch.Draw ( m_Blank, new Rectangle(    (int)(resolution.X - (m_Inset.X + healthSize + 4)), (int)(resolution.Y - (m_Inset.Y + 4 + m_HealthBar.Height)), 4, 32), Color.White );
	            spriteBatch.Draw ( m_HealthBar, new Rectangle((int)(resolution.X - (m_Inset.X + 4 + healthSize + m_DamageAmount[3] * 2)), (int)(resolution.Y - (m_Inset.Y + 4 + m_HealthBar.Height)), (int)( m_DamageAmount[3] * 2), 32), Color.Yellow );
	            spriteBatch.Draw ( m_Blank, new Rectangle((int)(resolution.X - (m_Inset.X + 4 + healthSize + m_DamageAmount[3] * 2)), (int)(resolution.Y - (m_Inset.Y + 4 + m_HealthBar.Height)), 2, 32), Color.White );
	            
	            string currentHealth = m_CurrentHealth[3] + "/" + m_BaseHealth[3];
	            spriteBatch.DrawString ( m_HUDFont, currentHealth, m_Inset * -1 + resolution + new Vector2(-100, -20), Color.Black, 0, m_HUDFont.MeasureString(currentHealth) * 0.5f, 0.75f, SpriteEffects.None, 0 );
	            spriteBatch.DrawString ( m_HUDFont, currentHealth, m_Inset * -1 + resolution + new Vector2(-100, -22), Color.White, 0, m_HUDFont.MeasureString(currentHealth) * 0.5f, 0.75f, SpriteEffects.None, 0 );
	
	            if ( m_HasRevive[3] ) 
	            {
	                string revive = "+1";
		            spriteBatch.DrawString ( m_HUDFont, revive, m_Inset * -1 + resolution + new Vector2(-220, -20), Color.Black, 0, m_HUDFont.MeasureString(revive) * 0.5f, 1, SpriteEffects.None, 0 );
		            spriteBatch.DrawString ( m_HUDFont, revive, m_Inset * -1 + resolution + new Vector2(-220, -22), Color.White, 0, m_HUDFont.MeasureString(revive) * 0.5f, 1, SpriteEffects.None, 0 );
	            }
	
	            if ( m_WeaponStates[3] == WeaponState.Axe ) 
	            {
	                spriteBatch.Draw ( m_AxeIcon, resolution + m_Inset * -1 - new Vector2(77 + m_AxeIcon.Width, 59 + m_AxeIcon.Height), Color.White );
	            }
	            else if ( m_WeaponStates[3] == WeaponState.Chainsaw )
	            {
	                spriteBatch.Draw ( m_ChainsawIcon,  resolution + m_Inset * -1 - new Vector2(72+m_ChainsawIcon.Width, 58+m_ChainsawIcon.Height), Color.White );
	            }
	
	            spriteBatch.Draw ( m_PortraitFour, resolution + m_Inset * -1 - new Vector2(4+m_PortraitTwo.Width,48+m_PortraitTwo.Height), Color.White );
            }
            else if ( connectedControllerCount > 3 && !allPlayersDead)
            {
                // The origin is the full text size, so the prompt's bottom-right corner sits at
                // the mirrored inset.
                spriteBatch.DrawString ( m_HUDFont, joinPrompt, m_Inset * new Vector2(-1,-1) + resolution, Color.White, 0, m_HUDFont.MeasureString(joinPrompt), 1, SpriteEffects.None, 0 );
            }
        }

        /// <summary>
        /// Records a new health value for the slot holding playerIndex. If no slot holds it, index
        /// stays −1 and the array access throws IndexOutOfRangeException. An unchanged value
        /// returns early, so it neither grows the trail nor restarts the hold.
        /// </summary>
        public void SetPlayerHealth ( PlayerIndex playerIndex, int health )
        {
            int index = -1;
            for ( int i = 0; i < 4; i++ )
            {
                if ( m_PlayerIndices[i] == playerIndex )
                {
                    index = i;
                    break;
                }
            }

            // Returning here keeps repeated reports of the same health from holding a finished
            // trail in place.
            if ( m_CurrentHealth[index] == health )
                return;

            // Positive for damage and negative for healing. Example: 100 down to 80 gives 20,
            // which draws a 40-pixel yellow trail.
            int change = m_CurrentHealth[index] - health;
            m_CurrentHealth[index]  = health;
            // Accumulates, so hits landing during the hold merge into one longer trail. Healing
            // shortens the trail, down to none.
            m_DamageAmount[index] = MathHelper.Max(m_DamageAmount[index] + change, 0);
            // Restarts the 0.4 s hold on every change, so a burst of hits keeps the trail at full
            // length until 0.4 s after the last one.
            m_DamageFadeTimer[index]    = m_DamageFadeTime;
        }

        /// <summary>
        /// Changes only the denominator of the bar, so current health and the trail are left as
        /// they are. Example: 50 health with base 100 → 200 drops the bar from 96 to 48 pixels.
        /// </summary>
        public void SetPlayerBaseHealth ( PlayerIndex playerIndex, int baseHealth )
        {
            int index = -1;
            for ( int i = 0; i < 4; i++ )
            {
                if ( m_PlayerIndices[i] == playerIndex )
                {
                    index = i;
                    break;
                }
            }

            // Equal values skip the write; the result is the same either way.
            if ( m_BaseHealth[index] == baseHealth )
                return;

            m_BaseHealth[index] = baseHealth;
        }

        /// <summary>
        /// Slot lookup and the −1 failure case are the same as in SetPlayerHealth.
        /// </summary>
        public void SetHasRevive ( PlayerIndex playerIndex, bool hasRevive )
        {
            int index = -1;
            for ( int i = 0; i < 4; i++ )
            {
                if ( m_PlayerIndices[i] == playerIndex )
                {
                    index = i;
                    break;
                }
            }

            if ( m_HasRevive[index] == hasRevive )
                return;

            m_HasRevive[index] = hasRevive;
        }

        /// <summary>
        /// Unlike the health setters, this has no early return and always writes the state.
        /// </summary>
        public void SetWeaponState ( PlayerIndex playerIndex, WeaponState state )
        {
            int index = -1;
            for ( int i = 0; i < 4; i++ )
            {
                if ( m_PlayerIndices[i] == playerIndex )
                {
                    index = i;
                    break;
                }
            }

            m_WeaponStates[index] = state;
        }

        /// <summary>
        /// Replaces the slot's placeholder name. A null name is stored as given, and Draw then
        /// passes it to DrawString and MeasureString.
        /// </summary>
        public void SetPlayerName ( PlayerIndex playerIndex, string name )
        {
            int index = -1;
            for ( int i = 0; i < 4; i++ )
            {
                if ( m_PlayerIndices[i] == playerIndex )
                {
                    index = i;
                    break;
                }
            }

            m_GamerTags[index] = name;
        }
    }
}
