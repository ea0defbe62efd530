/*
 * A pooled scoring ball with several behaviors. It tracks damage up to MaxDamage and shows a
 * sprite frame picked from its color and damage tier. For a set time it can pass through other
 * scoring balls, and it can shake its sprite during a tremor. Activate registers it with the
 * attractor, the per-frame updates, the scoring collection and sprite set 0. Deactivate undoes all
 * of that and pushes it back into the static cache for Retrieve to reuse. Pass-through moves the
 * ball between sprite sets 0 and 1 and swaps its collision mask. Changes that affect play set
 * Stage.State.BallChange.
 */
using System;
using System.Collections.Generic;
using BefuddledBears.Puzzle.Controllers;
using BefuddledBears.Puzzle.Players;
using BefuddledBears.Puzzle.Stage;
using Microsoft.Xna.Framework;
using Dalvaria.Utils;

namespace BefuddledBears.Puzzle.PhysicsObjects
{
	public class BallScoring : BallAbstract, IBallChainable, IAttractable, IUpdateEachFrame
	{
		#region Static
        /// <summary>
        /// Length in seconds of one tremor step. StartTremor turns a duration into a whole number
        /// of these steps.
        /// </summary>
        private const float TimePerTremor = 0.08f;
        /// <summary>
        /// Start of the pass-through frames in the sheet, one per color index, placed after the
        /// damage frames at three per color.
        /// </summary>
        private const int PassThroughFrame = 22;

		private static readonly Stack<BallScoring> ballCache = new Stack<BallScoring>();
        public static BallScoring Retrieve(ScenePuzzle scene)
        {
            return ballCache.Count == 0 ? new BallScoring(scene) : ballCache.Pop();
        }
        public static void ClearBallScoringCache()
        {
            ballCache.Clear();
        }
		#endregion


		private BallColor ballColor;
		/// <summary>
		/// The setter refreshes the frame only when the color actually changes.
		/// </summary>
		public BallColor Color
		{
            get { return ballColor; }
            set
            {
                if (ballColor != value)
                {
                    ballColor = value;
                    RefreshFrame();
                }
            }
		}


        /// <summary>
        /// Damage thresholds for tiers 1 and 2, derived whenever MaxDamage is set.
        /// </summary>
        private int maxDamage = 1;
        private int moderateDamage = 1;
        private int severeDamage = 1;

        private bool passThrough;

        private float passThroughTimer;
        private int curDamage;
        public bool Invincible;

        private float tremorTimer;
        private int tremorCounter;

        /// <summary>
        /// Pass-through drops Cat5, the category scoring balls get in Activate, along with Cat6.
        /// Farseer needs both fixtures' masks to accept each other, so this one-sided exclusion is
        /// enough to stop those contacts.
        /// </summary>
        private FarseerPhysics.Dynamics.Category PassThroughCollidesWith = FarseerPhysics.Dynamics.Category.All & ~(FarseerPhysics.Dynamics.Category.Cat5 | FarseerPhysics.Dynamics.Category.Cat6);
        private FarseerPhysics.Dynamics.Category NormalCollidesWith = FarseerPhysics.Dynamics.Category.All;

		private BallScoring(ScenePuzzle scene)
			: base(scene)
		{
		}

        /// <summary>
        /// Three frames per color: normal, moderate and severe. For example, with MaxDamage 5 the
        /// severe threshold is 4 and the moderate one is 2, so damage 0–1 shows tier 0, 2–3 tier 1
        /// and 4–5 tier 2. For color index 2 those are frames 6, 7 and 8.
        /// </summary>
        private void RefreshFrame()
        {
            int c = BallColorTools.ColorIndex[Color];

            if (PassThrough)
                FrameIndex = PassThroughFrame + c;
            else
                FrameIndex = (c * 3) + (curDamage < severeDamage ? (curDamage < moderateDamage ? 0 : 1) : 2);
        }


        #region Props
        /// <summary>
        /// Acts only on a real change, so setting the same value twice never adds the ball to a
        /// sprite set twice.
        /// </summary>
        public bool PassThrough
        {
            get { return passThrough; }
            private set
            {
                if (value != passThrough)
                {
                    passThrough = value;

                    if (value)
                    {
                        Stage.BallSpriteSets[0].Remove(this);
                        Stage.BallSpriteSets[1].Add(this);

                        Fixture.CollidesWith = PassThroughCollidesWith;
                    }
                    else
                    {
                        Stage.BallSpriteSets[1].Remove(this);
                        Stage.BallSpriteSets[0].Add(this);

                        Fixture.CollidesWith = NormalCollidesWith;
                    }

                    RefreshFrame();
                }
            }
        }
        /// <summary>
        /// Reports the same flag as PassThrough.
        /// </summary>
        public bool OnlyFollowPlayers { get { return passThrough; } }

        public int CurrentDamage
        {
            get { return curDamage; }
            set
            {
                // Clamps to the range [0, MaxDamage]. For example, -1 becomes 0 and 7 with
                // MaxDamage 5 becomes 5.
                curDamage = value < 0 ? 0 : (value > MaxDamage ? MaxDamage : value);
                RefreshFrame();
                Scene.Stage.State.BallChange = true;
            }
        }
        public int MaxDamage
        {
            get { return maxDamage; }
            set
            {
                maxDamage = value;

                // MaxDamage 1 or 2 gives both thresholds 1, so tier 1 never shows. With MaxDamage
                // 4 the severe threshold is 3 and moderate is clamp(4−2, 1, 2) = 2. Setting
                // MaxDamage does not re-clamp an existing curDamage.
                severeDamage = value == 1 ? 1 : value - 1;
                moderateDamage = value <= 2 ? 1 : (int)MathHelper.Clamp(value - (float)Math.Ceiling(value / 2f), 1f, value - 2);

                RefreshFrame();
                Scene.Stage.State.BallChange = true;
            }
        }
        #endregion

        #region BallAbstract
        public override void Activate()
        {
            base.Activate();


            // The category and mask are set after base.Activate, so a ball recycled while in
            // pass-through starts with its normal mask again.
            Fixture.CollisionCategories = FarseerPhysics.Dynamics.Category.Cat5;
            Fixture.CollidesWith = NormalCollidesWith;

            Stage.ControllerAttractor.AttractedSet.Add(this);
            Scene.Stage.UpdateEachFrame.Add(this);
            Stage.BallScoringCollection.Add(this);

            Stage.BallSpriteSets[0].Add(this);

            Scene.Stage.State.BallChange = true;

            RefreshFrame();
        }
        public override void Deactivate()
        {
            // The collision handler is cleared before the base teardown, so a recycled ball starts
            // with no handler attached.
            Fixture.OnCollision = null;

            base.Deactivate();

            SpriteOffset = Vector2.Zero;

            Scene.Stage.UpdateEachFrame.Remove(this);
            tremorCounter = 0;

            Stage.ControllerAttractor.AttractedSet.Remove(this);
            Stage.BallScoringCollection.Remove(this);

            // The field is written directly instead of through the property, so no sprite-set or
            // mask swap happens here. The ball is removed from both sets, and Activate restores
            // the mask and frame.
            passThrough = false;
            Stage.BallSpriteSets[1].Remove(this);
            Stage.BallSpriteSets[0].Remove(this);

            // Once pushed, the instance may be handed out again by Retrieve, so it must not be
            // touched after Deactivate.
            ballCache.Push(this);

            Scene.Stage.State.BallChange = true;
        }
        #endregion


        #region Interfaces
        public void ApplyForce(ref Vector2 force)
        {
            Body.ApplyForce(ref force);
        }
        /// <summary>
        /// A new call replaces the remaining steps instead of adding to them. For example, time 0.4
        /// gives round(0.4/0.08) = 5 steps. The first offset is applied at once, but only when no
        /// tremor is running.
        /// </summary>
        public void StartTremor(float time)
        {
            // Apply tremor
            if (tremorCounter == 0)
            {
                Scene.Stage.UpdateEachFrame.Add(this);
                RandomTremor();
            }

            tremorCounter = (int)Math.Round(time / TimePerTremor);
            tremorTimer = TimePerTremor;
        }
        private void RandomTremor()
        {
            // Next(5)-2 gives a pixel offset from -2 to 2 on each axis.
            SpriteOffset = new Vector2(Scene.Random.Next(5) - 2, Scene.Random.Next(5) - 2);
        }
        public void StartPassThrough(float time)
        {
            // Keeps whichever pass-through time is longer, so a shorter request never cuts an
            // ongoing one short.
            if (time > passThroughTimer)
                passThroughTimer = time;

            if (!PassThrough)
                PassThrough = true;
        }
        public void EndPassThrough()
        {
            PassThrough = false;
        }
        #endregion

        #region IUpdateEachFrame Members
        public void Update(GameTime gameTime)
        {
            if (tremorCounter > 0)
            {
                // Each time the step timer runs out, one step is used up. The last step puts the
                // sprite back at its rest offset instead of picking a new one.
                tremorTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (tremorTimer <= 0f)
                {
                    tremorTimer = TimePerTremor;
                    tremorCounter--;

                    // Restore offset
                    if (tremorCounter == 0)
                        SpriteOffset = Vector2.Zero;
                    // Apply a new random one
                    else
                        RandomTremor();
                }
            }

            if (PassThrough)
            {
                passThroughTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;

                // Goes through the property, so the ball moves back to sprite set 0 and its normal
                // mask.
                if (passThroughTimer <= 0f)
                    PassThrough = false;
            }
        }
        #endregion
    }
}
