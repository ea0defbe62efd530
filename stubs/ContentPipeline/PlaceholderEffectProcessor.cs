// Stand-in for the compiled effect Shaders\pie (MonoGame's effect compiler needs Windows' shader compiler):
// an MGFX effect with one technique of one pass and no shaders, parameters or states of its own,
// so a SpriteBatch begun with it keeps drawing with its own shaders.
using System.IO;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace ContentPipeline
{
    [ContentProcessor(DisplayName = "Placeholder Effect Processor")]
    public class PlaceholderEffectProcessor : ContentProcessor<EffectContent, CompiledEffectContent>
    {
        public override CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(new[] { (byte)'M', (byte)'G', (byte)'F', (byte)'X' });
                writer.Write((byte)10);                  // MGFX version of MonoGame 3.8
                writer.Write((byte)(context.TargetPlatform == TargetPlatform.Windows ? 1 : 0)); // DirectX 1, OpenGL 0
                writer.Write(0x50494521);                // effect cache key (fixed)
                writer.Write(0);                         // constant buffers
                writer.Write(0);                         // shaders
                writer.Write(0);                         // parameters
                writer.Write(1);                         // techniques
                writer.Write("Placeholder");
                writer.Write(0);                         // annotations
                writer.Write(1);                         // passes
                writer.Write("P0");
                writer.Write(0);                         // annotations
                writer.Write(-1);                        // vertex shader: none
                writer.Write(-1);                        // pixel shader: none
                writer.Write(false);                     // blend state
                writer.Write(false);                     // depth-stencil state
                writer.Write(false);                     // rasterizer state
                writer.Write(new[] { (byte)'M', (byte)'G', (byte)'F', (byte)'X' });
            }
            return new CompiledEffectContent(stream.ToArray());
        }
    }
}
