/*
 * Delays the activation of a scoring ball. Start puts a pooled timer in the stage's per-frame
 * list, raises the stage's pending-spawn count and, for a positive delay, plays a warning
 * animation at the ball's position. When Update has counted the delay down, it puts the timer on
 * the change manager's Deactivate list. Deactivate then plays the spawn effects, activates the
 * ball, lowers the count and returns the timer to the static pool that Retrieve draws from.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Dalvaria.Utils;
using BefuddledBears.Puzzle.PhysicsObjects;

namespace BefuddledBears.Puzzle.Stage
{
    class SpawnIncoming : IUpdateEachFrame, IDeactivatable
    {
        private static readonly Stack<SpawnIncoming> cache = new Stack<SpawnIncoming>();

        // Utility method that doesn't really go anywhere in particular.

        public static SpawnIncoming Retrieve(ScenePuzzle scene)
        {
            if (cache.Count == 0)
            {
                return new SpawnIncoming(scene);
            }
            else
            {
                return cache.Pop();
            }
        }

        public static void ClearCache()
        {
            cache.Clear();
        }

        // private fields

        private BallScoring ball;
        private ScenePuzzle scene;
        private float delay;
        bool active;

        public SpawnIncoming(ScenePuzzle scene)
        {
            this.scene = scene;
        }

        // Gets in place for the later spawn.

        public void Start(BallScoring ball, float time)
        {
            // A timer that is already counting ignores further Start calls until it has been
            // deactivated.
            if (!active)
            {
                this.ball = ball;
                delay = time;
                active = true;
                scene.Stage.UpdateEachFrame.Add(this);
                scene.Stage.State.IncomingSpawnCount++;

                // The warning animation runs for exactly the delay, so it ends as the ball
                // appears; a delay of 0 skips it, and the first Update queues the spawn.
                if (delay > 0)
                {
                    scene.Stage.Animator.Play("TargetAnims", "warning", 1, delay, ball.WorldPosition, ball.Rotation);
                }
            }
        }

        public void Deactivate()
        {
            active = false;

            scene.Driver.SpawnManager.DoSpawnEffects(ball);

            ball.Activate();
            ball = null;
            scene.Stage.State.IncomingSpawnCount--;

            scene.Stage.UpdateEachFrame.Remove(this);
            // The timer goes back to the pool only after it leaves the per-frame list, so Retrieve
            // hands out timers that are no longer being updated.
            cache.Push(this);
        }

        public void Update(GameTime gameTime)
        {
            delay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (delay <= 0)
            {
                scene.ChangeManager.Deactivate.Add(this);
            }
        }
    }
}
