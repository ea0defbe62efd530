/*
 * Collision bits: one per player, combined as PlayerBodies = 15, one per object kind up to Sensor
 * = 1024, and All as int.MaxValue.
 */
using System;

namespace BefuddledBears.Puzzle.PhysicsObjects
{
    [FlagsAttribute]
    public enum PhysicsObjectCollision
    {
        None = 0,
        PlayerOne = 1,
        PlayerTwo = 2,
        PlayerThree = 4,
        PlayerFour = 8,
        PlayerBodies = PlayerOne|PlayerTwo|PlayerThree|PlayerFour,
        BallScoring = 16,
        BallAttractor = 32,
        BallLoot = 64,
        Projectiles = 128,
        Bounds = 256,
        BallSpecial = 512,
        Sensor = 1024,

        All = 2147483647
    }
}
