namespace BefuddledBears.Puzzle.PhysicsObjects {
  using Dalvaria.Sprites;
  using FarseerPhysics.Dynamics;
  using FarseerPhysics.Collision.Shapes;
  using FarseerPhysics.Common;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;
  using BefuddledBears.Puzzle.Stage;
  using System.Collections.Generic;

  //C* Just a regular ball thatll roll around aimlessly since its landscape is painfully flat.
  public abstract class BallAbstract : PhysicsObject, IBallDrawable {
    public const float Radius = 0.7986111f;
    
    //D* The fixture of this ball's body, or null without a body.
    public Fixture Fixture { get { return Body == null ? null : Body.FixtureList[0]; } }
    //D* Get and set directly.
    public float Rotation {
      get { 
        // Without a body the stored rotation is returned, and Activate applies it to the next
        // body.
        if (Body != null) 
          return Body.Rotation;
        else
          return rotation;
      }
      set {
        if (Body != null)
          Body.Rotation = value;
        // The field is kept in step even with a body. Deactivate resets it to 0.
        rotation = value;
      }
    }
    public Vector2 SpriteOffset { get; protected set; }
    public int FrameIndex { get; protected set; }

    /// <summary>
    /// Bodies are pooled across every ball subclass. Settings made when a body is created persist
    /// on reuse, so subclasses set fixture categories and masks again on each Activate.
    /// </summary>
    private static readonly Stack<Body> bodyCache = new Stack<Body>();
    //D* Clear body cache when the program's done, to help the framework know when to drain memory
    public static void ClearBodyCache() { bodyCache.Clear(); }
    
    private float rotation;
    //D* Ctor.
    public BallAbstract(ScenePuzzle scene) : base(scene) {}
    
    //D* Activate.
    public override void Activate() {
      base.Activate();
      if (bodyCache.Count > 0)
        Body = bodyCache.Pop();
      else {
        Body = new Body(Stage.Physics);
        Body.BodyType = BodyType.Dynamic;
        this.CreateFixture();
        Body.FixedRotation = false;
        Body.LinearDamping = .48f;
        Body.AngularDamping = .48f;
        Body.Friction = .33f;
        Body.Restitution = 0f;
        Body.Mass = 1f;
        Body.Inertia = 1f;
        Body.SleepingAllowed = false;
      }
      // A reused body keeps the previous owner's velocities until this clears them.
      Body.ResetDynamics();
      Body.Rotation = rotation;
      Body.Enabled = true;
    }//Activate
    
    //D* Deactivate.
    public override void Deactivate() {
      // Requires a prior Activate, since Body is used here and then handed back to the cache.
      base.Deactivate();
      rotation = 0;
      Body.Position = new Vector2(0, 0);
      Body.Enabled = false;
      bodyCache.Push(Body);
      Body = null;
    }//Deactivate
    
    //D* Set up the circular fixture.
    //D* PolygonShape PolyC is made up of a bunch of vertices, hence the "poly" part. 
    //D* Each ball's roundness is achieved by an optimum polygon with a bunch of vertices.
    //D* This is the best effect I can eke out while ensuring a constant number of vertices per physics body.
    private Fixture CreateFixture() {
      // Six vertices, so the collision shape is a hexagon around a circle of Radius.
      return new Fixture(Body, new PolygonShape(PolygonTools.CreateCircle(Radius, 6), 1f));
    }//CreateFixture
    
  }//class

}//namespace
