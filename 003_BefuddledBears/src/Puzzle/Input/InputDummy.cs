/*
 * Acts as a puzzle input source whose Update ignores the game time and issues nothing, so whatever
 * it is attached to never acts through it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dalvaria;
using BefuddledBears.Common;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.PhysicsObjects;

namespace BefuddledBears.Puzzle.Input
{
    // Input that does nothing

    class InputDummy : InputBase
    {
        public InputDummy(ScenePuzzle scene) : base(scene) { }

        # region Base class overrides

        public override void Update(GameTime gameTime)
        {
        }

        #endregion Base class overrides
    }
}
