/*
 * Combines timed rumble events into one vibration level per controller each frame. Events are
 * stored by key, and the dictionary is created when first needed. Update ticks each event, sums
 * its motor strengths per player, and drops events that reached Dead. It then clamps each total to
 * 0..1 and sends it to every connected pad. While rumble is off globally, connected pads are
 * silenced and events are neither ticked nor removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using GameStateManagement;

namespace Lumberjack
{
    public static class RumbleManager
    {
        private static Dictionary<string, RumbleEvent> m_RumbleEvents;
        private static List<string> m_ToBeDeleted;

        public static void Update(GameTime gameTime)
        {
            if(!Globals.RUMBLE_ACTIVE)
            {
                // This runs every frame while rumble is off, so the pads stay silent. Stored
                // events wait unchanged until rumble is switched back on.
                for(int a = 0; a < InputState.MaxInputs; a++)
                {
                    if(GamePad.GetCapabilities((PlayerIndex)a).IsConnected)
                        GamePad.SetVibration((PlayerIndex)a, 0.0f, 0.0f);
                }

                return;
            }
                

            if(m_RumbleEvents == null)
                m_RumbleEvents = new Dictionary<string, RumbleEvent>();

            if(m_ToBeDeleted == null)
                m_ToBeDeleted = new List<string>();

            float leftMotors1 = 0.0f;
            float rightMotors1 = 0.0f;
            
            float leftMotors2 = 0.0f;
            float rightMotors2 = 0.0f;
            
            float leftMotors3 = 0.0f;
            float rightMotors3 = 0.0f;
            
            float leftMotors4 = 0.0f;
            float rightMotors4 = 0.0f;

            // Several events for one player add together: 0.6 and 0.7 on the right motor give 1.3
            // before clamping.
            foreach(KeyValuePair<String, RumbleEvent> entry in m_RumbleEvents)
            {
                entry.Value.Update(gameTime);

                switch(entry.Value.PlayerIndex)
                {
                    case(PlayerIndex.One):
                    {
                        rightMotors1 += entry.Value.RightMotor;
                        leftMotors1 += entry.Value.LeftMotor;
                        break;
                    }

                    case (PlayerIndex.Two):
                    {
                        rightMotors2 += entry.Value.RightMotor;
                        leftMotors2 += entry.Value.LeftMotor;
                        break;
                    }

                    case (PlayerIndex.Three):
                    {
                        rightMotors3 += entry.Value.RightMotor;
                        leftMotors3 += entry.Value.LeftMotor;
                        break;
                    }

                    case (PlayerIndex.Four):
                    {
                        rightMotors4 += entry.Value.RightMotor;
                        leftMotors4 += entry.Value.LeftMotor;
                        break;
                    }

                    default:
                    {
                        break;
                    }
                }

                // Dead keys are collected and removed after the loop, because removing from a
                // Dictionary while enumerating it throws InvalidOperationException.
                if(entry.Value.CurrentState == RumbleState.Dead)
                    m_ToBeDeleted.Add(entry.Key);
                
            }

            for(int a = 0; a < m_ToBeDeleted.Count; a++)
            {
                m_RumbleEvents.Remove(m_ToBeDeleted[a]); 
            }

            m_ToBeDeleted.Clear();

            //PlayerOne
            if(GamePad.GetCapabilities(PlayerIndex.One).IsConnected)
            {
                // Clamps to the 0..1 range, so a 1.3 total becomes 1 and a negative total becomes
                // 0.
                rightMotors1 = Math.Min(Math.Max(rightMotors1, 0), 1);
                leftMotors1 = Math.Min(Math.Max(leftMotors1, 0), 1);

                // SetVibration takes the left motor value first, then the right.
                GamePad.SetVibration(PlayerIndex.One, leftMotors1, rightMotors1);
            }
            
            //PlayerTwo
            if(GamePad.GetCapabilities(PlayerIndex.Two).IsConnected)
            {
                rightMotors2 = Math.Min(Math.Max(rightMotors2, 0), 1);
                leftMotors2 = Math.Min(Math.Max(leftMotors2, 0), 1);

                GamePad.SetVibration(PlayerIndex.Two, leftMotors2, rightMotors2);
            }

            if(GamePad.GetCapabilities(PlayerIndex.Three).IsConnected)
            {
                rightMotors3 = Math.Min(Math.Max(rightMotors3, 0), 1);
                leftMotors3 = Math.Min(Math.Max(leftMotors3, 0), 1);

                GamePad.SetVibration(PlayerIndex.Three, leftMotors3, rightMotors3);
            }

            if(GamePad.GetCapabilities(PlayerIndex.Four).IsConnected)
            {
                rightMotors4 = Math.Min(Math.Max(rightMotors4, 0), 1);
                leftMotors4 = Math.Min(Math.Max(leftMotors4, 0), 1);

                GamePad.SetVibration(PlayerIndex.Four, leftMotors4, rightMotors4);
            }
        }

        public static void AddRumbleEvent(string key, RumbleEvent rumble)
        {
            if(m_RumbleEvents == null)
                m_RumbleEvents = new Dictionary<string, RumbleEvent>();

            // A key already in use is ignored, so the first event stored under it stays until it
            // dies.
            if(!m_RumbleEvents.ContainsKey(key))
                m_RumbleEvents.Add(key, rumble);   
        }

        public static RumbleEvent QueryRumbleEvent(string key)
        {
            // While the dictionary does not yet exist, a zero-strength event for player one is
            // returned. Once it exists, an unknown key throws KeyNotFoundException.
            if(m_RumbleEvents == null)
                return new RumbleEvent(0.0f, 0.0f, 0.0f, 0.0f, 0.0f, PlayerIndex.One);

            return m_RumbleEvents[key];
        }
    }
}
