using Dalvaria.Utils;
using Microsoft.Xna.Framework;
using BefuddledBears.Common;

namespace BefuddledBears.Puzzle.Input
{
    /// <summary>
    /// Utility methods and values common to more than one kind of input handler.
    /// </summary>
    abstract class InputBase : IUpdateEachFrame
    {
        /// <summary>
        /// Scene instance.
        /// </summary>
        protected readonly ScenePuzzle Scene;

        /// <summary>
        /// Reference to all scene input handlers.
        /// </summary>
        protected InputHandler[] Handlers { get { return Scene.InputManager.Handlers; } }

        /// <summary>
        /// Class constructor
        /// </summary>
        public InputBase(ScenePuzzle scene)
        {
            Scene = scene;
        }

        /// <summary>
        /// Utility method for common input capture requisites.
        /// </summary>
        protected bool ShouldCheckInput(int pindex)
        {
            // Must be connected and active.
            return Handlers[pindex].Connected && Scene.PlayerManager.IsPlayerActive((PlayerIndex)pindex);
        }

        /// <summary>
        /// Subclasses should gate each player with ShouldCheckInput.
        /// </summary>
        public abstract void Update(GameTime gameTime);
    }
}
