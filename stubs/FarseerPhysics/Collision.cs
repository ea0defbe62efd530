// Stand-in for Farseer Physics 3's Collision namespaces: the AABB and the three shapes the game attaches
// (circle, convex polygon, closed loop). Polygons touch as their inscribed circle; loops as their segments.
using System;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    /// <summary>An axis-aligned box. Only these two fields: callers fill them on a default instance.</summary>
    public struct AABB
    {
        public Vector2 LowerBound;
        public Vector2 UpperBound;

        public AABB(Vector2 min, Vector2 max)
        {
            LowerBound = min;
            UpperBound = max;
        }

        internal static bool Overlap(ref AABB a, ref AABB b, float margin)
        {
            return a.LowerBound.X - margin <= b.UpperBound.X + margin && b.LowerBound.X - margin <= a.UpperBound.X + margin
                && a.LowerBound.Y - margin <= b.UpperBound.Y + margin && b.LowerBound.Y - margin <= a.UpperBound.Y + margin;
        }
    }
}

namespace FarseerPhysics.Collision.Shapes
{
    public abstract class Shape
    {
        public float Density { get; set; }

        /// <summary>Mass and rotational inertia about the body origin, from density and area.</summary>
        internal abstract void ComputeMass(out float mass, out float inertia);

        internal abstract void ComputeAABB(Body body, out AABB aabb);

        /// <summary>First entering hit of the segment p1-p2: a ray starting inside reports nothing; the normal faces p1.</summary>
        internal abstract bool RayCast(Body body, Vector2 p1, Vector2 p2, out float fraction, out Vector2 normal);

        /// <summary>The circle this shape touches others as, in world space; false for a loop.</summary>
        internal virtual bool GetCircle(Body body, out Vector2 center, out float radius)
        {
            center = Vector2.Zero;
            radius = 0;
            return false;
        }

        internal static bool RayCastCircle(Vector2 center, float radius, Vector2 p1, Vector2 p2, out float fraction, out Vector2 normal)
        {
            fraction = 0;
            normal = Vector2.Zero;
            Vector2 s = p1 - center, d = p2 - p1;
            float c = s.LengthSquared() - radius * radius;
            if (c <= 0) return false; // starts inside or on the circle
            float a = d.LengthSquared(), b = Vector2.Dot(s, d);
            float disc = b * b - a * c;
            if (a <= 0 || b >= 0 || disc < 0) return false;
            float t = (-b - (float)Math.Sqrt(disc)) / a;
            if (t < 0 || t > 1) return false;
            fraction = t;
            normal = Vector2.Normalize(s + t * d);
            return true;
        }
    }

    public class CircleShape : Shape
    {
        public float Radius { get; set; }

        public CircleShape(float radius, float density)
        {
            Radius = radius;
            Density = density;
        }

        internal override void ComputeMass(out float mass, out float inertia)
        {
            mass = Density * MathHelper.Pi * Radius * Radius;
            inertia = 0.5f * mass * Radius * Radius;
        }

        internal override void ComputeAABB(Body body, out AABB aabb)
        {
            Vector2 r = new Vector2(Radius, Radius);
            aabb = new AABB(body.Position - r, body.Position + r);
        }

        internal override bool RayCast(Body body, Vector2 p1, Vector2 p2, out float fraction, out Vector2 normal)
        {
            return RayCastCircle(body.Position, Radius, p1, p2, out fraction, out normal);
        }

        internal override bool GetCircle(Body body, out Vector2 center, out float radius)
        {
            center = body.Position;
            radius = Radius;
            return true;
        }
    }

    /// <summary>A convex polygon. It ray-casts as itself and touches other shapes as its inscribed circle.</summary>
    public class PolygonShape : Shape
    {
        public Vertices Vertices { get; private set; }

        private Vector2 centroid;
        private float area, inscribed, circumscribed;

        public PolygonShape(Vertices vertices, float density)
        {
            Density = density;
            Vertices = new Vertices(vertices);
            float signed = 0;
            Vector2 c = Vector2.Zero;
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vector2 a = Vertices[i], b = Vertices[(i + 1) % Vertices.Count];
                float cr = MathUtils.Cross(a, b);
                signed += cr / 2;
                c += cr / 6 * (a + b);
            }
            if (signed < 0) Vertices.Reverse(); // keep counter-clockwise so edge normals face out
            area = Math.Abs(signed);
            centroid = signed != 0 ? c / signed : Vector2.Zero;
            inscribed = float.MaxValue;
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vector2 a = Vertices[i], e = Vector2.Normalize(Vertices[(i + 1) % Vertices.Count] - a);
                inscribed = Math.Min(inscribed, Math.Abs(MathUtils.Cross(e, centroid - a)));
                circumscribed = Math.Max(circumscribed, (a - centroid).Length());
            }
        }

        internal override void ComputeMass(out float mass, out float inertia)
        {
            mass = Density * area;
            inertia = 0;
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vector2 a = Vertices[i], b = Vertices[(i + 1) % Vertices.Count];
                inertia += Density * MathUtils.Cross(a, b) / 12 * (a.LengthSquared() + Vector2.Dot(a, b) + b.LengthSquared());
            }
        }

        // Rotation-independent box around the circumscribed circle, so neighbours keep their pair however they turn.
        internal override void ComputeAABB(Body body, out AABB aabb)
        {
            // Farseer fits a polygon's box tightly around its rotated vertices. This box is a
            // square about the circumscribed circle, so it is wider than the polygon whenever the
            // polygon is not round.
            Vector2 c = body.GetWorldPoint(centroid), r = new Vector2(circumscribed, circumscribed);
            aabb = new AABB(c - r, c + r);
        }

        internal override bool RayCast(Body body, Vector2 p1, Vector2 p2, out float fraction, out Vector2 normal)
        {
            fraction = 0;
            normal = Vector2.Zero;
            Vector2 a = body.GetLocalPoint(p1), d = body.GetLocalPoint(p2) - a;
            float lower = 0, upper = 1;
            int index = -1;
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vector2 v = Vertices[i], e = Vertices[(i + 1) % Vertices.Count] - v;
                Vector2 n = new Vector2(e.Y, -e.X);
                float num = Vector2.Dot(n, v - a), den = Vector2.Dot(n, d);
                if (den == 0)
                {
                    if (num < 0) return false;
                }
                else if (den < 0 && num < lower * den)
                {
                    lower = num / den;
                    index = i;
                }
                else if (den > 0 && num < upper * den)
                {
                    upper = num / den;
                }
                if (upper < lower) return false;
            }
            if (index < 0) return false; // started inside
            Vector2 edge = Vertices[(index + 1) % Vertices.Count] - Vertices[index];
            fraction = lower;
            normal = Vector2.Normalize(MathUtils.Rotate(new Vector2(edge.Y, -edge.X), body.Rotation));
            return true;
        }

        /// <summary>
        /// Farseer collides a polygon by its own outline. Here a polygon meets every other shape as
        /// the circle inscribed about its centroid, so corners can sink into other shapes and flat
        /// sides act round.
        /// </summary>
        internal override bool GetCircle(Body body, out Vector2 center, out float radius)
        {
            center = body.GetWorldPoint(centroid);
            radius = inscribed;
            return true;
        }
    }

    /// <summary>A closed chain of two-sided segments (the stage rim). No mass.</summary>
    public class LoopShape : Shape
    {
        public Vertices Vertices { get; private set; }

        public LoopShape(Vertices vertices)
        {
            Vertices = new Vertices(vertices);
        }

        internal override void ComputeMass(out float mass, out float inertia)
        {
            mass = 0;
            inertia = 0;
        }

        internal override void ComputeAABB(Body body, out AABB aabb)
        {
            Vector2 min = new Vector2(float.MaxValue), max = new Vector2(float.MinValue);
            foreach (Vector2 v in Vertices)
            {
                Vector2 w = body.GetWorldPoint(v);
                min = Vector2.Min(min, w);
                max = Vector2.Max(max, w);
            }
            aabb = new AABB(min, max);
        }

        internal override bool RayCast(Body body, Vector2 p1, Vector2 p2, out float fraction, out Vector2 normal)
        {
            fraction = 2;
            normal = Vector2.Zero;
            Vector2 a = body.GetLocalPoint(p1), d = body.GetLocalPoint(p2) - a;
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vector2 v = Vertices[i], e = Vertices[(i + 1) % Vertices.Count] - v;
                float den = MathUtils.Cross(d, e);
                if (den == 0) continue;
                float t = MathUtils.Cross(v - a, e) / den, s = MathUtils.Cross(v - a, d) / den;
                if (t < 0 || t > 1 || s < 0 || s > 1 || t >= fraction) continue;
                Vector2 n = Vector2.Normalize(new Vector2(e.Y, -e.X));
                if (Vector2.Dot(n, d) > 0) n = -n; // face the ray's origin
                fraction = t;
                normal = MathUtils.Rotate(n, body.Rotation);
            }
            return fraction <= 1;
        }

        /// <summary>The segments' contacts with a circle (world space): normals push the circle; centres outside come back in.</summary>
        internal int Collide(Body body, Vector2 center, float radius, ContactPoint[] points)
        {
            Vector2 c = body.GetLocalPoint(center);
            int count = 0, n = Vertices.Count;
            bool inside = false;
            float best = float.MaxValue;
            Vector2 bestPoint = Vector2.Zero;
            for (int i = 0; i < n; i++)
            {
                Vector2 a = Vertices[i], b = Vertices[(i + 1) % n], e = b - a;
                if ((a.Y > c.Y) != (b.Y > c.Y) && c.X < a.X + (c.Y - a.Y) / (b.Y - a.Y) * e.X)
                    inside = !inside;
                float t = MathHelper.Clamp(Vector2.Dot(c - a, e) / e.LengthSquared(), 0, 1);
                Vector2 q = a + t * e;
                float dist = (c - q).Length();
                if (dist < best) { best = dist; bestPoint = q; }
                if (dist < radius && dist > 1e-6f && count < points.Length)
                    points[count++] = new ContactPoint(MathUtils.Rotate((c - q) / dist, body.Rotation), radius - dist, false);
            }
            // Farseer's loop has no inside, so a circle that has passed through a segment stays
            // out. Here the even-odd crossing test above decides inside, and a centre found
            // outside or exactly on the rim is always sent back.
            if (inside && best > 1e-6f) return count;
            // Outside (tunnelled) or on the rim: one hard contact pushing the centre back in.
            Vector2 inward = bestPoint - c;
            if (best <= 1e-6f)
            {
                inward = Vector2.Zero;
                foreach (Vector2 v in Vertices) inward += v;
                inward = inward / n - c;
            }
            if (inward == Vector2.Zero) return 0;
            points[0] = new ContactPoint(MathUtils.Rotate(Vector2.Normalize(inward), body.Rotation), best + radius, true);
            return 1;
        }
    }

    internal struct ContactPoint
    {
        public Vector2 Normal; // pushes the circle
        public float Depth;
        public bool Hard;
        public float Bias, Impulse;

        public ContactPoint(Vector2 normal, float depth, bool hard)
        {
            Normal = normal;
            Depth = depth;
            Hard = hard;
            Bias = Impulse = 0;
        }
    }
}
