/*
 * Critical hits, or normal ones that add to or skip the meter.
 */
using Microsoft.Xna.Framework;
using FarseerPhysics;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.PhysicsObjects;

namespace BefuddledBears.Puzzle.Players
{
    public enum CriticalMode { Critical, NormalAddMeter, NormalSkipMeter }
}
