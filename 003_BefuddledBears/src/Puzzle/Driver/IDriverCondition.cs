/*
 * A driver condition has a priority, a winning flag and team, start and end splash names, and an
 * IsMet check. ISpawner returns a spawn count for each game time.
 */
using System;
using Microsoft.Xna.Framework;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.Players;

namespace BefuddledBears.Puzzle.Driver
{
    interface IDriverCondition
    {
        Int32 Priority { get; }
        
        Boolean IsWinningCondition { get; }
        
        Int32 WinningTeam { get; }
        
        String StartSplash { get; }
        
        String EndSplash { get; }
        
        Boolean IsMet();
    }

    interface ISpawner
    {
        Int32 ShouldSpawn(GameTime gameTime);
    }
}
