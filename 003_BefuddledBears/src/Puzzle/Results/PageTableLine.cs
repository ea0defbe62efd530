/*
 * One row of a results table: a black name label filled from the constructor, plus the requested
 * number of black data labels whose text starts unset.
 */
using System;
using Dalvaria.Sprites;
using Microsoft.Xna.Framework;

namespace BefuddledBears.Puzzle.Results
{
    class PageTableLine
    {
        // Interface.
        public ComponentString[] CompDatas;
        public ComponentString CompName;
        public PageTableLine(string name, int datas)
        {
            CompName = new ComponentString() { Color = Color.Black, String = name };
            CompDatas = new ComponentString[datas];
            for (int b = 0; b < datas; b++) { CompDatas[b] = new ComponentString() { Color = Color.Black }; }
        }
    }
}
