/*
 * A ball that can be chained exposes its color, world position, physics body and active state.
 */
using System;

using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;

using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.Controllers;
using BefuddledBears.Puzzle.Players;

namespace BefuddledBears.Puzzle.PhysicsObjects
{
    interface IBallChainable
    {
        BallColor Color { get; }
        Vector2 WorldPosition { get; }
        Body Body { get; }
        Boolean Active { get; }
    }
}
