// Stand-in for Farseer Physics 3's bodies, fixtures, contacts, joints, controllers and factories,
// written from what the game calls. Body motion and the contact response are in World.cs.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    [Flags]
    public enum Category
    {
        None = 0,
        Cat1 = 1, Cat2 = 1 << 1, Cat3 = 1 << 2, Cat4 = 1 << 3, Cat5 = 1 << 4, Cat6 = 1 << 5, Cat7 = 1 << 6, Cat8 = 1 << 7,
        Cat9 = 1 << 8, Cat10 = 1 << 9, Cat11 = 1 << 10, Cat12 = 1 << 11, Cat13 = 1 << 12, Cat14 = 1 << 13, Cat15 = 1 << 14, Cat16 = 1 << 15,
        Cat17 = 1 << 16, Cat18 = 1 << 17, Cat19 = 1 << 18, Cat20 = 1 << 19, Cat21 = 1 << 20, Cat22 = 1 << 21, Cat23 = 1 << 22, Cat24 = 1 << 23,
        Cat25 = 1 << 24, Cat26 = 1 << 25, Cat27 = 1 << 26, Cat28 = 1 << 27, Cat29 = 1 << 28, Cat30 = 1 << 29, Cat31 = 1 << 30,
        All = int.MaxValue
    }

    public enum BodyType { Static, Kinematic, Dynamic }

    /// <summary>Raised once when a touch begins, as (own fixture, other fixture, contact); false means no response.</summary>
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    /// <summary>Return -1 to ignore the fixture, 0 to stop, or a fraction to clip the ray there (1 goes on).</summary>
    public delegate float RayCastCallback(Fixture fixture, Vector2 point, Vector2 normal, float fraction);

    public class Body
    {
        internal readonly World World;
        internal Vector2 Force;
        private float mass, inertia;
        private bool enabled = true;

        public BodyType BodyType { get; set; }
        public object UserData { get; set; }
        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public Vector2 LinearVelocity { get; set; }
        public float AngularVelocity { get; set; }
        public bool FixedRotation { get; set; }
        public float LinearDamping { get; set; }
        public float AngularDamping { get; set; }
        /// <summary>Stored only: bodies never sleep here.</summary>
        public bool SleepingAllowed { get; set; }
        public List<Fixture> FixtureList { get; private set; }
        /// <summary>Every pair this body is in: neighbours whose boxes come near, touching or not.</summary>
        public ContactEdge ContactList { get; internal set; }

        public Body(World world)
        {
            World = world;
            FixtureList = new List<Fixture>();
            SleepingAllowed = true;
            world.AddBody(this);
        }

        /// <summary>A disabled body does not move, touch, or show in queries; its pairs are dropped.</summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value) return;
                enabled = value;
                if (!value) World.DestroyContacts(this);
            }
        }

        /// <summary>From density and area when a fixture is attached; setting it overrides.</summary>
        public float Mass
        {
            get { return mass; }
            set { mass = value; }
        }

        public float Inertia
        {
            get { return inertia; }
            set { inertia = value; }
        }

        public float Friction
        {
            get { return FixtureList.Count > 0 ? FixtureList[0].Friction : 0; }
            set { foreach (Fixture f in FixtureList) f.Friction = value; }
        }

        public float Restitution
        {
            get { return FixtureList.Count > 0 ? FixtureList[0].Restitution : 0; }
            set { foreach (Fixture f in FixtureList) f.Restitution = value; }
        }

        internal float InvMass { get { return BodyType == BodyType.Dynamic && mass > 0 ? 1 / mass : 0; } }
        internal float InvInertia { get { return BodyType == BodyType.Dynamic && !FixedRotation && inertia > 0 ? 1 / inertia : 0; } }

        public Fixture CreateFixture(Shape shape)
        {
            return new Fixture(this, shape);
        }

        public void ResetDynamics()
        {
            LinearVelocity = Vector2.Zero;
            AngularVelocity = 0;
            Force = Vector2.Zero;
        }

        /// <summary>Acts through the next Step only.</summary>
        public void ApplyForce(ref Vector2 force)
        {
            if (BodyType == BodyType.Dynamic) Force += force;
        }

        public void ApplyLinearImpulse(ref Vector2 impulse)
        {
            if (BodyType == BodyType.Dynamic) LinearVelocity += InvMass * impulse;
        }

        internal void ResetMassData()
        {
            mass = inertia = 0;
            foreach (Fixture f in FixtureList)
            {
                float m, i;
                f.Shape.ComputeMass(out m, out i);
                mass += m;
                inertia += i;
            }
            if (mass <= 0) mass = 1;
            if (inertia <= 0) inertia = 1;
        }

        internal Vector2 GetWorldPoint(Vector2 local) { return Position + MathUtils.Rotate(local, Rotation); }
        internal Vector2 GetLocalPoint(Vector2 world) { return MathUtils.Rotate(world - Position, -Rotation); }
    }

    public class Fixture
    {
        internal readonly int Id;

        public Body Body { get; private set; }
        public Shape Shape { get; private set; }
        public Category CollisionCategories { get; set; }
        public Category CollidesWith { get; set; }
        public float Friction { get; set; }
        public float Restitution { get; set; }
        /// <summary>A field, so callers assign and clear it with '='.</summary>
        public OnCollisionEventHandler OnCollision;

        /// <summary>Attaches itself to the body, whose mass then follows the shapes' density and area.</summary>
        public Fixture(Body body, Shape shape)
        {
            Body = body;
            Shape = shape;
            CollisionCategories = Category.Cat1;
            CollidesWith = Category.All;
            Friction = 0.2f;
            Id = body.World.NextFixtureId();
            body.FixtureList.Add(this);
            body.ResetMassData();
        }
    }
}

namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>A pair of fixtures near each other; touching when the shapes overlap.</summary>
    public class Contact
    {
        internal ContactPoint[] Points = new ContactPoint[4];
        internal int PointCount;
        internal ContactEdge EdgeA, EdgeB;
        internal bool Destroyed;

        public Fixture FixtureA { get; private set; }
        public Fixture FixtureB { get; private set; }
        public bool IsTouching { get; internal set; }
        /// <summary>False (an OnCollision handler said so) means no response while this touch lasts.</summary>
        public bool Enabled { get; set; }

        internal Contact(Fixture a, Fixture b)
        {
            FixtureA = a;
            FixtureB = b;
            Enabled = true;
            EdgeA = new ContactEdge { Contact = this, Other = b.Body };
            EdgeB = new ContactEdge { Contact = this, Other = a.Body };
        }
    }

    public class ContactEdge
    {
        public Contact Contact;
        public Body Other;
        public ContactEdge Prev;
        public ContactEdge Next;
    }
}

namespace FarseerPhysics.Dynamics.Joints
{
    public abstract class Joint
    {
        public Body BodyA { get; set; }
    }

    /// <summary>Pins BodyA's local anchor to a world point: the body may turn but not move.</summary>
    public class FixedRevoluteJoint : Joint
    {
        public Vector2 LocalAnchorA { get; set; }
        public Vector2 WorldAnchorB { get; set; }
        /// <summary>Stored only.</summary>
        public bool LimitEnabled { get; set; }
        /// <summary>Stored only.</summary>
        public bool MotorEnabled { get; set; }

        public FixedRevoluteJoint(Body body, Vector2 localAnchorA, Vector2 worldAnchorB)
        {
            BodyA = body;
            LocalAnchorA = localAnchorA;
            WorldAnchorB = worldAnchorB;
        }

        internal void Pin()
        {
            BodyA.Position = WorldAnchorB - MathUtils.Rotate(LocalAnchorA, BodyA.Rotation);
            BodyA.LinearVelocity = Vector2.Zero;
        }
    }
}

namespace FarseerPhysics.Controllers
{
    using FarseerPhysics.Dynamics;

    public enum ControllerType { Default }

    /// <summary>Updated once at the start of each World.Step.</summary>
    public abstract class Controller
    {
        public ControllerType Type { get; private set; }
        public World World { get; internal set; }

        protected Controller(ControllerType type)
        {
            Type = type;
        }

        public abstract void Update(float dt);
    }
}

namespace FarseerPhysics.Factories
{
    using FarseerPhysics.Dynamics;

    public static class BodyFactory
    {
        /// <summary>A static body at the position.</summary>
        public static Body CreateBody(World world, Vector2 position)
        {
            return new Body(world) { Position = position };
        }
    }

    public static class FixtureFactory
    {
        public static Fixture AttachCircle(float radius, float density, Body body)
        {
            return new Fixture(body, new CircleShape(radius, density));
        }
    }
}
