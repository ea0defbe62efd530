/*
 * A display manager refreshes, holds a side index and is told splash indices.
 */
using System;

namespace BefuddledBears.Puzzle.Driver
{
    interface IObjDisplayManager
    {
        void RefreshDisplay();

        Int32 DisplaySide { get; set; }

        void NotifySplashIndex(Int32 index);
    }
}
