/*
 * Runs the end-of-puzzle results screen. LoadContent sizes the results sprites to the current
 * active player count and loads an applause sound. Begin activates the screen. A normal finish
 * shows the splash texture for three seconds, with applause only when a team won, before the
 * results and their cursors appear. A quit skips the splash and clears the winner. Cursor picks on
 * result buttons leave for a replay or the next screen, and picks on result icons switch the
 * visible page.
 */
using Dalvaria.Audio;
using Dalvaria.Cursor;
using Dalvaria.Sprites;
using Dalvaria.Utils;
using BefuddledBears.Puzzle.Players;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;

namespace BefuddledBears.Puzzle.Results
{
    class ResultsManager : DrawGroupBase, IUpdateEachFrame
    {
        private ScenePuzzle scene;
        private ResizableRect bounds43i;
        private ComponentTexture compSplash;
        private SpritesetResults sprites;
        private float splashTimer;
        private bool active;
        private int cursorOrder;
        private SFXSimple sfxApplause;
        private bool winState;

        #region Lifecycle

        public ResultsManager(ScenePuzzle scene, int drawOrder, CursorManager cman, int cursorOrder) :
            base(drawOrder, scene.SpriteManager)
        {
            this.scene = scene;
            compSplash = new ComponentTexture();
            this.cursorOrder = cursorOrder;
        }

        public void LoadContent()
        {
            sprites = new SpritesetResults(scene.Players.ActivePlayers.Count, cursorOrder, scene.Cursors.CursorManager);
            sprites.LoadContent(scene);
            sfxApplause = new SFXSimple(scene.AudioManager, Common.GCBBAudio.SFXGroup)
            {
                SoundEffectInstance = scene.Load<SoundEffect>("Audio\\applause", true).CreateInstance(),
                Volume = 1
            };
        }

        /// <summary>
        /// The base is disposed first, then the applause instance created in LoadContent.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            sfxApplause.Dispose();
        }

        public void Reposition(ResizableRect bounds43i)
        {
            // The bounds are kept even while inactive, so that Begin can apply them later.
            this.bounds43i = bounds43i;
            RefreshPositions();
        }

        private void RefreshPositions()
        {
            // Positioning is skipped until Begin sets active. Begin then calls this again to apply
            // the bounds stored by Reposition.
            if (!active) { return; }
            compSplash.Anchor(PositionablePoint.Center, bounds43i, PositionablePoint.Center);
            sprites.Position(bounds43i);
        }
        #endregion

        #region Display

        public string SplashTexture { get; set; }

        public void SetWinner(int teamID)
        {
            sprites.SetWinningTeam(scene.Players, scene.PlayerManager, teamID);
            // A negative team id means there is no winner. On a normal finish, Begin reads
            // winState to decide on applause, so SetWinner must come first.
            winState = (teamID >= 0);
        }

        public void Begin(bool quit)
        {
            active = true;
            sprites.MatchRecords(scene.RecordsKeeper);
            if (quit) {
                SetWinner(-1);
                scene.AudioManager.MusicPlayer.FadeOut(0.5F);
            }
            else {
                // SplashTexture is loaded only here, on the non-quit path, so it must be set
                // before Begin is called.
                compSplash.Texture = scene.Load<Texture2D>(SplashTexture);
                scene.AudioManager.MusicPlayer.FadeOut(3);
                if (winState) { sfxApplause.Play(); }
            }
            RefreshPositions();
            // The three-second splash matches the music fade. During it Draw shows only the
            // splash, and cursors stay off until Update runs the timer out. A quit enables cursors
            // at once.
            splashTimer = quit ? 0 : 3;
            sprites.SetCursorActive(quit);
        }
        #endregion

        #region Responses

        internal void ProcessInputForward(CursorHandle cursorHandle)
        {
            if (cursorHandle is CHandleResultsButton)
            {
                switch(((CHandleResultsButton)cursorHandle).Button)
                {
                    // Button 0 means replay and button 1 means the next screen. Any other value is
                    // ignored.
                    case 0:
                        scene.ExitToReplay();
                        return;
                    case 1:
                        scene.ExitToNextScreen();
                        return;
                    default:
                        return;
                }
            }
            if(cursorHandle is CHandleResultsIcon)
            {
                int index = ((CHandleResultsIcon)cursorHandle).ResultsIndex;
                sprites.SetVisiblePage(index);
                scene.AudioManager.SFXChoose.Play();
            }
        }

        internal void ProcessInputBackward(CursorHandle cursorHandle)
        {
            // Do nothing.
        }

        internal void PositionCursors()
        {
            for (int p = 0; p < scene.Players.ActivePlayers.Count; p++)
            {
                // Each active player's cursor is placed on that player's bear rectangle, 32 pixels
                // to its left.
                scene.Cursors.PositionToRect(scene.Players.ActivePlayers[p], sprites.MakeBearRect(p), new Vector2(-32, 0));
            }
        }
        #endregion

        #region Logic

        public void Update(GameTime gameTime)
        {
            if (splashTimer > 0)
            {
                splashTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                // This fires once, because the timer then stays at or below zero and the outer
                // check fails.
                if (splashTimer <= 0) { sprites.SetCursorActive(true); }
            }
        }
        #endregion

        #region IDrawable

        public override void Draw()
        {
            // Either the splash or the results are drawn, never both.
            if (splashTimer > 0)
            {
            SpriteManager.DrawComponent(compSplash);
            return;
            }
            sprites.Draw(SpriteManager);
        }
        #endregion
    }
}
