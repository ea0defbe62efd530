/*
 * Builds and lays out the pause menu's visuals: three highlightable command items, each wrapped by
 * a cursor handle, and a skinned text window that describes the controls. PauseManager creates it,
 * loads it, repositions it on resize, and turns the handles and window on and off. In both arrays,
 * indices 0, 1 and 2 mean continue, controls and retry.
 */
using Dalvaria.Cursor;
using Dalvaria.Sprites;
using BefuddledBears.Common;
using Microsoft.Xna.Framework;

namespace BefuddledBears.Puzzle.Pause
{
    class SpritesetPause
    {
        internal ComponentHighlight[] CompCommands;
        internal CursorHandle[] HandleCommands;

        internal WindowDesc ControlsWindow;

        public SpritesetPause(CursorManager cman)
        {

            CompCommands = new ComponentHighlight[3]; //0 - continue the game, 1 - controls, 2 - retry
            HandleCommands = new CursorHandle[3];
            for (int i = 0; i < CompCommands.Length; i++)
            {
                CompCommands[i] = new ComponentHighlight();
                // Frames come in pairs on the shared sheet: continue uses 0 and 1, controls uses 2
                // and 3, and retry uses 4 and 5.
                CompCommands[i].NormalIndex = i * 2;
                CompCommands[i].HighlitIndex = i * 2 + 1;

                HandleCommands[i] = new CursorHandle(CompCommands[i], cman);
                HandleCommands[i].Active = false;
                // This gives continue order 2, controls order 1 and retry order 0.
                HandleCommands[i].CursorOrder = 2 - i;
            }

            ControlsWindow = new WindowDesc();
        }

        public void SetCursorsActive(bool active)
        {
            for (int i = 0; i < CompCommands.Length; i++)
            {
                HandleCommands[i].Active = active;
            }
        }

        public void LoadContent(ScenePuzzle scene)
        {
            //load sheets
            var sheet = scene.Load<SpriteSheetRuntime.SpriteSheet>(@"Sheets\HUD\PauseCommands");
            for (int i = 0; i < CompCommands.Length; i++)
            {
                CompCommands[i].Sheet = sheet;
            }

            ControlsWindow.Background.Skin(
                scene.Load<SpriteSheetRuntime.SpriteSheet>(@"Sheets\WindowSkin\Comic", true),
                2,
                true, false, false);
            ControlsWindow.Padding = 8f;

            ControlsWindow.TextDrawer = FancyTextDrawer.CreateStandardDrawer(scene);
            // The same description index is used here for parsing and sizing, and again in
            // Reposition. All three uses must stay in step.
            ControlsWindow.Parse(scene.DataManager.FancyDescriptions[88]);
            ControlsWindow.Dimensions = ControlsWindow.WindowFitDimensions(88);
        }

        public void Reposition(ResizableRect bounds43i)
        {
            PositionableHelper.Anchor(ControlsWindow, PositionablePoint.Middle, bounds43i, PositionablePoint.Middle);
            ControlsWindow.SetParse(88);

            // The commands lie on a diagonal through the centre of the bounds. Continue is offset
            // by (-90, -60), controls sits at the centre, and retry is offset by (90, 60).
            PositionableHelper.Anchor(CompCommands[0], PositionablePoint.Middle, bounds43i, PositionablePoint.Middle, new Vector2(-90, -60));
            PositionableHelper.Anchor(CompCommands[1], PositionablePoint.Middle, bounds43i, PositionablePoint.Middle, new Vector2(0, 0));
            PositionableHelper.Anchor(CompCommands[2], PositionablePoint.Middle, bounds43i, PositionablePoint.Middle, new Vector2(90, 60));

            // Handles are wrapped only after the components are anchored, so they pick up the new
            // positions.
            for (int i = 0; i < CompCommands.Length; i++)
            {
                HandleCommands[i].WrapToPositionable(CompCommands[i]);
            }
            
        }

        public void Draw(GameComponentSprites spriteManager)
        {
            for (int i = CompCommands.Length - 1; i >= 0; i--)
            {
                spriteManager.DrawComponent(CompCommands[i]);
            }
            // The controls window is drawn last, so it covers the command items when it is
            // visible.
            ControlsWindow.Draw(spriteManager);
        }
    }
}
