/*
 * Builds the round wall of the puzzle as a 32-point loop fixture centered on the stage, using
 * equal radii on both axes. The loop is in the Bounds collision category and collides with every
 * category. A world-space copy of its vertices, with one normal per edge, supports a
 * point-in-bounds test.
 */
using System;
using System.Linq;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.PhysicsObjects;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;
using Dalvaria.Utils;

namespace BefuddledBears.Puzzle.Stage
{
    class PuzzleBounds
    {
        private Body body;

        public Vertices EdgeWorldPoints, EdgeWorldNormals;

        public PuzzleBounds(World pworld)
        {
            var points = PolygonTools.CreateEllipse(PuzzleStage.WorldBoundsRadius, PuzzleStage.WorldBoundsRadius, 32);
            var pos = PuzzleStage.WorldCenter;

            var shape = new LoopShape(points);

            body = BodyFactory.CreateBody(pworld, pos);
            body.UserData = this;
            body.CreateFixture(shape);
            body.FixtureList[0].CollisionCategories = (Category)PhysicsObjectCollision.Bounds;
            body.FixtureList[0].CollidesWith = Category.All;

            // Compute world points
            points = new Vertices(points);
            // Translating a copy keeps the vertices given to the LoopShape in body-local
            // coordinates.
            points.Translate(ref pos);
            EdgeWorldPoints = points;

            // Compute normals
            EdgeWorldNormals = new Vertices(EdgeWorldPoints.Count);
            for (int i = 0; i < EdgeWorldPoints.Count; i++)
            {
                int i1 = i;
                // The last edge wraps back to vertex 0, which closes the loop.
                int i2 = i + 1 < EdgeWorldPoints.Count ? i + 1 : 0;

                Vector2 edge = EdgeWorldPoints[i2] - EdgeWorldPoints[i1];

                // The edge is turned a quarter turn: an edge of (1,0) gets the normal (0,-1).
                Vector2 normal = new Vector2(edge.Y, -edge.X);
                normal.Normalize();
                EdgeWorldNormals.Add(normal);
            }
        }

        /// <summary>
        /// Returns false as soon as the point lies on the positive side of any edge's normal. A
        /// point exactly on an edge line gives d = 0 and still passes.
        /// </summary>
        public bool TestPoint(ref Vector2 worldPos)
        {
            for (int i = 0; i < EdgeWorldPoints.Count; ++i)
            {
                Vector2 temp = worldPos - EdgeWorldPoints[i];

                float d = Vector2.Dot(EdgeWorldNormals[i], temp);
                if (d > 0.0f)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
