using Microsoft.Xna.Framework;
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

        public override void LoadContent()
        {
            RumbleVoiceGame.SellScreenOpen = true;
        }

        public override void UnloadContent()
        {
            RumbleVoiceGame.SellScreenOpen = false;
        }

        #endregion

        #region Update and Handle Input

        /// <summary>
        /// Closes once the game is bought: there is nothing left to sell.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!Guide.IsTrialMode && !IsExiting)
            {
                ExitScreen();
            }
        }

        /// <summary>
        /// Buy shows the marketplace to the controlling player; Back closes the screen.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            if (entryIndex == 0)
            {
                Guide.ShowMarketplace(ControllingPlayer ?? PlayerIndex.One);
            }
            else
            {
                ExitScreen();
            }
        }

        #endregion
    }
}
