/*
 * Base class for balls placed by players. Each one is pinned by a FixedRevoluteJoint to a world
 * anchor and drawn in sprite set 1, using frame FrameIndexStart plus its color index. When
 * Expiring is set, it removes itself after ExpireTime seconds. The joint is built once and reused
 * across activations. Moving WorldPosition moves the anchor along with it. Expiry queues the
 * deactivation through ChangeManager and plays a destroy animation at the same time.
 */
using System;
using BefuddledBears.Puzzle.Players;
using BefuddledBears.Puzzle.Stage;
using Dalvaria.Utils;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace BefuddledBears.Puzzle.PhysicsObjects
{
    abstract class BallUserMade : BallAbstract, IUpdateEachFrame
    {
        public float ExpireTime { get; set; }
        /// <summary>
        /// ExpireTime only counts while this is true. The elapsed time is reset on every Activate.
        /// </summary>
        public bool Expiring;

        private FixedRevoluteJoint joint;
        private float timeElapsed;

        
        private BallColor color;
        private int frameIndexStart;

		
        public override Vector2 WorldPosition
        {
            get
            {
                return base.WorldPosition;
            }
            // The anchor follows the new position; without this, the joint would pull the body
            // back to its old spot.
            set
            {
                base.WorldPosition = value;

                if (joint != null)
                    joint.WorldAnchorB = value;
            }
        }

        public BallColor Color
        {
            get { return color; }
            set
            {
                color = value;
                RefreshFrameIndex();
            }
        }
        public int FrameIndexStart
        {
            get { return frameIndexStart; }
            set
            {
                frameIndexStart = value;
                RefreshFrameIndex();
            }
        }

        public int PlayerIndex { get; set; }


        public BallUserMade(ScenePuzzle scene)
            : base(scene)
        {
            // Setting Wild through the property also sets the first frame: 0 plus Wild's color
            // index.
            Color = BallColor.Wild;
        }

        public override void Activate()
        {
            base.Activate();

            // The mask is set to All after the base call. Subclasses set their own category after
            // calling this, as BallPulsar does with Cat10.
            Fixture.CollidesWith = Category.All;

            // The joint is created lazily on first use. BodyA and the anchor are set again on
            // every activation, and the joint is re-added to the physics world each time.
            if (joint == null)
                joint = new FixedRevoluteJoint(Body, Vector2.Zero, Vector2.Zero)
                {
                    LimitEnabled = false,
                    MotorEnabled = false
                };
            joint.BodyA = Body;
            joint.WorldAnchorB = WorldPosition;
            Stage.Physics.AddJoint(joint);

            Stage.UpdateEachFrame.Add(this);
            Stage.BallSpriteSets[1].Add(this);


            timeElapsed = 0f;
        }

        public override void Deactivate()
        {
            base.Deactivate();

            Stage.Physics.RemoveJoint(joint);
            Stage.UpdateEachFrame.Remove(this);
            Stage.BallSpriteSets[1].Remove(this);
        }


        private void RefreshFrameIndex()
        {
            // Both Color and FrameIndexStart call this, so either can be set first.
            FrameIndex = frameIndexStart + BallColorTools.ColorIndex[Color];
        }

        #region IUpdateEachFrame Members
        /// <summary>
        /// Virtual, so subclasses can override it. BallPulsar calls this base version before
        /// running its own pulse logic.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (Expiring)
            {
                timeElapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeElapsed >= ExpireTime)
                    DeactivateNextFrame();
            }
        }


        /// <summary>
        /// Removal is queued in ChangeManager instead of done at once, while the destroy animation
        /// starts right away. The animation uses the color's destroy frame and a random rotation in
        /// [0, 2π).
        /// </summary>
        protected void DeactivateNextFrame()
        {
            Scene.ChangeManager.Deactivate.Add(this);
            Scene.Stage.Animator.Play("TargetAnims", ItemManager.DestroyFrames[BallColorTools.ColorIndex[Color]], 1, 0.333f, WorldPosition, (float)Scene.Random.NextDouble() * MathHelper.TwoPi);
        }
        #endregion
    }
}
