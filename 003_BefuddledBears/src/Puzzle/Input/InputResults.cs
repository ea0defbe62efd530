/*
 * Handles menu input on the results screen. For each handler that ShouldCheckInput allows, a
 * forward or backward menu press goes to the ResultsManager together with whatever that player's
 * cursor is over. The cursor updates are bracketed by UpdatePre before the loop and UpdatePost
 * after it.
 */
using Microsoft.Xna.Framework;
using Dalvaria.Cursor;
using BefuddledBears.Common;
using Microsoft.Xna.Framework.Input;

namespace BefuddledBears.Puzzle.Input
{
	class InputResults : InputBase
    {
        #region Constructors (1)

        public InputResults(ScenePuzzle scene)
            : base(scene)
        {
        }

        #endregion Constructors

        #region Methods (1)

        // Public Methods (1) 

        public override void Update(GameTime gameTime)
        {
            Scene.Cursors.UpdatePre();
            for (int i = 0; i < Handlers.Length; i++)
            {
                if (ShouldCheckInput(i))
                {
                    InputHandler input = Handlers[i];
                    // UpdateLoop runs once for each checked handler, before that handler's press
                    // is read.
                    Scene.Cursors.UpdateLoop();
                    if (input.IsMenuForwardTriggered())
                    {
                        // The as cast yields null when the topmost object under the cursor is not
                        // a CursorHandle.
                        Scene.ResultsManager.ProcessInputForward(
                            Scene.Cursors.CursorManager.GetCursorOverTop(i) as CursorHandle);
                    }
                    else if (input.IsMenuBackwardTriggered())
                    {
                        Scene.ResultsManager.ProcessInputBackward(
                            Scene.Cursors.CursorManager.GetCursorOverTop(i) as CursorHandle);
                    }
                }
            }
            Scene.Cursors.UpdatePost();
        }

        #endregion Methods

    }
}
