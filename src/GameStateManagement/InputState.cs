using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Lumberjack;

namespace GameStateManagement
{
    /// <summary>
    /// Helper for reading input from keyboard and gamepad. This class tracks both
    /// the current and previous state of both input devices, and implements query
    /// properties for high level input actions such as "move up through the menu"
    /// or "pause the game".
    /// </summary>
    public class InputState
    {
        /// <summary>
        /// This equals the number of PlayerIndex values. Every per-player array is indexed by
        /// (int)PlayerIndex.
        /// </summary>
        public const int MaxInputs = 4;

        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;
        public MouseState CurrentMouseState;

        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;
        public MouseState LastMouseState;

        public readonly bool[] GamePadWasConnected; 
        
        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            // Default states have every button released and the position at (0, 0). On the first
            // Update a button or key already held counts as a new press, and MouseDelta returns
            // the absolute position.
            CurrentMouseState = new MouseState();
            LastMouseState = new MouseState();

            GamePadWasConnected = new bool[MaxInputs];
        }
        
        public void Update()
        {
            // Current states move to Last before new ones are read. Update must therefore run
            // exactly once per frame, or presses are missed or reported twice.
            LastMouseState = CurrentMouseState;
            CurrentMouseState = Mouse.GetState();

            for (int i = 0; i < MaxInputs; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];
                CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                // record when a game pad is connected
                if (CurrentGamePadStates[i].IsConnected)
                {
                    if (!GamePadWasConnected[i])
                        Globals.PC_CONTROLS = false;

                    GamePadWasConnected[i] = true;
                }
            }
        }
        
        public bool IsKeyDown(Keys key)
        {
            // This reads only player one's keyboard.
            return CurrentKeyboardStates[0].IsKeyDown(key);
        }
        
        /// <summary>
        /// A press counts only in the Update where the key goes from up to down, so holding it
        /// reports once.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer,
                                          out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // read input from the specified player
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentKeyboardStates[i].IsKeyDown(key) &&
                        LastKeyboardStates[i].IsKeyUp(key));
            }
            else
            {
                // accept input from any player
                return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
            }
        }
        
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer,
                                                     out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // read input from the specified player
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentGamePadStates[i].IsButtonDown(button) &&
                        LastGamePadStates[i].IsButtonUp(button));
            }
            else
            {
                // accept input from any player
                return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Four, out playerIndex));
            }
        }
        
        public bool IsButtonDown(Buttons button, PlayerIndex? controllingPlayer,
                                                 out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // read input from the specified player
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentGamePadStates[i].IsButtonDown(button));
            }
            else
            {
                // accept input from any player
                return (IsButtonDown(button, PlayerIndex.One, out playerIndex) ||
                        IsButtonDown(button, PlayerIndex.Two, out playerIndex) ||
                        IsButtonDown(button, PlayerIndex.Three, out playerIndex) ||
                        IsButtonDown(button, PlayerIndex.Four, out playerIndex));
            }
        }
        
        /// <summary>
        /// A mouse click counts only while PC_CONTROLS is set, so after a pad connects, clicks no
        /// longer select. When only the click matches, playerIndex keeps the value from the last
        /// button check: the controlling player, or Four when none is given.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) || 
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex) ||
                   (Globals.PC_CONTROLS && IsLeftClick());
        }
        
        /// <summary>
        /// Escape is both cancel here and pause in IsPauseGame; Start is both select and pause.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }
        
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            return IsNewKeyPress(Keys.Up, controllingPlayer, out _) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out _) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out _);
        }
        
        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            return IsNewKeyPress(Keys.Down, controllingPlayer, out _) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out _) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out _);
        }
        
        public bool IsMenuLeft(PlayerIndex? controllingPlayer)
        {
            return IsNewKeyPress(Keys.Left, controllingPlayer, out _) ||
                   IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out _) ||
                   IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out _);
        }
        
        public bool IsMenuRight(PlayerIndex? controllingPlayer)
        {
            return IsNewKeyPress(Keys.Right, controllingPlayer, out _) ||
                   IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out _) ||
                   IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out _);
        }
        
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out _) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out _);
        }


        /// <summary>
        /// Checks to see if the left mouse button is being held or not.
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsLeftDown()
        {
            return CurrentMouseState.LeftButton == ButtonState.Pressed;
        }

        /// <summary>
        /// Checks to see if the right mouse button is being held or not.
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsRightDown()
        {
            return CurrentMouseState.RightButton == ButtonState.Pressed;
        }

        /// <summary>
        /// Checks to see if the middle mouse button is being held or not.
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsMiddleButton()
        {
            return CurrentMouseState.MiddleButton == ButtonState.Pressed;
        }

        /// <summary>
        /// Checks to see if the left mouse button has just been pressed or not.
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsLeftClick()
        {
            // This is true only in the Update where the button changes from released to pressed.
            return (LastMouseState.LeftButton == ButtonState.Released) &&
                   (CurrentMouseState.LeftButton == ButtonState.Pressed);
        }

        /// <summary>
        /// Checks to see if the left mouse button has just been released or not.
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsLeftReleased()
        {
            return (LastMouseState.LeftButton == ButtonState.Pressed) &&
                   (CurrentMouseState.LeftButton == ButtonState.Released);
        }

        /// <summary>
        /// Checks to see if the right mouse button has just been pressed or not.
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsRightClick()
        {
            return (LastMouseState.RightButton == ButtonState.Released) &&
                   (CurrentMouseState.RightButton == ButtonState.Pressed);
        }

        /// <summary>
        /// Checks to see if the middle mouse button has just been pressed or not.
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsMiddleClick()
        {
            return (LastMouseState.MiddleButton == ButtonState.Released) &&
                   (CurrentMouseState.MiddleButton == ButtonState.Pressed);
        }

        /// <summary>
        /// Checks to see the change in position of the mouse since the last update.
        /// </summary>
        /// <returns>the change in position of the mouse in Vector2 form</returns>
        public Vector2 MouseDelta()
        {
            // This is the movement in pixels between the last two Updates.
            return MousePosition() - new Vector2(LastMouseState.X, LastMouseState.Y);
        }

        /// <summary>
        /// Gets the position of the mouse.
        /// </summary>
        /// <returns>the position of the mouse in Vector2 form</returns>
        public Vector2 MousePosition()
        {
            return new Vector2(CurrentMouseState.X, CurrentMouseState.Y);
        }

        /// <summary>
        /// Gets the change in the value of the mouse wheel.
        /// </summary>
        public float WheelDelta()
        {
            // ScrollWheelValue is cumulative, so the difference gives only this Update's
            // scrolling. The result is negative when scrolling down.
            return CurrentMouseState.ScrollWheelValue - LastMouseState.ScrollWheelValue;
        }
    }
}
