/*
 * Holds the components for one score-list row, all created in the constructor with black text and
 * three item-icon slots. Both visibility flags start false, so a row's icons stay hidden until
 * they are set.
 */
using Microsoft.Xna.Framework;
using Dalvaria.Sprites;
using BefuddledBears.Puzzle.Stage;

namespace BefuddledBears.HighScores
{
    class SpritesetScoreListItem
    {
        public ComponentString CompGamer;
        public ComponentNTSB CompScore;
        public ComponentNTSB CompDate;
        public ComponentString CompRank;
        public ComponentSheetManual CompSignedOn;

        public ComponentSheetManual CompBear;
        public ComponentSheetManual[] CompItems;

        public bool SelectionVisible;
        public bool PlayerVisible;



        public SpritesetScoreListItem()
        {
            CompGamer = new ComponentString() { Color = Color.Black };
            CompScore = new ComponentNTSB(8) { Color = Color.Black };
            CompRank = new ComponentString() { Color = Color.Black };
            CompDate = new ComponentNTSB(10) { Color = Color.Black };
            CompSignedOn = new ComponentSheetManual();

            CompBear = new ComponentSheetManual();
            CompItems = new ComponentSheetManual[3];
            for (int i = 0; i < CompItems.Length; i++)
            {
                CompItems[i] = new ComponentSheetManual();
            }
        }
    }
}
