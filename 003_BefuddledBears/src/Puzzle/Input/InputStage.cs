/*
 * Reads each active player's input handler once per frame during stage play. Aiming is refreshed
 * for every connected active player. After that, either an open interactive description takes a
 * menu-forward press, or, when input is Active and the player isn't frozen, movement, item-slot
 * choice, item use and pause are read. A pause press, or a disconnected handler for an active
 * player, pauses the scene once all players have been handled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using BefuddledBears.Common;
using BefuddledBears.Puzzle.PhysicsObjects;
using BefuddledBears.Puzzle.Players;

namespace BefuddledBears.Puzzle.Input {
    class InputStage : InputBase {
        public bool InteractiveDescription;
        public bool Active = true;
        public InputStage(ScenePuzzle scene)
            : base(scene) {}

        public override void Update(GameTime gameTime) {
            bool pauseTrig = false;
            // The handler index also serves as the PlayerIndex and as the index into
            // Scene.Players.
            for (int i = 0; i < Handlers.Length; i++) {
                if (Scene.PlayerManager.IsPlayerActive((PlayerIndex)i)) {
                    InputHandler hand = Handlers[i];
                    // A disconnected handler for an active player counts as a pause request.
                    if (hand.Connected) {
                        PlayerInfo info = Scene.Players[i];
                        Scene.Players.RefreshAiming(i, hand.GetStageAimAngle());
                        // While an interactive description is visible, player actions are blocked
                        // and a forward press only advances the message queue.
                        if (InteractiveDescription && Scene.HUD.DescWindow.Visible) {
                            if (hand.IsMenuForwardTriggered()) 
                                Scene.Driver.MessageQueue.InputTriggered = true;
                        }
                        else if(Active && !Scene.Players[i].Frozen) {
                            Scene.Players.RefreshPosition(i, hand.GetStageDriveAngle());
                            // The direct slot buttons win in order 1 to 4; the cycle button is
                            // read only when none of them fired.
                            if (hand.IsStageUseItem1ButtonTriggered()) {
                                info.AttemptSetActiveItemSlot(0);
                            }
                            else if (hand.IsStageUseItem2ButtonTriggered()) {
                                info.AttemptSetActiveItemSlot(1);
                            }
                            else if (hand.IsStageUseItem3ButtonTriggered()) {
                                info.AttemptSetActiveItemSlot(2);
                            }
                            else if (hand.IsStageUseItem4ButtonTriggered()) {
                                info.AttemptSetActiveItemSlot(3);
                            }
                            else {
                                int change = hand.IsStageCycleItemButtonTriggered();
                                if (change != 0) {
                                    // Cycling clamps rather than wraps: slot 3 with +1 stays at 3,
                                    // and slot 0 with -1 stays at 0.
                                    info.AttemptSetActiveItemSlot((int)(
                                        MathHelper.Clamp(info.ActiveItemSlot + change, 0, 3)));
                                }
                            }
                            if (hand.IsStageFireItemButtonTriggered()) {
                                info.AttemptUseItem = true;
                            }
                            if (hand.IsStagePauseButtonTriggered()) {
                                pauseTrig = true;
                            }
                        }
                    }
                    else pauseTrig = true;
                }
            }
            // The pause is raised after the loop, so every player's input is still applied this
            // frame.
            if (pauseTrig) Scene.TransitionPlayToPause();
        }
    }
}
