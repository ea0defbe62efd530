/*
 * Handles controller input while the puzzle is paused and sends each checked player's presses to
 * the pause menu. UpdatePre and UpdatePost wrap the cursor state for the whole frame. For each
 * handler, the pause button resumes play. Forward and back presses give the pause manager the
 * CursorHandle under that player's cursor, or null if the top item is not a CursorHandle.
 */
using Dalvaria.Cursor;
using BefuddledBears.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BefuddledBears.Puzzle.Input
{
    class InputPause : InputBase
    {
        public InputPause(ScenePuzzle scene)
            : base(scene)
        {
        }

        public override void Update(GameTime gameTime)
        {
            Scene.Cursors.UpdatePre();
            for (int i = 0; i < Handlers.Length; i++)
            {
                if (ShouldCheckInput(i))
                {
                    InputHandler h = Handlers[i];
                    //set the positions of the cursors to the mouse.
                    Scene.Cursors.UpdateLoop();
                    if (h.IsStagePauseButtonTriggered())
                    {
                        Scene.TransitionPauseToPlay();
                        // Stops the loop so no later player's input is processed this frame.
                        break;
                    }
                    else if (h.IsMenuForwardTriggered()) //ok
                    {
                        Scene.PauseManager.ProcessInputForward(
                            Scene.Cursors.CursorManager.GetCursorOverTop(i) as CursorHandle);

                    }
                    else if (h.IsMenuBackwardTriggered()) //back
                    {
                        Scene.PauseManager.ProcessInputBackward(
                            Scene.Cursors.CursorManager.GetCursorOverTop(i) as CursorHandle);
                    }
                    
                }
            }
            Scene.Cursors.UpdatePost();
        }
    }
}
