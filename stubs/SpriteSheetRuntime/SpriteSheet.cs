// Stand-in for the XNA SpriteSheet sample's runtime class (SpriteSheetRuntime.SpriteSheet):
// one texture holding many frames, looked up by index (in the order written) or by name.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    public class SpriteSheet
    {
        private readonly List<Rectangle> rectangles;
        private readonly Dictionary<string, int> indices;

        public SpriteSheet(Texture2D texture, IList<Rectangle> rectangles, IDictionary<string, int> indices)
        {
            Texture = texture;
            this.rectangles = new List<Rectangle>(rectangles);
            this.indices = new Dictionary<string, int>(indices);
        }

        public Texture2D Texture { get; private set; }

        /// <summary>The frame at an index; an empty rectangle out of range.</summary>
        public Rectangle SourceRectangle(int spriteIndex)
        {
            return spriteIndex >= 0 && spriteIndex < rectangles.Count ? rectangles[spriteIndex] : Rectangle.Empty;
        }

        /// <summary>The frame of a name; an empty rectangle for an unknown name.</summary>
        public Rectangle SourceRectangle(string spriteName)
        {
            return SourceRectangle(GetIndex(spriteName));
        }

        /// <summary>The index of a name; -1 for an unknown name.</summary>
        public int GetIndex(string spriteName)
        {
            int index;
            return spriteName != null && indices.TryGetValue(spriteName, out index) ? index : -1;
        }
    }
}
