/*
 * Runs the pause menu's behaviour on top of SpritesetPause, which holds the three command items
 * and the controls window. InputPause passes in the cursor handle under a player's cursor.
 * ProcessInputForward matches that handle against the commands or the full-screen blocker and
 * calls back into ScenePuzzle. ProcessInputBackward only closes the controls window. Reposition
 * must run before the blocker has a size to cover.
 */
using Dalvaria.Cursor;
using Dalvaria.Sprites;
using Dalvaria.Utils;
using Microsoft.Xna.Framework;

namespace BefuddledBears.Puzzle.Pause
{
    class PauseManager : DrawGroupBase, IUpdateEachFrame
    {
        private ScenePuzzle scene;
        private SpritesetPause sprites;

        private CursorHandle controlsBlocker;

        /// <summary>
        /// Setting either value turns the command cursors on or off, and it always closes the
        /// controls window as well.
        /// </summary>
        public bool Active
        {
            set
            {
                sprites.SetCursorsActive(value);
                SetControlsActive(false);
            }
        }

        public PauseManager(int order, ScenePuzzle scene)
            : base(order, scene.SpriteManager)
        {
            this.scene = scene;                
            sprites = new SpritesetPause(scene.Cursors.CursorManager);

            // A handle with no component that covers the whole screen from the origin once
            // Reposition sizes it. It lets presses made while the controls window is shown be
            // matched in ProcessInputForward. Its order of 100 is far above the command handles'
            // orders of 0 to 2.
            controlsBlocker = new CursorHandle(null, scene.Cursors.CursorManager);
            controlsBlocker.CursorOrder = 100;
            controlsBlocker.Active = false;
            controlsBlocker.Position = Vector2.Zero;
        }

        public void LoadContent()
        {
            sprites.LoadContent(scene);
        }

        public void Reposition(ResizableRect bounds43i, Vector2 totalDim)
        {
            controlsBlocker.Dimensions = totalDim;
            sprites.Reposition(bounds43i);
        }

        public void PositionCursors()
        {
            for (int i = 0; i < scene.PlayerManager.MaxPlayers; i++)
            {
                // Every player's cursor starts on the continue item, spread out horizontally by
                // player. The offsets for players 0 to 3 are -24, -8, 8 and 24.
                scene.Cursors.PositionToRect(i,sprites.HandleCommands[0], new Vector2(-24 + 16 * i, 0));
            }
        }

        internal void ProcessInputForward(CursorHandle chandle)
        {
            if (chandle == sprites.HandleCommands[0])
            {
                //continue - change active back, done.
                scene.TransitionPauseToPlay();
                scene.AudioManager.SFXChoose.Play();
            }
            else if (chandle == sprites.HandleCommands[1])
            {
                //controls - pop up the controls box.
                SetControlsActive(true);
                scene.AudioManager.SFXChoose.Play();
            }
            else if (chandle == sprites.HandleCommands[2])
            {
                //retry - back to play, go to results.
                scene.TransitionPauseToPlay();
                scene.TransitionPlayToResults(true);
                scene.AudioManager.SFXChoose.Play();
            }
            else if (chandle == controlsBlocker)
            {
                //controls are up, don't pass any processes forward - just cancel instead.
                SetControlsActive(false);
                scene.AudioManager.SFXChoose.Play();
            }
        }

        internal void ProcessInputBackward(CursorHandle chandle)
        {
            // Back only has an effect while the controls window is open. On the command list it is
            // ignored here.
            if (controlsBlocker.Active)
            {
                SetControlsActive(false);
                scene.AudioManager.SFXCancel.Play();
            }
        }

        private void SetControlsActive(bool value)
        {
            controlsBlocker.Active = value;
            sprites.ControlsWindow.Visible = value;
        }

        #region IUpdateEachFrame Members

        public void Update(GameTime gameTime)
        {
            //nothing at the moment.
        }

        #endregion

        public override void Draw()
        {
            sprites.Draw(SpriteManager);
        }
    }
}
