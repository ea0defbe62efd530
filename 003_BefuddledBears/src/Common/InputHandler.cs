using Dalvaria.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BefuddledBears.Common
{
    /// <summary>
    /// Base class for input handlers.
    /// </summary>
    public abstract class InputHandler : IUpdateEachFrame
    {
        /// <summary>
        /// Exposes the index given at construction; the XBox handler reads it every frame to poll
        /// its gamepad.
        /// </summary>
        public PlayerIndex PlayerIndex { get { return index; } }

        private PlayerIndex index;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public InputHandler(PlayerIndex index)
        {
            this.index = index;
        }

        public abstract void Update(GameTime gameTime);
        public abstract bool Connected { get; }

        public abstract bool IsMenuForwardTriggered();
        public abstract bool IsMenuBackwardTriggered();
        public abstract bool IsMenuInfoTriggered();
        public abstract bool IsMenuLeftTriggered();
        public abstract bool IsMenuRightTriggered();
        public abstract bool IsMenuInventoryCycleTriggered();
        public abstract bool IsMenuBuyGameTriggered();

        public abstract Vector2 GetMenuCursorNudge();

        public abstract bool IsSignOutButtonTriggered();

        public abstract Vector2 GetStageDriveAngle();
        public abstract Vector2 GetStageAimAngle();
        public abstract bool IsStageFireItemButtonTriggered();
        public abstract bool IsStageUseItem1ButtonTriggered();
        public abstract bool IsStageUseItem2ButtonTriggered();
        public abstract bool IsStageUseItem3ButtonTriggered();
        public abstract bool IsStageUseItem4ButtonTriggered();
        public abstract int IsStageCycleItemButtonTriggered();
        public abstract bool IsStagePauseButtonTriggered();

        /// <summary>
        /// Utility input method.
        /// </summary>
        protected bool IsTrigger(bool prev, bool cur)
        {
            // Fires on release, not press: true only on the frame the input goes from held to not
            // held, so a single press yields exactly one trigger.
            return prev == true && cur == false;
        }

        /// <summary>
        /// Utility input method.
        /// </summary>
        protected bool IsTrigger(ButtonState prev, ButtonState cur)
        {
            // Pressed maps to true, so this fires on the Pressed to Released transition.
            return IsTrigger(prev == ButtonState.Pressed, cur == ButtonState.Pressed);
        }

        /// <summary>
        /// Command repeating with tunable settings.
        /// </summary>
        public class Repeater
        {
            /// <summary>
            /// True on the first call to Update().
            /// </summary>
            private bool firstTime = false;

            /// <summary>
            /// True on the first call to Update() when it is not the first time.
            /// </summary>
            private bool repeating = false;

            /// <summary>
            /// Initial wait time in seconds.
            /// </summary>
            private double firstInterval;

            /// <summary>
            /// Repeat wait time in seconds.
            /// </summary>
            private double repeatInterval;

            /// <summary>
            /// When the last time Blocked was modified in seconds.
            /// </summary>
            private double lastTime = 0;

            /// <summary>
            /// Returns false if command should be processed.
            /// </summary>
            public bool Blocked { get; private set; }

            /// <summary>
            /// fi and ri are in seconds of total game time. NotifyNoInput leaves Blocked true until
            /// the first Update.
            /// </summary>
            public Repeater(double fi, double ri)
            {
                firstInterval = fi;
                repeatInterval = ri;
                NotifyNoInput();
            }

            /// <summary>
            /// Call when no command is executed on a button.
            /// </summary>
            public void NotifyNoInput()
            {
                // Clearing firstTime makes the next Update pass at once and restart the
                // first-interval wait.
                firstTime = false;
                repeating = false;
                // Stays blocked while no input is fed, so a stale false never leaks into a frame
                // without input.
                Blocked = true;
            }

            /// <summary>
            /// Update to call when an input is fed to the command.
            /// </summary>
            public void Update(GameTime gameTime)
            {
                // Get current time.
                double now = gameTime.TotalGameTime.TotalSeconds;

                // If this was the first input, or our hold
                // time has passed, even if we are repeating...
                if (!firstTime || (now - lastTime) > (repeating ? repeatInterval : firstInterval))
                {
                    // Mark update as new moment of input.
                    repeating = firstTime;
                    // Set after repeating is read, so only the second pass onward uses
                    // repeatInterval. Example: with fi 0.5 and ri 0.1, input held from t=0 passes
                    // at 0, after 0.5s, then about every 0.1s. The comparison is strict, so
                    // exactly 0.5s still blocks.
                    firstTime = true;
                    lastTime = now;
                    Blocked = false;
                }
                // Otherwise ignore command.
                else
                {
                    // Also blocks between repeats, so callers must check Blocked after every
                    // Update.
                    Blocked = true;
                }
            }
        }
    }
}
