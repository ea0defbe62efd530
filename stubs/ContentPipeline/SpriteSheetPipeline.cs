// Stand-in for the XNA SpriteSheet sample's content pipeline (importer, processor and writer).
// A frame list (.sheet: one "name width height" line per frame, in index order) becomes one blank
// texture with the frames laid out in rows, and an .xnb that SpriteSheetRuntime.SpriteSheetReader reads.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace ContentPipeline
{
    /// <summary>
    /// Reads one whitespace-separated name, width and height from each nonblank line, throwing on
    /// any other field count. Frames go left to right with one-pixel gaps and margin, and a new row
    /// starts once a row holding a frame would pass 1024 pixels. The writer emits the texture, the
    /// count, then name-rectangle pairs; the XNA sample instead packs the listed source images,
    /// where this draws grey boxes.
    /// </summary>
    public class SpriteSheetFrameList
    {
        public List<string> Names = new List<string>();
        public List<Point> Sizes = new List<Point>();
    }

    public class SpriteSheetContent
    {
        public Texture2DContent Texture = new Texture2DContent();
        public List<string> Names = new List<string>();
        public List<Rectangle> Rectangles = new List<Rectangle>();
    }

    [ContentImporter(".sheet", DisplayName = "Sprite Sheet Frame List Importer", DefaultProcessor = "SpriteSheetProcessor")]
    public class SpriteSheetImporter : ContentImporter<SpriteSheetFrameList>
    {
        public override SpriteSheetFrameList Import(string filename, ContentImporterContext context)
        {
            SpriteSheetFrameList list = new SpriteSheetFrameList();
            foreach (string line in File.ReadAllLines(filename))
            {
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                    continue;
                if (parts.Length != 3)
                    throw new InvalidContentException("Expected 'name width height': " + line, new ContentIdentity(filename));
                list.Names.Add(parts[0]);
                list.Sizes.Add(new Point(int.Parse(parts[1]), int.Parse(parts[2])));
            }
            return list;
        }
    }

    [ContentProcessor(DisplayName = "Sprite Sheet Processor")]
    public class SpriteSheetProcessor : ContentProcessor<SpriteSheetFrameList, SpriteSheetContent>
    {
        const int MaxRowWidth = 1024;

        public override SpriteSheetContent Process(SpriteSheetFrameList input, ContentProcessorContext context)
        {
            SpriteSheetContent sheet = new SpriteSheetContent();
            int x = 1, y = 1, rowHeight = 0, width = 1;
            foreach (Point size in input.Sizes)
            {
                if (x > 1 && x + size.X + 1 > MaxRowWidth)
                {
                    x = 1;
                    y += rowHeight + 1;
                    rowHeight = 0;
                }
                sheet.Rectangles.Add(new Rectangle(x, y, size.X, size.Y));
                x += size.X + 1;
                rowHeight = Math.Max(rowHeight, size.Y);
                width = Math.Max(width, x);
            }
            sheet.Names.AddRange(input.Names);

            // Each frame blank (light grey) with a darker edge; the gaps between frames transparent.
            PixelBitmapContent<Color> bitmap = new PixelBitmapContent<Color>(width, y + rowHeight + 1);
            foreach (Rectangle r in sheet.Rectangles)
                for (int py = r.Top; py < r.Bottom; py++)
                    for (int px = r.Left; px < r.Right; px++)
                    {
                        bool edge = px == r.Left || py == r.Top || px == r.Right - 1 || py == r.Bottom - 1;
                        bitmap.SetPixel(px, py, edge ? new Color(128, 128, 128) : new Color(224, 224, 224));
                    }
            sheet.Texture.Mipmaps.Add(bitmap);
            return sheet;
        }
    }

    [ContentTypeWriter]
    public class SpriteSheetWriter : ContentTypeWriter<SpriteSheetContent>
    {
        protected override void Write(ContentWriter output, SpriteSheetContent value)
        {
            output.WriteObject(value.Texture);
            output.Write(value.Rectangles.Count);
            for (int i = 0; i < value.Rectangles.Count; i++)
            {
                output.Write(value.Names[i]);
                output.WriteObject(value.Rectangles[i]);
            }
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "SpriteSheetRuntime.SpriteSheet, SpriteSheetRuntime";
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "SpriteSheetRuntime.SpriteSheetReader, SpriteSheetRuntime";
        }
    }
}
