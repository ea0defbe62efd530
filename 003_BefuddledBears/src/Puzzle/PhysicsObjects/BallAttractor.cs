/*
 * A ball pinned by a revolute joint to a world anchor, with a frame chosen from its attractive
 * power and colour, that can optionally follow a path over time. Activate registers it with the
 * stage's attractor set, a ball sprite set and the physics world, and with per-frame updates if
 * path movement was requested. Deactivate undoes each of these. Setting WorldPosition also moves
 * the joint anchor, so path movement carries the pinned body along.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using BefuddledBears.Puzzle.Stage;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Joints;
using Dalvaria.Utils;
using BefuddledBears.Puzzle.Controllers;

namespace BefuddledBears.Puzzle.PhysicsObjects
{
	public class BallAttractor : BallAbstract, IUpdateEachFrame, IAttractor
	{
		private BallColor attrColor = BallColor.Wild;
        private float power = 1f;
		private FixedRevoluteJoint joint;
		private Path path;
		private TimeGradient timer;
		private bool pathMovement;



		public float AttractivePower
        {
            get { return power; }
            set { power = value; RefreshFrameIndex(); }
        }

		public override Vector2 WorldPosition
		{
			get
			{
				return base.WorldPosition;
			}
			set
			{
				base.WorldPosition = value;
				// The joint exists only while the ball is active, so the anchor moves only then.
				if (joint != null) joint.WorldAnchorB = value;
			}
		}

		public BallColor AttractsColor
		{
			get { return attrColor; }
			set { attrColor = value; RefreshFrameIndex(); }
		}

		public BallAttractor(ScenePuzzle scene) : base(scene)
		{
			this.pathMovement = false;
			this.timer = new TimeGradient(true);
			this.AttractsColor = BallColor.Wild;
		}

        private void RefreshFrameIndex()
        {
            // Non-negative power uses frames starting at 0 and negative power uses frames starting
            // at 5, each offset by the colour index; for example, power -1 with colour index 2
            // gives frame 7.
            FrameIndex = (power >= 0 ? 0 : 5) + BallColorTools.ColorIndex[attrColor];
        }

		public void MoveAlongPath(Path path, float freq)
		{
			this.path = path;
			// The timer is adjusted by 1 / freq, so a freq of 0 passes positive infinity.
			timer.Adjust(1f / freq);
			// It is added only when active and not already moving, so it is never registered
			// twice. An inactive ball is added later by Activate, because pathMovement is set.
			if (Active && !pathMovement) Stage.UpdateEachFrame.Add(this);
			pathMovement = true;
		}
		public void StopMovementAlongPath()
		{
			if (pathMovement)
			{
				Stage.UpdateEachFrame.Remove(this);
				pathMovement = false;
			}
		}

		public override void Activate()
		{
			base.Activate();
			this.Fixture.CollisionCategories = Category.Cat6;
			this.Fixture.CollidesWith = Category.All;
			Stage.ControllerAttractor.AttractorSet.Add(this);
			if (pathMovement) Stage.UpdateEachFrame.Add(this);
			// The anchor starts at the ball's current position, pinning it where it was activated.
			joint = new FixedRevoluteJoint(Body, Vector2.Zero, Vector2.Zero) { LimitEnabled = false, MotorEnabled = false };
			joint.WorldAnchorB = this.WorldPosition;
			Stage.Physics.AddJoint(joint);
			Stage.BallSpriteSets[1].Add(this);
		}

		public override void Deactivate()
		{
			base.Deactivate();
			Stage.ControllerAttractor.AttractorSet.Remove(this);
			StopMovementAlongPath();
			Stage.Physics.RemoveJoint(joint);
			joint = null;
			Stage.BallSpriteSets[1].Remove(this);
		}

		public void Update(GameTime gameTime)
		{
			// While the stage is frozen, the timer does not advance, so the ball holds its place
			// on the path.
			if (!Stage.Frozen)
			{
				timer.Update(gameTime);
				WorldPosition = path.GetPosition(timer.Value);
			}
		}
	}
}
