/*
 * Polls one gamepad and turns two snapshots, the previous frame's and the current one, into menu
 * and stage commands. Update must run once per frame before any query, because every button query
 * compares oldState with nowState. A query reports true only in the frame where the input goes
 * from pressed to released. Stick readings use nowState alone, so they report the current
 * deflection every frame.
 */
using Dalvaria.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BefuddledBears.Common
{
    class InputHandlerXBox : InputHandler
    {
        /// <summary>
        /// Trigger pressure required to feel like a click.
        /// </summary>
        const float TriggerThreshold = 0.8f;

        /// <summary>
        /// What deadzone setting the corresponding XBox player's gamepad has.
        /// </summary>
        static GamePadDeadZone deadZone = GamePadDeadZone.Circular;

        /// <summary>
        /// Holds the default state, with nothing pressed, until the first Update, so no button can
        /// report a trigger before then.
        /// </summary>
        private GamePadState oldState;
        private GamePadState nowState;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public InputHandlerXBox(PlayerIndex pindex)
            : base(pindex)
        {
            // Seeds nowState so that the first Update copies a real reading into oldState.
            this.nowState = GamePad.GetState(pindex, deadZone);
        }

        /// <summary>
        /// Update for this protocol.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            this.oldState = this.nowState;
            this.nowState = GamePad.GetState(this.PlayerIndex, deadZone);
        }

        public override bool Connected { get { return nowState.IsConnected; } }

        /// <summary>
        /// Treats an analog trigger like a button that fires on release. Pressure must have been at
        /// least 0.8 and then fall below it: 0.9 then 0.5 fires, but 0.7 then 0.0 does not.
        /// </summary>
        private bool IsTriggerTrigger(float old, float now)
        {
            return old >= TriggerThreshold && now < TriggerThreshold;
        }

        public override bool IsMenuForwardTriggered() { return IsTrigger(oldState.Buttons.A, nowState.Buttons.A); }
        public override bool IsMenuBackwardTriggered() { return IsTrigger(oldState.Buttons.B, nowState.Buttons.B); }
        public override bool IsMenuInfoTriggered() { return IsTrigger(oldState.Buttons.Y, nowState.Buttons.Y); }
        /// <summary>
        /// Either a left shoulder release or a left trigger release counts as menu left.
        /// </summary>
        public override bool IsMenuLeftTriggered() { return IsTrigger(oldState.Buttons.LeftShoulder, nowState.Buttons.LeftShoulder) || IsTriggerTrigger(oldState.Triggers.Left, nowState.Triggers.Left); }
        public override bool IsMenuRightTriggered() { return IsTrigger(oldState.Buttons.RightShoulder, nowState.Buttons.RightShoulder) || IsTriggerTrigger(oldState.Triggers.Right, nowState.Triggers.Right); }
        public override bool IsMenuInventoryCycleTriggered() { return IsTrigger(oldState.Buttons.X, nowState.Buttons.X); }
        /// <summary>
        /// Uses the same X release as the inventory cycle, so both queries are true in the same
        /// frame.
        /// </summary>
        public override bool IsMenuBuyGameTriggered() { return IsTrigger(oldState.Buttons.X, nowState.Buttons.X); }

        /// <summary>
        /// Squares each axis and keeps its sign, scaled by 10, so small tilts give fine movement. X
        /// 0.5 gives 2.5 and X -0.5 gives -2.5, and full tilt gives 10.
        /// </summary>
        public override Vector2 GetMenuCursorNudge()
        {
            Vector2 nudge = this.nowState.ThumbSticks.Left;

            // Exponentiate value to have increased control at fine adjustments.
            nudge.X = (nudge.X >= 0 ? 1 : -1) * nudge.X * nudge.X * 10;
            // The sign is flipped for Y, so pushing the stick up at 0.5 gives -2.5, which moves
            // toward the top of the screen where Y is smaller.
            nudge.Y = (nudge.Y >= 0 ? -1 : 1) * nudge.Y * nudge.Y * 10;

            return nudge;
        }

        public override bool IsSignOutButtonTriggered() { return IsTrigger(oldState.Buttons.Back, nowState.Buttons.Back); }

        public override bool IsStageFireItemButtonTriggered()
        {
            // A release of either analog trigger fires the item.
            return IsTriggerTrigger(oldState.Triggers.Left, nowState.Triggers.Left) || IsTriggerTrigger(oldState.Triggers.Right, nowState.Triggers.Right);
        }

        public override bool IsStageUseItem1ButtonTriggered() { return IsTrigger(oldState.Buttons.A, nowState.Buttons.A); }
        public override bool IsStageUseItem2ButtonTriggered() { return IsTrigger(oldState.Buttons.B, nowState.Buttons.B); }
        public override bool IsStageUseItem3ButtonTriggered() { return IsTrigger(oldState.Buttons.Y, nowState.Buttons.Y); }
        public override bool IsStageUseItem4ButtonTriggered() { return IsTrigger(oldState.Buttons.X, nowState.Buttons.X); }

        public override int IsStageCycleItemButtonTriggered()
        { 
            // Left shoulder is checked first, so if both shoulders are released in the same frame
            // the result is -1.
            if (IsTrigger(oldState.Buttons.LeftShoulder, nowState.Buttons.LeftShoulder)) { 
				return -1; 
			} else if (IsTrigger(oldState.Buttons.RightShoulder, nowState.Buttons.RightShoulder)) { 
				return 1; 
			} else { 
				return 0; 
			}
        }

        public override bool IsStagePauseButtonTriggered() { return IsTrigger(oldState.Buttons.Start, nowState.Buttons.Start); }

        /// <summary>
        /// Driving reads the right stick and aiming reads the left stick. Both flip Y to match
        /// screen coordinates.
        /// </summary>
        public override Vector2 GetStageDriveAngle()
        {
            Vector2 angle = this.nowState.ThumbSticks.Right;
            angle.Y *= -1;
            return angle;
        }
        public override Vector2 GetStageAimAngle()
        {
            Vector2 angle = this.nowState.ThumbSticks.Left;
            angle.Y *= -1;
            return angle;
        }
    }
}
