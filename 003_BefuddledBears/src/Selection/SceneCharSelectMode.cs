/*
 * Explicit values make Stage 0, and so the default value, even though it is listed last; Character
 * is 1 and Items is 2.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using Dalvaria;
using Dalvaria.Sprites;
using BefuddledBears.Common;

namespace BefuddledBears.Selection
{
    public enum SceneCharSelectMode { Character = 1, Items = 2, Stage = 0 }
}
