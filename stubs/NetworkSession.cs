// Stand-in for XNA's Microsoft.Xna.Framework.Net.NetworkSession, which MonoGame lacks. The game is
// never networked: its callers pass null.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// An empty network session type.
    /// </summary>
    public sealed class NetworkSession
    {
        private NetworkSession()
        {
        }
    }
}
