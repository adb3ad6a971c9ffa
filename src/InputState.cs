using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
namespace RumbleVoice
{
    /// <summary>
    /// The keyboard and pads of this frame and the last, by PlayerIndex, and the checks that the
    /// screens make on them. A check for a null player takes any player's press.
    /// </summary>
    public class InputState
    {
        #region Fields

        public const int MaxInputs = 4;

        public readonly KeyboardState[] CurrentKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];

        public readonly KeyboardState[] LastKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];

        /// <summary>
        /// True once that pad has been seen connected.
        /// </summary>
        public readonly bool[] GamePadWasConnected = new bool[MaxInputs];

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the keyboard and the pads; the keyboard counts for every player.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = Keyboard.GetState();
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                if (CurrentGamePadStates[i].IsConnected)
                {
                    GamePadWasConnected[i] = true;
                }
            }
        }

        /// <summary>
        /// True on the frame that the key goes down.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer)
        {
            if (controllingPlayer == null)
            {
                return IsNewKeyPress(key, PlayerIndex.One) || IsNewKeyPress(key, PlayerIndex.Two) ||
                       IsNewKeyPress(key, PlayerIndex.Three) || IsNewKeyPress(key, PlayerIndex.Four);
            }

            int i = (int)controllingPlayer.Value;
            return CurrentKeyboardStates[i].IsKeyDown(key) && LastKeyboardStates[i].IsKeyUp(key);
        }

        /// <summary>
        /// True on the frame that the button goes down.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer)
        {
            if (controllingPlayer == null)
            {
                return IsNewButtonPress(button, PlayerIndex.One) || IsNewButtonPress(button, PlayerIndex.Two) ||
                       IsNewButtonPress(button, PlayerIndex.Three) || IsNewButtonPress(button, PlayerIndex.Four);
            }

            int i = (int)controllingPlayer.Value;
            return CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button);
        }

        /// <summary>
        /// The Start or Back button, or Escape.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            return IsNewKeyPress(Keys.Escape, controllingPlayer) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer);
        }

        /// <summary>
        /// Up, on the keys, the d-pad or the left stick.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            return IsNewKeyPress(Keys.Up, controllingPlayer) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer);
        }

        /// <summary>
        /// Down, on the keys, the d-pad or the left stick.
        /// </summary>
        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            return IsNewKeyPress(Keys.Down, controllingPlayer) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer);
        }

        /// <summary>
        /// A (key or button), Enter, Space or the Start button.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer)
        {
            return IsNewKeyPress(Keys.A, controllingPlayer) ||
                   IsNewKeyPress(Keys.Enter, controllingPlayer) ||
                   IsNewKeyPress(Keys.Space, controllingPlayer) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer);
        }

        /// <summary>
        /// B (key or button), Escape or the Back button.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer)
        {
            return IsNewKeyPress(Keys.B, controllingPlayer) ||
                   IsNewKeyPress(Keys.Escape, controllingPlayer) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer);
        }

        #endregion
    }
}
