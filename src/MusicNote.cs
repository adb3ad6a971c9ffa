using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace RumbleVoice
{
    /// <summary>
    /// One floating note of the musical notes visualizer.
    /// </summary>
    public class MusicNote
    {
        public Texture2D texture;
        public Vector2 position;

        /// <summary>
        /// Heading of the note's drift.
        /// </summary>
        public float direction;
        public Color color;
        public float Mass;
        public float scale;
        public float momentum;
        public float rotation;
    }
}
