namespace RumbleVoice
{
    /// <summary>
    /// Starts the game.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the game.
        /// </summary>
        static void Main()
        {
            using (RumbleVoiceGame game = new RumbleVoiceGame())
            {
                game.Run();
            }
        }
    }
}
