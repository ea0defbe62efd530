// Stand-in for the SpriteSheet sample's content reader. The .xnb (written by stubs/ContentPipeline's
// SpriteSheetWriter) holds the texture, then the frame count, then each frame's name and rectangle in index order.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
    {
        protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
        {
            Texture2D texture = input.ReadObject<Texture2D>();
            int count = input.ReadInt32();
            List<Rectangle> rectangles = new List<Rectangle>(count);
            Dictionary<string, int> indices = new Dictionary<string, int>();
            for (int i = 0; i < count; i++)
            {
                string name = input.ReadString();
                rectangles.Add(input.ReadObject<Rectangle>());
                indices[name] = i;
            }
            return new SpriteSheet(texture, rectangles, indices);
        }
    }
}
