/*
 * Attractors give a power, a world position and the color they attract. Attractables give a
 * position, a color and a players-only flag, and receive a force passed by ref.
 */
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using BefuddledBears.Puzzle.Players;


using BefuddledBears.Puzzle.Stage;

namespace BefuddledBears.Puzzle.Controllers
{
    interface IAttractor
    {
        float AttractivePower { get; }

        Vector2 WorldPosition { get; }

        BallColor AttractsColor { get; }
    }

    interface IAttractable
    {
        Vector2 WorldPosition { get; }

        BallColor Color { get; }

        bool OnlyFollowPlayers { get; }

       void ApplyForce(ref Vector2 force);
    }
}
