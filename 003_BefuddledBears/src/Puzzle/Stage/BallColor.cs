/*
 * Flag bits for three colors, with Wild (7) combining all of them.
 */
using System;

namespace BefuddledBears.Puzzle.Stage
{
    [FlagsAttribute]
    public enum BallColor
    {
        None = 0,
        Red = 1,
        Yellow = 2,
        Blue = 4,
        Wild = Red | Yellow | Blue
    }
}
