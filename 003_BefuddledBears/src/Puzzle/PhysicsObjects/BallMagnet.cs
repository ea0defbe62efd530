/*
 * A pooled user-made ball that acts as an attractor while active. Activate gives it the
 * special-ball collision category and adds it to the stage's attractor controller, and Deactivate
 * removes it. AttractsColor reports the ball's own color, and AttractivePower is a plain settable
 * value. Retrieve pops a cached magnet or builds a new one.
 */
using System.Collections.Generic;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.Controllers;
using FarseerPhysics.Dynamics;

namespace BefuddledBears.Puzzle.PhysicsObjects {
  class BallMagnet : BallUserMade, IAttractor {
    private static readonly Stack<BallMagnet> ballCache = new Stack<BallMagnet>();

    public static BallMagnet Retrieve(ScenePuzzle scene) {
      if (ballCache.Count == 0) {
        return new BallMagnet(scene);
      }
      else {
        return ballCache.Pop();
      }
    }
    public static void ClearBallMagnetCache() {
      ballCache.Clear();
    }

    #region IAttractor Props
    public float AttractivePower { get; set; }
    public BallColor AttractsColor { get { return Color; } }
    #endregion

    /// <summary>
    /// The constructor is public, so a magnet can also be built without going through the cache.
    /// </summary>
    public BallMagnet(ScenePuzzle scene)
      : base(scene) {
    }

    public override void Activate() {
      base.Activate();

      Fixture.CollisionCategories = (Category)PhysicsObjectCollision.BallSpecial;

      this.Stage.ControllerAttractor.AttractorSet.Add(this);
    }
    public override void Deactivate() {
      base.Deactivate();

      this.Stage.ControllerAttractor.AttractorSet.Remove(this);
    }
  }
}
