namespace RumbleVoice
{
    /// <summary>
    /// The first screen, and the one that the game comes back to: Start and Exit.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainMenuScreen()
            : base("Rumble Voice")
        {
            MenuEntries.Add("Start");
            MenuEntries.Add("Exit");
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Start opens the gameplay screen in the menu's place; Exit ends the game.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            if (entryIndex == 0)
            {
                // The A press that chose Start must not also start recording.
                RumbleVoiceGame.wasJustPaused = true;
                ExitScreen();
                ScreenManager.AddScreen(new GameplayScreen(null), ControllingPlayer);
            }
            else
            {
                ScreenManager.Game.Exit();
            }
        }

        /// <summary>
        /// Cancel on the main menu ends the game.
        /// </summary>
        protected override void OnCancel()
        {
            ScreenManager.Game.Exit();
        }

        #endregion
    }
}
