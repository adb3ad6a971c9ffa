using Microsoft.Xna.Framework.Net;
namespace RumbleVoice
{
    /// <summary>
    /// The pause menu over the gameplay screen: Resume and Quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// Constructor; the game is never networked, so networkSession is null.
        /// </summary>
        public PauseMenuScreen(NetworkSession networkSession)
            : base("Paused")
        {
            IsPopup = true;

            MenuEntries.Add("Resume");
            MenuEntries.Add("Quit");
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Resume closes the menu; Quit stops the microphone and takes every screen away, so that
        /// the game shows the main menu again.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            if (entryIndex == 0)
            {
                OnCancel();
            }
            else
            {
                RumbleVoiceGame.StopMicrophone();
                RumbleVoiceGame.wasRecordingStarted = false;
                RumbleVoiceGame.mainMenuShown = false;
                foreach (GameScreen screen in ScreenManager.GetScreens())
                {
                    screen.ExitScreen();
                }
            }
        }

        /// <summary>
        /// Closes the menu; the press that closed it must not also act on the gameplay screen.
        /// </summary>
        protected override void OnCancel()
        {
            RumbleVoiceGame.wasJustPaused = true;
            ExitScreen();
        }

        #endregion
    }
}
