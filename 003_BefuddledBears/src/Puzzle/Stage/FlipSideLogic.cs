/*
 * Casts a ray from an arm position along its angle and reports where it meets the puzzle bounds,
 * together with the angle of the surface normal there.
 */
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using Dalvaria.Utils;

namespace BefuddledBears.Puzzle.Stage
{
    internal static class FlipSideLogic
    {
        /// <summary>
        /// Results pass from the callback to FindFlipSide through static fields, so calls must not
        /// overlap.
        /// </summary>
        private static bool RayCastSuccess = false;
        private static Vector2 RayCastPoint;
        private static Vector2 RayCastNormal;
        /// <summary>
        /// Caching the delegate avoids creating a new one on every cast.
        /// </summary>
        private static readonly RayCastCallback CachedRayCast = RayCast;

        public static bool FindFlipSide(
            ScenePuzzle scene, ref Vector2 armPos, float armAngle, 
            out Vector2 flipPos, out float flipAngle)
        {
            RayCastSuccess = false;
            scene.Stage.Physics.RayCast(
                CachedRayCast, 
                armPos, 
                DalvariaMath.RotationVectorAround(armAngle, PuzzleStage.WorldLength, ref armPos));

            if (RayCastSuccess)
            {
                flipAngle = DalvariaMath.VectorAngle(RayCastNormal);
                flipPos = RayCastPoint;
                return true;
            }
            else
            {
                flipPos = Vector2.Zero;
                flipAngle = 0;
                return false;
            }
        }

        private static float RayCast(Fixture fixture, Vector2 point, Vector2 normal, float fraction)
        {
            if (fixture.Body.UserData is PuzzleBounds)
            {
                RayCastSuccess = true;
                RayCastPoint = point;
                RayCastNormal = normal;
                // Returning 0 ends the cast at this hit; returning -1 makes Farseer ignore
                // fixtures that are not puzzle bounds.
                return 0;
            }
            else
            {
                return -1;
            }
        }
    }
}
