/*
 * A pooled loot ball with a lifetime. Retrieve reuses a ball from a static stack or builds a new
 * one, and Deactivate unregisters the ball and pushes it back. Activate sets its collision
 * category, applies the team filter, registers it with the loot attractor controller, the
 * per-frame update list, sprite set 1 and the loot collection, and starts it moving at
 * InitialVelocity. Update counts Remaining down and, at zero, queues deactivation and plays a
 * destroy animation.
 */
using System;
using System.Collections.Generic;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.Controllers;
using BefuddledBears.Puzzle.Players;
using Microsoft.Xna.Framework;
using Dalvaria;
using Dalvaria.Utils;
using FarseerPhysics.Dynamics;

namespace BefuddledBears.Puzzle.PhysicsObjects {
  class BallLoot : BallAbstract, IUpdateEachFrame, IAttractable {

    private static readonly Stack<BallLoot> ballCache = new Stack<BallLoot>();

    /// <summary>
    /// A popped ball keeps every setting from its last use, and the scene argument matters only for
    /// a new ball. Callers should therefore set LootType, Remaining, OnlyForTeam and
    /// InitialVelocity each time.
    /// </summary>
    public static BallLoot Retrieve(ScenePuzzle scene) {
      if (ballCache.Count == 0) {
        return new BallLoot(scene);
      }
      else {
        return ballCache.Pop();
      }
    }
    public static void ClearBallLootCache() {
      ballCache.Clear();
    }

    private BallLoot(ScenePuzzle scene)
      : base(scene) {

      FrameIndex = 4;
    }

    private LootType lootType;
    public LootType LootType {
      get { return lootType; }
      set {
        lootType = value;
        // Setting the type also switches the sprite to that loot's frame from the loot manager's
        // table.
        FrameIndex = Scene.LootManager.LootValues[value].SpriteFrame;
      }
    }

    public float Remaining;
  
    /// <summary>
    /// If not negative, only players on this team can collide with this ball.
    /// </summary>
    public int OnlyForTeam {
      get { return onlyForTeam; }
      set {
        onlyForTeam = value;
        RefreshCollisions();
      }
    }
    private int onlyForTeam = -1;

    public Vector2 InitialVelocity = Vector2.Zero;

    /// <summary>
    /// Does nothing before the fixture exists. Activate calls it again, so a team set earlier still
    /// applies. With a team set, only that team's player bodies are added; if no player is on the
    /// team, the ball collides only with bounds and other loot.
    /// </summary>
    private void RefreshCollisions() {
      if (Fixture != null) {
        PhysicsObjectCollision playerMask = PhysicsObjectCollision.None;
        if (OnlyForTeam >= 0) {
          for (int i = 0; i < Scene.Players.Length; i++) {
            if (Scene.Players[i] != null
              && Scene.Players[i].TeamID == OnlyForTeam) {
              playerMask |= PlayerBody.PlayerCategories[i];
            }
          }
        }
        else {
          playerMask = PhysicsObjectCollision.PlayerBodies;
        }
        Fixture.CollidesWith = (Category)(
          playerMask
          | PhysicsObjectCollision.Bounds
          | PhysicsObjectCollision.BallLoot);
      }
    }

    public override void Activate() {
      base.Activate();

      Fixture.CollisionCategories = (Category)PhysicsObjectCollision.BallLoot;
      RefreshCollisions();

      this.Stage.ControllerLoot.AttractedSet.Add(this);
      this.Stage.UpdateEachFrame.Add(this);
      this.Stage.BallSpriteSets[1].Add(this);

      Scene.LootManager.LootCollection.Add(this);

      Body.LinearVelocity = InitialVelocity;
    }
    public override void Deactivate() {
      base.Deactivate();

      this.Stage.ControllerLoot.AttractedSet.Remove(this);
      this.Stage.BallSpriteSets[1].Remove(this);
      this.Stage.UpdateEachFrame.Remove(this);

      Scene.LootManager.LootCollection.Remove(this);

      ballCache.Push(this);
    }

    public void Update(GameTime gameTime) {
      Remaining -= (float)gameTime.ElapsedGameTime.TotalSeconds;
      if (Remaining <= 0) {
        // Deactivation is queued on the change manager rather than called here; Deactivate would
        // remove this ball from the stage's update list.
        Scene.ChangeManager.Deactivate.Add(this);
        // The animation gets a random rotation between 0 and 2π.
        Scene.Stage.Animator.Play("TargetAnims", "destroyloot", 1, 0.333f, WorldPosition, (float)Scene.Random.NextDouble() * MathHelper.TwoPi);
      }
    }

    #region IAttractable Members

    public BallColor Color { get { return BallColor.Wild; } }

    public void ApplyForce(ref Vector2 force) {
      Body.ApplyForce(ref force);
    }

    public bool OnlyFollowPlayers {
      get { return false; }
    }

    #endregion
  }
}
