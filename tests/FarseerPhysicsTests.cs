// What the puzzle stage relies on from the FarseerPhysics stand-in, called as the game calls it.
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Controllers;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Xunit;

public class FarseerPhysicsTests
{
    static readonly Vector2 C = new Vector2(13.333f, 10f);
    const float Hex = 0.7986111f;

    // The stage rim as PuzzleBounds builds it.
    static World Stage(out Body rim)
    {
        var world = new World(Vector2.Zero);
        rim = BodyFactory.CreateBody(world, C);
        rim.CreateFixture(new LoopShape(PolygonTools.CreateEllipse(9.027777f, 9.027777f, 32)));
        rim.FixtureList[0].CollisionCategories = Category.Cat9;
        return world;
    }

    static Body Ball(World w, Vector2 pos, Category cat, float radius = 0.5f, float restitution = 1f)
    {
        var b = new Body(w) { BodyType = BodyType.Dynamic };
        var f = new Fixture(b, radius > 0 ? new CircleShape(radius, 1f) : (Shape)new PolygonShape(PolygonTools.CreateCircle(Hex, 6), 1f));
        f.CollisionCategories = cat;
        b.Restitution = restitution;
        b.Mass = 1;
        b.Position = pos;
        return b;
    }

    static void Run(World w, float seconds, float dt = 1 / 60f)
    {
        for (float t = 0; t < seconds; t += dt) w.Step(dt);
    }

    [Fact]
    public void OnCollision_OnceAtTouch_AsOwnThenOther_FalseVetoesResponse()
    {
        Body rim;
        var w = Stage(out rim);
        var a = Ball(w, C + new Vector2(-2, 0), Category.Cat8);
        var b = Ball(w, C + new Vector2(2, 0), Category.Cat5);
        a.LinearVelocity = new Vector2(4, 0);
        var calls = new List<(Fixture, Fixture)>();
        b.FixtureList[0].OnCollision = (own, other, c) => { calls.Add((own, other)); return true; };
        Run(w, 1f);
        Assert.Equal(new[] { (b.FixtureList[0], a.FixtureList[0]) }, calls);
        Assert.True(a.LinearVelocity.X < 0.01f && b.LinearVelocity.X > 3.9f); // elastic: restitution 1 wins

        var p = Ball(w, C + new Vector2(-3, -3), Category.Cat8);
        var q = Ball(w, C + new Vector2(-3, 3), Category.Cat5);
        p.LinearVelocity = new Vector2(0, 4);
        int vetoes = 0;
        p.FixtureList[0].OnCollision = (own, other, c) => vetoes++ < 0;
        Run(w, 2f);
        Assert.True(p.Position.Y > q.Position.Y && q.LinearVelocity == Vector2.Zero); // passed through
        Assert.Equal(1, vetoes);
    }

    [Fact]
    public void CategoryFilter_NeedsBothMasks()
    {
        Body rim;
        var w = Stage(out rim);
        var a = Ball(w, C + new Vector2(-2, 0), Category.Cat8);
        var b = Ball(w, C + new Vector2(2, 0), Category.Cat5);
        b.FixtureList[0].CollidesWith = Category.All & ~Category.Cat8;
        bool hit = false;
        a.FixtureList[0].OnCollision = (own, other, c) => hit = true;
        a.LinearVelocity = new Vector2(4, 0);
        Run(w, 1.5f);
        Assert.False(hit);
        Assert.True(a.Position.X > b.Position.X && b.LinearVelocity == Vector2.Zero);
    }

    [Fact]
    public void Rim_BouncesFastBallBack_AndHoldsIt()
    {
        Body rim;
        var w = Stage(out rim);
        var p = Ball(w, C, Category.Cat8, 0.15f);
        p.LinearVelocity = new Vector2(20, 7);
        int bounces = 0;
        p.FixtureList[0].OnCollision = (own, other, c) => { bounces += other.Body == rim ? 1 : 0; return true; };
        for (int i = 0; i < 150; i++)
        {
            w.Step(1 / 30f);
            Assert.True((p.Position - C).Length() < 9.03f);
        }
        Assert.True(bounces > 5);
        Assert.Equal(new Vector2(20, 7).Length(), p.LinearVelocity.Length(), 1);
    }

    [Fact]
    public void ContactList_HoldsNeighboursWithinChainTolerance_TouchingOrNot()
    {
        Body rim;
        var w = Stage(out rim);
        var a = Ball(w, C, Category.Cat5, 0);
        var near = Ball(w, C + new Vector2(0, 1.6f), Category.Cat5, 0);
        var far = Ball(w, C + new Vector2(3, 0), Category.Cat5, 0);
        w.Step(1 / 60f);
        var others = new List<Body>();
        for (var e = a.ContactList; e != null; e = e.Next) others.Add(e.Other);
        Assert.Contains(near, others);
        Assert.DoesNotContain(far, others);
        near.Enabled = false;
        for (var e = a.ContactList; e != null; e = e.Next) Assert.NotEqual(near, e.Other);
    }

    [Fact]
    public void RayCast_SkipsShapeItStartsIn_NearestFirst_NormalFacesOrigin()
    {
        Body rim;
        var w = Stage(out rim);
        var player = Ball(w, C, Category.Cat1, 0.5556f);
        var target = Ball(w, C + new Vector2(4, 0), Category.Cat5, 0);
        target.Rotation = MathHelper.Pi / 6; // a flat side faces the ray
        var hits = new List<(Body, Vector2, Vector2)>();
        w.RayCast((f, point, normal, fraction) => { hits.Add((f.Body, point, normal)); return -1; }, C + new Vector2(0.5f, 0), C + new Vector2(20, 0));
        Assert.Equal(new[] { target, rim }, hits.ConvertAll(h => h.Item1));
        Assert.Equal(4 - Hex * 0.8660254f, hits[0].Item2.X - C.X, 3);
        Assert.Equal(-1, hits[0].Item3.X, 3);
        Assert.Equal(-8.984f, Vector2.Dot(hits[1].Item3, hits[1].Item2 - C), 2); // the rim's normal points into the stage

        var v = PolygonTools.CreateEllipse(9f, 9f, 32); // counter-clockwise: PuzzleBounds' normals face out
        Assert.True(Vector2.Dot(new Vector2(v[1].Y - v[0].Y, v[0].X - v[1].X), v[0]) > 0);
    }

    [Fact]
    public void QueryAABB_ReportsEnabledOverlaps_StopsOnFalse()
    {
        Body rim;
        var w = Stage(out rim);
        var a = Ball(w, C + new Vector2(1, 0), Category.Cat5);
        var b = Ball(w, C + new Vector2(-3, 0), Category.Cat5);
        var off = Ball(w, C + new Vector2(1.2f, 0), Category.Cat5);
        off.Enabled = false;
        var found = new List<Body>();
        var box = new AABB(C - new Vector2(0.7f, 0.7f), C + new Vector2(0.7f, 0.7f));
        w.QueryAABB(f => { found.Add(f.Body); return true; }, ref box);
        Assert.Equal(new[] { rim, a }, found);
        found.Clear();
        w.QueryAABB(f => { found.Add(f.Body); return false; }, ref box);
        Assert.Single(found);
    }

    [Fact]
    public void PinnedBody_HoldsItsAnchor_UntilJointRemoved()
    {
        Body rim;
        var w = Stage(out rim);
        var pinned = Ball(w, C, Category.Cat6, 0);
        var joint = new FixedRevoluteJoint(pinned, Vector2.Zero, Vector2.Zero) { LimitEnabled = false, MotorEnabled = false };
        joint.WorldAnchorB = C;
        w.AddJoint(joint);
        var ball = Ball(w, C + new Vector2(-3, 0), Category.Cat8);
        ball.LinearVelocity = new Vector2(5, 0);
        Run(w, 1f);
        Assert.Equal(C, pinned.Position);
        Assert.True(ball.LinearVelocity.X < 0);

        w.RemoveJoint(joint);
        ball.Position = C + new Vector2(-3, 0);
        ball.LinearVelocity = new Vector2(5, 0);
        Run(w, 1f);
        Assert.True(pinned.Position.X > C.X + 1);
    }

    class Push : Controller
    {
        public Body Body;
        public int Updates;
        public Push() : base(default(ControllerType)) { }
        public override void Update(float dt)
        {
            Updates++;
            Vector2 f = new Vector2(2, 0), j = new Vector2(0, 1);
            if (Updates == 1) { Body.ApplyForce(ref f); Body.ApplyLinearImpulse(ref j); }
        }
    }

    [Fact]
    public void Controller_RunsOncePerStep_ForceLastsOneStep_ImpulseActsAtOnce()
    {
        Body rim;
        var w = Stage(out rim);
        var push = new Push { Body = Ball(w, C, Category.Cat5) };
        push.Body.Mass = 0.5f;
        w.AddController(push);
        w.Step(1 / 30f);
        w.Step(1 / 30f);
        Assert.Equal(2, push.Updates);
        Assert.Equal(2 / 0.5f / 30f, push.Body.LinearVelocity.X, 4); // the force acted for the first step only
        Assert.Equal(1 / 0.5f, push.Body.LinearVelocity.Y, 4);
    }
}
