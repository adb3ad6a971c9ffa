// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.Guide, which MonoGame lacks: a billing
// stand-in. The game is always a trial here; only a test's own call may set it otherwise.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Trial state and marketplace offer of the billing service.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// True while the game is unpaid; the stand-in answers true.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>
        /// Would offer the full version to the player; the stand-in shows nothing and leaves the
        /// game unpaid.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }
}
