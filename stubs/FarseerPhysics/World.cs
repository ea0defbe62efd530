// Stand-in for Farseer Physics 3's World: steps the bodies (forces, impulses, damping, contacts with restitution,
// pins, controllers), keeps each body's contact list, and answers ray casts and AABB queries.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Controllers;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public class World
    {
        private const float MaxSubStep = 1f / 120f;
        private const int VelocityIterations = 8;
        private const float PairMargin = 0.1f;          // boxes this near make a pair (and a contact-list entry)
        private const float BounceThreshold = 0.5f;     // slower approaches do not bounce
        private const float Slop = 0.005f, Correction = 0.2f, MaxCorrection = 0.2f;

        private readonly List<Body> bodies = new List<Body>();
        private readonly List<Controller> controllers = new List<Controller>();
        private readonly List<Joint> joints = new List<Joint>();
        private readonly List<Contact> contacts = new List<Contact>();
        private readonly Dictionary<long, Contact> pairs = new Dictionary<long, Contact>();
        private readonly List<Fixture> active = new List<Fixture>();
        private readonly List<AABB> boxes = new List<AABB>();
        private readonly HashSet<Body> pinned = new HashSet<Body>();
        private int fixtureIds;

        public Vector2 Gravity { get; set; }

        public World(Vector2 gravity)
        {
            Gravity = gravity;
        }

        internal void AddBody(Body body) { bodies.Add(body); }
        internal int NextFixtureId() { return fixtureIds++; }

        public void AddController(Controller controller)
        {
            if (controllers.Contains(controller)) return;
            controller.World = this;
            controllers.Add(controller);
        }

        public void AddJoint(Joint joint)
        {
            if (!joints.Contains(joint)) joints.Add(joint);
        }

        public void RemoveJoint(Joint joint)
        {
            joints.Remove(joint);
        }

        /// <summary>Advances dt seconds: controllers once, then sub-steps of at most 1/120 s; forces then cleared.</summary>
        public void Step(float dt)
        {
            if (dt <= 0) return;
            foreach (Controller c in controllers.ToArray()) c.Update(dt);
            // Farseer advances one step of dt. Here dt is cut into equal sub-steps of at most
            // 1/120 s; for example, 1/60 s gives two of 1/120 s, and the 1e-4 keeps float rounding
            // of 2.0000002 from making it three.
            int n = Math.Max(1, (int)Math.Ceiling(dt / MaxSubStep - 1e-4f));
            for (int i = 0; i < n; i++) SubStep(dt / n);
            foreach (Body b in bodies) b.Force = Vector2.Zero;
        }

        private void SubStep(float h)
        {
            pinned.Clear();
            foreach (Joint j in joints)
                if (j.BodyA != null && j.BodyA.Enabled && j.BodyA.BodyType == BodyType.Dynamic) pinned.Add(j.BodyA);

            foreach (Body b in bodies)
            {
                if (!b.Enabled || b.BodyType != BodyType.Dynamic) continue;
                if (pinned.Contains(b)) b.LinearVelocity = Vector2.Zero;
                else b.LinearVelocity = (b.LinearVelocity + h * (Gravity + b.InvMass * b.Force)) / (1 + h * b.LinearDamping);
                b.AngularVelocity /= 1 + h * b.AngularDamping;
            }

            UpdateContacts();

            // Normal impulses only: every touch is circle-to-circle or circle-to-segment along the circle's radius, so no torque.
            foreach (Contact c in contacts)
            {
                if (!Solvable(c)) continue;
                float e = Math.Max(c.FixtureA.Restitution, c.FixtureB.Restitution);
                for (int k = 0; k < c.PointCount; k++)
                {
                    float vn = Vector2.Dot(c.FixtureB.Body.LinearVelocity - c.FixtureA.Body.LinearVelocity, c.Points[k].Normal);
                    c.Points[k].Bias = vn < -BounceThreshold ? -e * vn : 0;
                    c.Points[k].Impulse = 0;
                }
            }
            // Unlike Farseer's solver, no friction or angular impulse is ever applied here, so
            // Fixture.Friction and Body.Friction have no effect on motion.
            for (int it = 0; it < VelocityIterations; it++)
                foreach (Contact c in contacts)
                {
                    if (!Solvable(c)) continue;
                    Body a = c.FixtureA.Body, b = c.FixtureB.Body;
                    float ia = InvMass(a), ib = InvMass(b);
                    for (int k = 0; k < c.PointCount; k++)
                    {
                        ref ContactPoint p = ref c.Points[k];
                        float vn = Vector2.Dot(b.LinearVelocity - a.LinearVelocity, p.Normal);
                        float total = Math.Max(p.Impulse + (p.Bias - vn) / (ia + ib), 0);
                        Vector2 j = (total - p.Impulse) * p.Normal;
                        p.Impulse = total;
                        a.LinearVelocity -= ia * j;
                        b.LinearVelocity += ib * j;
                    }
                }

            foreach (Body b in bodies)
            {
                if (!b.Enabled || b.BodyType == BodyType.Static) continue;
                b.Position += h * b.LinearVelocity;
                if (!b.FixedRotation) b.Rotation += h * b.AngularVelocity;
            }

            // Push overlapping shapes apart (gently, unless a centre has left the rim).
            foreach (Contact c in contacts)
            {
                if (!Solvable(c)) continue;
                Body a = c.FixtureA.Body, b = c.FixtureB.Body;
                float ia = InvMass(a), ib = InvMass(b);
                for (int k = 0; k < c.PointCount; k++)
                {
                    ContactPoint p = c.Points[k];
                    float depth = p.Depth - h * Vector2.Dot(b.LinearVelocity - a.LinearVelocity, p.Normal);
                    float move = p.Hard ? Math.Max(depth, 0) : Math.Min(Correction * Math.Max(depth - Slop, 0), MaxCorrection);
                    a.Position -= ia / (ia + ib) * move * p.Normal;
                    b.Position += ib / (ia + ib) * move * p.Normal;
                }
            }

            // A FixedRevoluteJoint is not solved as a constraint as in Farseer. Its body counts as
            // immovable in contacts for the sub-step and loses its linear velocity, and here it is
            // moved back so its local anchor sits on the world anchor.
            foreach (Joint j in joints)
                if (j is FixedRevoluteJoint pin && pinned.Contains(pin.BodyA)) pin.Pin();
        }

        private float InvMass(Body b) { return pinned.Contains(b) ? 0 : b.InvMass; }

        private bool Solvable(Contact c)
        {
            return c.IsTouching && c.Enabled && !c.Destroyed && InvMass(c.FixtureA.Body) + InvMass(c.FixtureB.Body) > 0;
        }

        private static bool ShouldCollide(Fixture a, Fixture b)
        {
            Body ba = a.Body, bb = b.Body;
            return ba != bb && ba.Enabled && bb.Enabled
                && (ba.BodyType == BodyType.Dynamic || bb.BodyType == BodyType.Dynamic)
                && (a.CollidesWith & b.CollisionCategories) != 0 && (b.CollidesWith & a.CollisionCategories) != 0;
        }

        /// <summary>Drops pairs that left or no longer pass the filters, makes new ones, then finds the touches.</summary>
        private void UpdateContacts()
        {
            active.Clear();
            boxes.Clear();
            foreach (Body b in bodies)
                if (b.Enabled)
                    foreach (Fixture f in b.FixtureList)
                    {
                        AABB box;
                        f.Shape.ComputeAABB(b, out box);
                        active.Add(f);
                        boxes.Add(box);
                    }

            foreach (Contact c in contacts)
            {
                AABB a, b;
                c.FixtureA.Shape.ComputeAABB(c.FixtureA.Body, out a);
                c.FixtureB.Shape.ComputeAABB(c.FixtureB.Body, out b);
                if (!ShouldCollide(c.FixtureA, c.FixtureB) || !AABB.Overlap(ref a, ref b, PairMargin)) Destroy(c);
            }
            contacts.RemoveAll(c => c.Destroyed);

            for (int i = 0; i < active.Count; i++)
                for (int k = i + 1; k < active.Count; k++)
                {
                    AABB a = boxes[i], b = boxes[k];
                    if (!AABB.Overlap(ref a, ref b, PairMargin) || !ShouldCollide(active[i], active[k])) continue;
                    long key = Key(active[i], active[k]);
                    if (!pairs.ContainsKey(key)) Create(active[i], active[k], key);
                }

            foreach (Contact c in contacts.ToArray())
            {
                if (c.Destroyed) continue;
                bool was = c.IsTouching;
                Collide(c);
                if (!c.IsTouching || was) continue;
                c.Enabled = true;
                Fixture a = c.FixtureA, b = c.FixtureB;
                if (a.OnCollision != null && !a.OnCollision(a, b, c)) c.Enabled = false;
                if (b.OnCollision != null && !b.OnCollision(b, a, c)) c.Enabled = false;
            }
            contacts.RemoveAll(c => c.Destroyed);
        }

        private static long Key(Fixture a, Fixture b)
        {
            return Math.Min(a.Id, b.Id) * (1L << 32) + Math.Max(a.Id, b.Id);
        }

        private void Create(Fixture a, Fixture b, long key)
        {
            if (a.Id > b.Id) { Fixture t = a; a = b; b = t; }
            var c = new Contact(a, b);
            pairs[key] = c;
            contacts.Add(c);
            Link(a.Body, c.EdgeA);
            Link(b.Body, c.EdgeB);
        }

        private static void Link(Body body, ContactEdge edge)
        {
            edge.Prev = null;
            edge.Next = body.ContactList;
            if (body.ContactList != null) body.ContactList.Prev = edge;
            body.ContactList = edge;
        }

        private static void Unlink(Body body, ContactEdge edge)
        {
            if (edge.Prev != null) edge.Prev.Next = edge.Next;
            else if (body.ContactList == edge) body.ContactList = edge.Next;
            if (edge.Next != null) edge.Next.Prev = edge.Prev;
            edge.Prev = edge.Next = null;
        }

        private void Destroy(Contact c)
        {
            if (c.Destroyed) return;
            c.Destroyed = true;
            c.IsTouching = false;
            pairs.Remove(Key(c.FixtureA, c.FixtureB));
            Unlink(c.FixtureA.Body, c.EdgeA);
            Unlink(c.FixtureB.Body, c.EdgeB);
        }

        internal void DestroyContacts(Body body)
        {
            while (body.ContactList != null) Destroy(body.ContactList.Contact);
            contacts.RemoveAll(c => c.Destroyed);
        }

        /// <summary>Fills the contact's points, normals pointing from A to B.</summary>
        private static void Collide(Contact c)
        {
            Fixture fa = c.FixtureA, fb = c.FixtureB;
            Vector2 ca, cb;
            float ra, rb;
            bool roundA = fa.Shape.GetCircle(fa.Body, out ca, out ra), roundB = fb.Shape.GetCircle(fb.Body, out cb, out rb);
            c.PointCount = 0;
            if (roundA && roundB)
            {
                Vector2 d = cb - ca;
                float dist = d.Length();
                if (dist < ra + rb)
                {
                    c.Points[0] = new ContactPoint(dist > 1e-6f ? d / dist : Vector2.UnitX, ra + rb - dist, false);
                    c.PointCount = 1;
                }
            }
            else if (roundA && fb.Shape is LoopShape loopB)
            {
                c.PointCount = loopB.Collide(fb.Body, ca, ra, c.Points);
                for (int k = 0; k < c.PointCount; k++) c.Points[k].Normal = -c.Points[k].Normal;
            }
            else if (roundB && fa.Shape is LoopShape loopA)
            {
                c.PointCount = loopA.Collide(fa.Body, cb, rb, c.Points);
            }
            c.IsTouching = c.PointCount > 0;
        }

        /// <summary>Visits the fixtures of enabled bodies whose box overlaps, until the callback answers false.</summary>
        public void QueryAABB(Func<Fixture, bool> callback, ref AABB aabb)
        {
            foreach (Body b in bodies.ToArray())
            {
                if (!b.Enabled) continue;
                foreach (Fixture f in b.FixtureList.ToArray())
                {
                    AABB box;
                    f.Shape.ComputeAABB(b, out box);
                    if (AABB.Overlap(ref box, ref aabb, 0) && !callback(f)) return;
                }
            }
        }

        /// <summary>
        /// Reports the fixtures of enabled bodies the segment enters, nearest first (no filtering). The callback
        /// answers -1 (ignore), 0 (stop) or a fraction that clips the ray.
        /// </summary>
        public void RayCast(RayCastCallback callback, Vector2 point1, Vector2 point2)
        {
            var hits = new List<(float fraction, Vector2 normal, Fixture fixture)>();
            foreach (Body b in bodies)
            {
                if (!b.Enabled) continue;
                foreach (Fixture f in b.FixtureList)
                {
                    float t;
                    Vector2 n;
                    if (f.Shape.RayCast(b, point1, point2, out t, out n)) hits.Add((t, n, f));
                }
            }
            // Farseer reports ray hits in no set order. Here they are sorted nearest first, so a
            // fraction returned by the callback only cuts off hits farther along than it.
            hits.Sort((x, y) => x.fraction.CompareTo(y.fraction));
            float max = 1;
            foreach (var hit in hits)
            {
                if (hit.fraction > max) break;
                float r = callback(hit.fixture, point1 + hit.fraction * (point2 - point1), hit.normal, hit.fraction);
                if (r == 0) return;
                if (r > 0) max = Math.Min(max, r);
            }
        }
    }
}
