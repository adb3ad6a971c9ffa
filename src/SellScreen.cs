using Microsoft.Xna.Framework.GamerServices;
namespace RumbleVoice
{
    /// <summary>
    /// Opened in trial when a full-version control is used: offers to buy the full version.
    /// </summary>
    class SellScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public SellScreen()
            : base("This control comes with\nthe full version.")
        {
            IsPopup = true;

            MenuEntries.Add("Buy");
            MenuEntries.Add("Back");
        }

        /// <summary>
        /// SellScreenOpen is true from when the screen is added until it is removed.
        /// </summary>
        public override void LoadContent()
        {
            RumbleVoiceGame.SellScreenOpen = true;
        }

        public override void UnloadContent()
        {
            RumbleVoiceGame.SellScreenOpen = false;
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Buy shows the marketplace to the controlling player; Back closes the screen.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            if (entryIndex == 0)
            {
                Guide.ShowMarketplace(ControllingPlayer.Value);
            }
            else
            {
                ExitScreen();
            }
        }

        #endregion
    }
}
