using System.Collections.Generic;

namespace BefuddledBears.Puzzle.Stage
{
    public static class BallColorTools
    {
        /// <summary>
        /// Determine whether the first ball color counts as the second.
        /// </summary>
        /// <param name="isColor">The "subject" color of the query.</param>
        /// <param name="queryColor">The color to compare to.</param>
        public static bool IsMatching(BallColor isColor, BallColor queryColor)
        {
            // BallColor is used as flags: colors match when they share any bit, and a color with
            // no bits set matches nothing.
            return (isColor & queryColor) > 0;
        }

        public static bool IsNotWild(BallColor isColor)
        {
            return isColor != BallColor.Wild;
        }

        public static readonly BallColor[] ColorOrder;
        public static readonly Dictionary<BallColor, int> ColorIndex;

        public static Dictionary<BallColor, int> MakeColorIndex()
        {
            Dictionary<BallColor, int> indexes = new Dictionary<BallColor, int>();
            for (int i = 0; i < ColorOrder.Length; i++)
            {
                // A duplicate color would keep its last index.
                indexes[ColorOrder[i]] = i;
            }
            return indexes;
        }

        static BallColorTools()
        {
            // ColorOrder must be assigned before MakeColorIndex runs, because it reads the array
            // and would fail on null.
            ColorOrder = new BallColor[] { BallColor.Red, BallColor.Yellow, BallColor.Blue, BallColor.Wild };
            ColorIndex = MakeColorIndex();
        }
    }

}
