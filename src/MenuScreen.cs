using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace RumbleVoice
{
    /// <summary>
    /// A title over a list of entries; up and down move the selection, select chooses it, and
    /// cancel closes the menu.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        string menuTitle;
        int selectedEntry = 0;

        /// <summary>
        /// The entries, from the top.
        /// </summary>
        protected readonly List<string> MenuEntries = new List<string>();

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        protected MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Moves the selection, wrapping at the ends, and chooses or cancels.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input.IsMenuUp(ControllingPlayer))
            {
                selectedEntry = (selectedEntry + MenuEntries.Count - 1) % MenuEntries.Count;
            }
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry = (selectedEntry + 1) % MenuEntries.Count;
            }

            if (input.IsMenuSelect(ControllingPlayer))
            {
                OnSelectEntry(selectedEntry);
            }
            else if (input.IsMenuCancel(ControllingPlayer))
            {
                OnCancel();
            }
        }

        /// <summary>
        /// Acts on the chosen entry.
        /// </summary>
        protected abstract void OnSelectEntry(int entryIndex);

        /// <summary>
        /// Closes the menu.
        /// </summary>
        protected virtual void OnCancel()
        {
            ExitScreen();
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the title and the entries, the selected one in yellow, sliding in and out with
        /// the transition; a popup darkens the screens below first.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (IsPopup)
            {
                ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            }

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = RumbleVoiceGame.font;
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2) * 256;
            float alpha = TransitionAlpha / 255f;

            spriteBatch.Begin();

            Vector2 titleSize = font.MeasureString(menuTitle);
            Vector2 position = new Vector2(RumbleVoiceGame.fullScreen.Width / 2, RumbleVoiceGame.safeBounds.Top + 120 - transitionOffset);
            spriteBatch.DrawString(font, menuTitle, position - titleSize / 2, Color.White * alpha);

            position.Y += titleSize.Y / 2 + 2 * font.LineSpacing;
            for (int i = 0; i < MenuEntries.Count; i++)
            {
                Color color = (i == selectedEntry) ? Color.Yellow : Color.White;
                Vector2 entrySize = font.MeasureString(MenuEntries[i]);
                spriteBatch.DrawString(font, MenuEntries[i], position - new Vector2(entrySize.X / 2, 0), color * alpha);
                position.Y += font.LineSpacing;
            }

            spriteBatch.End();
        }

        #endregion
    }
}
