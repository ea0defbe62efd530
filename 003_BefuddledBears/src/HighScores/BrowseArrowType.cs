/*
 * Three values name the high-score browse arrows: Left, Right and Exit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using Dalvaria;
using Dalvaria.Sprites;
using BefuddledBears.Common;

namespace BefuddledBears.HighScores
{
    enum BrowseArrowType { Left, Right, Exit }
}
