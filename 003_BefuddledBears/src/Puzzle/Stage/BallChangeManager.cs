/*
 * Collects ball and object changes and applies them together in Transition. Transition sets queued
 * colors, then damage, then deactivates and activates objects, clearing each queue after use, so
 * queued changes take effect only at that call.
 */
using System.Collections.Generic;
using Dalvaria.Utils;
using BefuddledBears.Puzzle.PhysicsObjects;
using Dalvaria.Sprites;

namespace BefuddledBears.Puzzle.Stage
{
    class BallChangeManager
    {
        private ScenePuzzle scene;
        public readonly Set<IDeactivatable> Deactivate;
        public readonly Set<PhysicsObject> Activate;
        public readonly Dictionary<BallScoring, BallColor> ChangeColor;
        /// <summary>
        /// Private so that every damage request goes through ChangeDamage.
        /// </summary>
        private readonly Dictionary<BallScoring, int> changeDamage;

        public BallChangeManager(ScenePuzzle scene)
        {
            this.scene = scene;
            Deactivate = new Set<IDeactivatable>();
            Activate = new Set<PhysicsObject>();
            ChangeColor = new Dictionary<BallScoring, BallColor>();
            changeDamage = new Dictionary<BallScoring, int>();
        }

        /// <summary>
        /// Keeps the highest damage requested per ball: requests of 2 then 1 leave 2.
        /// </summary>
        public void ChangeDamage(BallScoring ball, int newDamage)
        {
            if (!changeDamage.ContainsKey(ball) || changeDamage[ball] < newDamage)
            {
                changeDamage[ball] = newDamage;
            }
        }

        public void Transition()
        {
            foreach (var pair in ChangeColor)
            {
                pair.Key.Color = pair.Value;
            }
            ChangeColor.Clear();
            foreach (var pair in changeDamage)
            {
                pair.Key.CurrentDamage = pair.Value;
            }
            changeDamage.Clear();

            foreach (var deact in Deactivate)
            {
                deact.Deactivate();
            }
            Deactivate.Clear();

            // Activation runs last, so an object queued in both sets ends up active.
            foreach (var act in Activate)
            {
                act.Activate();
            }
            Activate.Clear();
        }
    }
}
