/*
 * Places balls on a hexagonal lattice around a center point. It calls a Spawner delegate given by
 * the caller once for each position. Each spawned ball gets a rotation picked at random from six
 * steps of 60 degrees. Rings are built from 1 to the given count, and ring i has 6i positions.
 * Lattice spacing comes from BallAbstract.Radius.
 */
using System;
using Microsoft.Xna.Framework;

namespace BefuddledBears.Puzzle.Driver
{
    class HexBallSpawner
    {
        internal delegate void Spawner(Vector2 pos, float rot);

        /// <summary>
        /// Six angles in steps of 2π/6: 0, π/3, 2π/3, π, 4π/3 and 5π/3.
        /// </summary>
        private static readonly float[] HexRots = RotationIncrements(6);


        private static float[] RotationIncrements(int num)
        {
            float[] angles = new float[num];

            for (int i = 0; i < num; i++)
                angles[i] = MathHelper.TwoPi * i / num;

            return angles;
        }

        private static void SpawnHelper(ScenePuzzle scene, Spawner spawnFunc, Vector2 pos, float[] angles)
        {
            // Random.Next(Length) gives an index from 0 to Length-1, so any of the given angles
            // can be picked.
            spawnFunc(pos, angles[scene.Random.Next(angles.Length)]);
        }

        /// <summary>
        /// The rings are spawned first. The optional center ball comes last, always with rotation 0
        /// rather than a random angle.
        /// </summary>
        internal static void SpawnInHex(ScenePuzzle scene, Spawner spawnFunc, Vector2 center, int rings, bool makeCenter)
        {
            SpawnInHex(scene, spawnFunc, center, rings);

            if (makeCenter)
                spawnFunc(center, 0f);
        }

        /// <summary>
        /// Uses dx = 1.5·radius and dy = (√3/2)·radius. Each of the six inner loops walks one side
        /// of ring i in i steps. For ring 1 the offsets are (0,2dy), (dx,dy), (dx,-dy), (0,-2dy),
        /// (-dx,-dy) and (-dx,dy). A rings value of 0 or less spawns nothing.
        /// </summary>
        internal static void SpawnInHex(ScenePuzzle scene, Spawner spawnFunc, Vector2 center, int rings)
        {
            float hexRadius = PhysicsObjects.BallAbstract.Radius;
            float sqrt3Over2 = (float)(Math.Sqrt(3) / 2.0);

            float dx = 3f / 2f * hexRadius;
            float dy = sqrt3Over2 * hexRadius;


            for (int i = 1; i <= rings; i++)
            {
                // hex spiral chain-hopping
                for (int j = 0; j < i; j++)
                    SpawnHelper(scene, spawnFunc, new Vector2(center.X + (j * dx), center.Y + (((i * 2) - j) * dy)), HexRots);

                for (int j = 0; j < i; j++)
                    SpawnHelper(scene, spawnFunc, new Vector2(center.X + (i * dx), center.Y + ((i - (j * 2)) * dy)), HexRots);

                for (int j = 0; j < i; j++)
                    SpawnHelper(scene, spawnFunc, new Vector2(center.X + ((i - j) * dx), center.Y + ((-i - j) * dy)), HexRots);

                for (int j = 0; j < i; j++)
                    SpawnHelper(scene, spawnFunc, new Vector2(center.X + (-j * dx), center.Y + (((-i * 2) + j) * dy)), HexRots);

                for (int j = 0; j < i; j++)
                    SpawnHelper(scene, spawnFunc, new Vector2(center.X + (-i * dx), center.Y + ((-i + (j * 2)) * dy)), HexRots);

                for (int j = 0; j < i; j++)
                    SpawnHelper(scene, spawnFunc, new Vector2(center.X + (-i + j) * dx, center.Y + (i + j) * dy), HexRots);
            }
        }
    }
}
