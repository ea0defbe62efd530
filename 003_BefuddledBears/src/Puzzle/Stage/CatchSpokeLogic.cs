/*
 * Gathers active scoring balls of a matching colour that touch a start point or lie along evenly
 * spaced rays cast out from it through the Farseer world. The search state and a set of
 * already-seen fixtures live in static fields shared by the callbacks, so calls must not overlap.
 * The set is cleared at the end of each search, so a fixture is judged once per call even when the
 * point test and several spokes all reach it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BefuddledBears.Puzzle.PhysicsObjects;
using Dalvaria.Utils;

namespace BefuddledBears.Puzzle.Stage
{
    static class CatchSpokeLogic
    {
        static Set<FarseerPhysics.Dynamics.Fixture> hitSet = new Set<FarseerPhysics.Dynamics.Fixture>();
        static List<BallScoring> searchList;
        static Vector2 searchPosition;
        static BallColor searchColor;

        static float pointEpsilon = 0.1f;

        public static void FindAlongSpokes(ScenePuzzle scene, Vector2 start, float zeroAngle, int spokes, BallColor color, List<BallScoring> list)
        {
            float length = PuzzleStage.WorldLength;
            // For example, 4 spokes gives rays at zeroAngle plus 0, 90, 180 and 270 degrees; with
            // 0 spokes the loop is skipped and only the point search runs.
            float angleWidth = MathHelper.TwoPi / spokes;

            searchPosition = start;
            searchList = list;
            searchColor = color;
            FindAtPoint(scene);

            for (int spoke = 0; spoke < spokes; spoke++)
            {
                Vector2 dest = Dalvaria.Utils.DalvariaMath.RotationVectorAround(zeroAngle + angleWidth * spoke, length, ref start);
                scene.Stage.Physics.RayCast(RayCastQuery, start, dest);
            }

            searchList = null;
            hitSet.Clear();
        }

        private static void FindAtPoint(ScenePuzzle scene)
        {
            FarseerPhysics.Collision.AABB aabb;
            Vector2 epsilonTopRight = new Vector2(pointEpsilon, pointEpsilon);
            aabb.LowerBound = searchPosition - epsilonTopRight;
            aabb.UpperBound = searchPosition + epsilonTopRight;
            scene.Stage.Physics.QueryAABB(PointQuery, ref aabb);
        }

        private static bool HitFixture(FarseerPhysics.Dynamics.Fixture fixture)
        {
            // A hit on the stage bounds returns false, which RayCastQuery turns into clipping the
            // ray at that point.
            if (fixture.Body.UserData is PuzzleBounds) { return false; }
            if (!hitSet.Contains(fixture))
            {
                hitSet.Add(fixture);
                BallScoring scorer = fixture.Body.UserData as BallScoring;
                if (scorer != null && scorer.Active && BallColorTools.IsMatching(searchColor, scorer.Color))
                {
                    searchList.Add(scorer);
                }
            }
            return true;
        }

        private static bool PointQuery(FarseerPhysics.Dynamics.Fixture fixture)
        {
            HitFixture(fixture);
            return true;
        }

        private static float RayCastQuery(FarseerPhysics.Dynamics.Fixture fixture, Vector2 point, Vector2 normal, float fraction)
        {
            // Returning -1 ignores the fixture so the ray carries on through balls; returning the
            // fraction clips the ray at a bounds hit.
            if (HitFixture(fixture)) { return -1; }
            return fraction;
        }
    }
}
