/*
 * A new unlock pairs a player with an ID; seven kinds of results page table.
 */
using System;

using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using BefuddledBears.Common;
using BefuddledBears.Puzzle.Results;

namespace BefuddledBears.Puzzle.Results
{
    struct NewUnlock { public PlayerIndex Player; public Int32 ID; }
    enum PageTableType { Score, Time, ItemUse, Targets, Resources, Misc, ItemScore }

}
