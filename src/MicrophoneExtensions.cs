using System;
using Microsoft.Xna.Framework.Audio;
namespace RumbleVoice
{
    /// <summary>
    /// Tells whether a microphone is still there.
    /// </summary>
    static class MicrophoneExtensions
    {
        /// <summary>
        /// False for no microphone, and where the microphone reports that it is disconnected;
        /// else true.
        /// </summary>
        public static bool IsConnected(this Microphone microphone)
        {
            if (microphone == null)
            {
                return false;
            }
            try
            {
                // Asking for no data queries the capture device while it records, and takes none.
                microphone.GetData(Array.Empty<byte>());
                return true;
            }
            catch (NoMicrophoneConnectedException)
            {
                return false;
            }
        }
    }
}
