/*
 * Collects active scoring balls of a matching colour whose centres lie within a circle. It runs a
 * Farseer bounding-box query on the box around the circle and applies a distance test in the
 * callback. FindInCircle stores the search parameters in static fields for QueryAABB to read, so
 * one search must finish before another starts. Results are appended to the caller's list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BefuddledBears.Puzzle.PhysicsObjects;

namespace BefuddledBears.Puzzle.Stage
{
    static class CatchAreaLogic
    {
        static Vector2 searchCenter;
        static float searchRadiusSquared;
        static List<BallScoring> searchFound;
        static BallColor searchColor;
        static Func<FarseerPhysics.Dynamics.Fixture, bool> CachedQueryAABB = QueryAABB;

        public static void FindInCircle(ScenePuzzle scene, Vector2 center, float radius, BallColor color, List<BallScoring> list)
        {
            FarseerPhysics.Collision.AABB aabb = new FarseerPhysics.Collision.AABB(
                new Vector2(center.X - radius, center.Y - radius),
                new Vector2(center.X + radius, center.Y + radius));
            searchCenter = center;
            searchRadiusSquared = radius * radius;
            searchColor = color;
            searchFound = list;
            scene.Stage.Physics.QueryAABB(CachedQueryAABB, ref aabb);
            searchFound = null;
        }

        private static bool QueryAABB(FarseerPhysics.Dynamics.Fixture fixture)
        {
            BallScoring scorer = fixture.Body.UserData as BallScoring;
            if (scorer != null && scorer.Active && BallColorTools.IsMatching(searchColor, scorer.Color))
            {
                Vector2 pos = scorer.WorldPosition;
                Vector2 dist = new Vector2(pos.X - searchCenter.X, pos.Y - searchCenter.Y);
                // Comparing squared distances avoids a square root; with radius 2, a ball offset
                // (1, 1) gives 2 ≤ 4 and is kept, while (2, 2) gives 8 and is dropped although it
                // lies inside the box.
                if (dist.LengthSquared() <= searchRadiusSquared)
                {
                    searchFound.Add(scorer);
                }
            }
            return true;
        }
    }
}
