/*
 * Supplies a ball's position, sprite offset, rotation and frame index for drawing.
 */
using System;
using Microsoft.Xna.Framework;

namespace BefuddledBears.Puzzle.PhysicsObjects
{
    public interface IBallDrawable
    {
        Vector2 WorldPosition { get; }

        Vector2 SpriteOffset { get; }

        float Rotation { get; }

        Int32 FrameIndex { get; }
    }
}
