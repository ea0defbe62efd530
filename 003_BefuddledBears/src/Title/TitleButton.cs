/*
 * Explicit values make Exit 5 and Marketplace 6, so numeric order differs from declaration order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Dalvaria;
using Dalvaria.Sprites;

using BefuddledBears.Common;

namespace BefuddledBears.Title
{
    public enum TitleButton
    {
        HowToPlay, Story, Challenge, HighScores, Options, Marketplace = 6, Exit = 5
    }
}
