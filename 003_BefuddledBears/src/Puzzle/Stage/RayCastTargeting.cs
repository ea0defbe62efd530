/*
 * Finds the body nearest along a ray and returns its BallScoring user data, or null if nothing is
 * hit or that body holds none.
 */
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using BefuddledBears.Puzzle.PhysicsObjects;
using Dalvaria.Utils;

using FCategory = FarseerPhysics.Dynamics.Category;

namespace BefuddledBears.Puzzle.Stage
{
    static class RayCastTargeting
    {
        private static readonly RayCastCallback CachedRayCast = RayCast;

        private static Body FoundBody;
        private static float minFraction;

        public static BallScoring FindHit(ScenePuzzle scene, Vector2 start, float direction)
        {
            minFraction = 1.0f;
            scene.Stage.Physics.RayCast(
                CachedRayCast,
                start,
                DalvariaMath.RotationVectorAround(direction, PuzzleStage.WorldLength, ref start));
            BallScoring retval = FoundBody == null? null : FoundBody.UserData as BallScoring;
            // Clearing the body here lets the next cast start empty.
            FoundBody = null;
            return retval;
        }

        private static float RayCast(Fixture fixture, Vector2 point, Vector2 normal, float fraction)
        {
            if (fraction < minFraction)
            {
                minFraction = fraction;
                FoundBody = fixture.Body;
                // Returning the fraction clips the ray to this hit, so later reports are only
                // closer fixtures; a farther hit returns minFraction and leaves the clip
                // unchanged.
                return fraction;
            }
            else
            {
                return minFraction;
            }
        }
    }
}
