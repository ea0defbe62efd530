/*
 * A countdown in seconds whose Max follows the starting value, so PercentageLeft gives the
 * fraction left: Set(4) followed by 1 second gives 0.75. Quickened makes it run down twice as
 * fast, and PercentageLeft is 0 whenever it is inactive.
 */
using Microsoft.Xna.Framework;

namespace BefuddledBears.Puzzle.Players {
    public class Cooldown {
        public float Current { get; private set; }
        public float Max { get; private set; }
        public bool Active { get; private set; }
        public bool Quickened { get; set; }
        public float PercentageLeft { get {
            if (!Active) return 0;
            return Current / Max;
        } }

        public Cooldown() {
            Active = false;
            Quickened = false;
        }
        public void Set(float value) {
            Current = value;
            Max = value;
            Active = value > 0;
        }
        /// <summary>
        /// Adds the value to both Current and Max, so the ratio shifts; a negative value large
        /// enough ends the cooldown at once.
        /// </summary>
        public void Modify(float value) {
            Current += value;
            Max += value;
            Active = Current > 0;
        }
        public void End() {
            Active = false;
        }
        public void Update(GameTime time) {
            if (Active) {
                float change = (float)time.ElapsedGameTime.TotalSeconds;
                // Current may drop below zero on the last frame; Active becomes false at that
                // point.
                Current -= Quickened ? change * 2f : change;
                Active = Current > 0;
            }
        }
    }
}
