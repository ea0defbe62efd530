// Stand-in for Farseer Physics 3: the settings class, the Common helpers (Vertices, PolygonTools, MathUtils, Path)
// and the two namespaces the game imports without using anything from them.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics
{
    public static class Settings
    {
        /// <summary>Stored only; this stand-in keeps no diagnostics.</summary>
        public static bool EnableDiagnostics;
    }
}

namespace FarseerPhysics.DebugViews
{
    internal static class NamespaceAnchor { }
}

namespace FarseerPhysics.Common.PhysicsLogic
{
    internal static class NamespaceAnchor { }
}

namespace FarseerPhysics.Common
{
    /// <summary>A list of points, in order.</summary>
    public class Vertices : List<Vector2>
    {
        public Vertices() { }
        public Vertices(int capacity) : base(capacity) { }
        public Vertices(IEnumerable<Vector2> vertices) : base(vertices) { }

        public void Translate(ref Vector2 vector)
        {
            for (int i = 0; i < Count; i++)
                this[i] += vector;
        }
    }

    public static class PolygonTools
    {
        /// <summary>A regular polygon: counter-clockwise, vertex i at angle 2*pi*i/n, starting at (radius, 0).</summary>
        public static Vertices CreateCircle(float radius, int numberOfEdges)
        {
            return CreateEllipse(radius, radius, numberOfEdges);
        }

        /// <summary>Counter-clockwise, vertex i at angle 2*pi*i/n, starting at (xRadius, 0).</summary>
        public static Vertices CreateEllipse(float xRadius, float yRadius, int numberOfEdges)
        {
            var v = new Vertices(numberOfEdges);
            for (int i = 0; i < numberOfEdges; i++)
            {
                double a = 2 * Math.PI * i / numberOfEdges;
                v.Add(new Vector2((float)(xRadius * Math.Cos(a)), (float)(yRadius * Math.Sin(a))));
            }
            return v;
        }
    }

    public static class MathUtils
    {
        public const float Epsilon = 1.192092896e-07f;

        public static bool FloatEquals(float value1, float value2)
        {
            return Math.Abs(value1 - value2) <= Epsilon;
        }

        internal static float Cross(Vector2 a, Vector2 b) { return a.X * b.Y - a.Y * b.X; }

        internal static Vector2 Rotate(Vector2 v, float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            return new Vector2(c * v.X - s * v.Y, s * v.X + c * v.Y);
        }
    }

    /// <summary>A path through control points, walked by a parameter in [0,1] (linear between points).</summary>
    public class Path
    {
        public List<Vector2> ControlPoints = new List<Vector2>();
        public bool Closed;

        public Path() { }
        public Path(IEnumerable<Vector2> controlPoints) { ControlPoints.AddRange(controlPoints); }

        public Vector2 GetPosition(float time)
        {
            int n = ControlPoints.Count;
            if (n == 0) return Vector2.Zero;
            if (n == 1) return ControlPoints[0];
            int segments = Closed ? n : n - 1;
            float t = MathHelper.Clamp(time, 0f, 1f) * segments;
            int i = Math.Min((int)t, segments - 1);
            return Vector2.Lerp(ControlPoints[i], ControlPoints[(i + 1) % n], t - i);
        }
    }
}
