/*
 * Vector helpers for angles in radians and for segment intersection.
 */
using System;
using Microsoft.Xna.Framework;

namespace Dalvaria.Utils
{
    public static class DalvariaMath
    {
        /// <summary>
        /// Unit vector pointing at angle, measured from the positive X axis.
        /// </summary>
        public static Vector2 RotationVector(float angle)
        {
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        public static Vector2 RotationVector(float angle, float length)
        {
            return new Vector2((float)Math.Cos(angle) * length, (float)Math.Sin(angle) * length);
        }

        public static Vector2 RotationVectorAround(float angle, float length, Vector2 origin)
        {
            return new Vector2((float)Math.Cos(angle) * length + origin.X, (float)Math.Sin(angle) * length + origin.Y);
        }

        /// <summary>
        /// Same result as the overload above; origin is passed by reference only and is not
        /// written.
        /// </summary>
        public static Vector2 RotationVectorAround(float angle, float length, ref Vector2 origin)
        {
            return new Vector2((float)Math.Cos(angle) * length + origin.X, (float)Math.Sin(angle) * length + origin.Y);
        }

        public static float VectorAngle(Vector2 vector)
        {
            // The result lies between -π and π.
            return (float)Math.Atan2(vector.Y, vector.X);
        }

        public static bool LineLineIntersects(Vector2 a, Vector2 b, Vector2 c, Vector2 d, out Vector2 point)
        {
            point = Vector2.Zero;
            float s1, s2, d1, d2;
            // Cross product of the two directions. It is zero when the segments are parallel,
            // collinear or either has zero length, and that case reports no intersection.
            d1 = ((b.X - a.X) * (d.Y - c.Y) - (b.Y - a.Y) * (d.X - c.X));
            if (d1 == 0) return false;
            s1 = (((a.Y - c.Y) * (d.X - c.X) - (a.X - c.X) * (d.Y - c.Y)));
            s1 /= d1;
            d2 = ((a.Y - c.Y) * (b.X - a.X) - (a.X - c.X) * (b.Y - a.Y));
            s2 = d2 / d1;

            // s1 and s2 are positions along ab and cd, and endpoints count as hits. For a (0,0), b
            // (2,0), c (1,-1) and d (1,1): d1 is 4, s1 and s2 are 0.5, and point is (1,0).
            if (s1 < 0 || s1 > 1 || s2 < 0 || s2 > 1)
            {
                return false;
            }

            point.X = a.X + s1 * (b.X - a.X);
            point.Y = a.Y + s1 * (b.Y - a.Y);

            return true;
        }
    }
}
