/*
 * Rotates the colors that three ball attractors pull. Each time Period seconds of unfrozen time
 * pass, every attractor shifts one step along BallColorTools.ColorOrder. The constructor registers
 * the cycler for per-frame updates and loads the event sound, and Start begins the cycle. The
 * sound plays on each shift only while the puzzle is in the Play state.
 */
using BefuddledBears.Puzzle.PhysicsObjects;
using Dalvaria.Utils;
using BefuddledBears.Puzzle.Stage;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;

namespace BefuddledBears.Puzzle.Driver
{
    class AttractorColorCycler : IUpdateEachFrame
    {
        private ScenePuzzle scene;

        private BallAttractor[] attrs;
        private int colorIndex;
        public double Period;
        private double remaining;

        public AttractorColorCycler(ScenePuzzle scene, BallAttractor[] attrs)
        {
            this.scene = scene;
            this.attrs = attrs;
            for (int i = 0; i < 3; i++)
            {
                attrs[i].AttractsColor = BallColorTools.ColorOrder[i];
            }
            scene.Driver.Updatable.Add(this);
            scene.LoadSFX(DriverManager.SFX_Event);
        }

        public void Start()
        {
            colorIndex = 0;
            Cycle();
        }

        private void Cycle()
        {
            remaining = Period;
            for (int i = 0; i < 3; i++)
            {
                // With colorIndex 1, attractor 0 takes color 1, attractor 1 takes color 2 and
                // attractor 2 takes color 0.
                attrs[i].AttractsColor = BallColorTools.ColorOrder[(colorIndex + i) % 3];
            }
            colorIndex = (colorIndex + 1) % 3;
            if (scene.State == ScenePuzzleState.Play)
                scene.SFXBank.Play(DriverManager.SFX_Event, 1, 0);
        }

        #region IUpdateEachFrame Members

        public void Update(GameTime gameTime)
        {
            if (scene.Stage.Frozen)
                return;

            remaining -= gameTime.ElapsedGameTime.TotalSeconds;
            // Any time past zero is dropped, because Cycle resets remaining to the full Period.
            if (remaining < 0)
            {
                Cycle();
            }
        }

        #endregion
    }
}
