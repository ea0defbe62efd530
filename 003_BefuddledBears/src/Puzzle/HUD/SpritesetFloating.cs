/*
 * Floats an icon over one player's body that shows that player's important aura. Update reads the
 * player's ImportantAura ID and acts only when the ID changes: a non-negative ID picks the icon
 * frame from the aura settings and recentres its origin, and a negative ID hides the icon. While
 * the icon is visible, the body's world position is converted to screen coordinates every update.
 * LoadContent supplies the sheet that the frame names refer to.
 */
using Dalvaria.Sprites;
using BefuddledBears.Puzzle.Players;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;

namespace BefuddledBears.Puzzle.HUD
{
    class SpritesetFloating
    {
        #region Fields (7)

        public ComponentSheetManual CompImportantAura;
        public bool AuraVisible;

        ScenePuzzle scene;
        int pindex;
        Vector2 world;
        Vector2 screen;

        /// <summary>
        /// Starts at -1, so a player with no aura (also -1) causes no work on the first Update.
        /// </summary>
        int auraID = -1;

        #endregion Fields
        #region Constructors (1)

        public SpritesetFloating(int pindex, ScenePuzzle scene)
        {
            this.pindex = pindex;
            this.scene = scene;
            CompImportantAura = new ComponentSheetManual();
        }

        #endregion Constructors

        #region Methods (2)

        // Public Methods (1) 

        public void LoadContent()
        {
            CompImportantAura.Sheet = scene.Load<SpriteSheet>(
                @"Sheets\Icons\Misc", true);
        }

        // Internal Methods (1) 

        internal void Update(GameTime gameTime)
        {
            PlayerInfo pinf = scene.Players[pindex];
            // The frame lookup and origin recentring run only when the aura ID changes, not every
            // frame.
            if (pinf.Auras.ImportantAura != auraID)
            {
                auraID = pinf.Auras.ImportantAura;
                if (auraID >= 0)
                {
                    AuraVisible = true;
                    CompImportantAura.FrameName =
                        scene.DataManager.AuraSettings[auraID].IconFrame;
                    // Recentred after each frame change so the icon sits centred on the screen
                    // position set below.
                    PositionableHelper.CenterOrigin(
                        CompImportantAura);
                }
                else
                {
                    AuraVisible = false;
                }
            }
            if (AuraVisible)
            {
                // Copied into a field because WorldToScreen takes both values by ref; the result
                // lands in screen.
                world = scene.Stage.PlayerBodies[pindex].WorldPosition;
                scene.Stage.Coordinates.WorldToScreen(ref world, ref screen);
                CompImportantAura.Position = screen;
            }
        }

        #endregion Methods
    }
}
