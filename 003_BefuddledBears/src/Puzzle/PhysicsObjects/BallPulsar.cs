/*
 * A pinned user-made ball that regularly emits an item effect at its own position, drawing on
 * BallUserMade for pinning, expiry and color. Instances come from a static stack: Retrieve pops
 * one when the stack has one, and creates a new instance otherwise. Pulsing only advances while
 * the stage is not frozen.
 */
using System.Collections.Generic;
using BefuddledBears.Puzzle.Players;
using BefuddledBears.Puzzle.Stage;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Dalvaria.Utils;

namespace BefuddledBears.Puzzle.PhysicsObjects
{
    class BallPulsar : BallUserMade
    {
        #region Static
        private static readonly Stack<BallPulsar> ballCache = new Stack<BallPulsar>();
        public static BallPulsar Retrieve(ScenePuzzle scene)
        {
            return ballCache.Count == 0 ? new BallPulsar(scene) : ballCache.Pop();
        }
        public static void ClearBallPulsarCache()
        {
            ballCache.Clear();
        }
        #endregion


        private float pulseTimer;


        #region Props
        public float PulseInterval { get; set; }

        public int EffectID { get; set; }
        public int FromSlot { get; set; }
        #endregion

        #region Constructor
        public BallPulsar(ScenePuzzle scene)
            : base(scene)
        {
        }
        #endregion


        /// <summary>
        /// The base call first sets CollidesWith to All, and after it the category is set to Cat10.
        /// Resetting pulseTimer makes a reused instance wait a full interval before its first
        /// pulse.
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            Fixture.CollisionCategories = Category.Cat10;
            pulseTimer = 0f;
        }
        public override void Deactivate()
        {
            base.Deactivate();
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!Scene.Stage.Frozen)
            {
                pulseTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (pulseTimer >= PulseInterval)
                {
                    // Subtracting the interval keeps the leftover time. For example, an interval
                    // of 1.0 and a timer of 1.03 leave 0.03. At most one effect fires per frame,
                    // even when a frame is longer than several intervals.
                    pulseTimer -= PulseInterval;

                    // The effect carries the owner's PlayerIndex, the configured EffectID and
                    // FromSlot, NormalAddMeter crit mode, the ball's current position, rotation 0
                    // and its color.
                    Scene.ItemManager.AddItemEffect(new ItemEffectWaiting(EffectID, FromSlot, PlayerIndex, CriticalMode.NormalAddMeter, WorldPosition, 0f, Color));
                }
            }
        }
    }
}
