/*
 * Shows one centered info popup on the character-select screen. While the popup is up, a
 * screen-sized cursor handle at the given cursor order is turned on. Reposition stores the 4:3
 * centering rect and sizes the cursor handle. ShowInfo then centers against that stored rect, so
 * Reposition should run before a popup is shown. HideAll turns both the window and the cursor
 * handle off again.
 */
using Microsoft.Xna.Framework;
using Dalvaria.Sprites;
using Dalvaria.Cursor;
using BefuddledBears.Common;
using SpriteSheetRuntime;
using BefuddledBearsSettings;

namespace BefuddledBears.Selection
{
    class PopupManager : DrawGroupBase
    {
        /// <summary>
        /// The single popup window, hidden at first and sized to its text when shown.
        /// </summary>
        WindowDesc popupInfo;

        public PopupState PopupState;

        public CursorHandle PopupCursorWall;

        SceneCharSelect scene;
        ResizableRect centeringBounds;

        public float InfoWidth = 512;

        public PopupManager(int order, SceneCharSelect scene, int corder)
            : base(order, scene.SpriteManager)
        {
            this.scene = scene;

            popupInfo = new WindowDesc()
            {
                Visible = false,
                Padding = 24,
                TextDrawer = FancyTextDrawer.CreateStandardDrawer(scene)
            };

            popupInfo.Background.Skin(scene.Load<SpriteSheet>("Sheets\\WindowSkin\\Comic", true), 2, true, false, false);

            // The handle is created with no target. ShowPopup and HideAll switch it on and off
            // together with the popup.
            PopupCursorWall = new CursorHandle(null, scene.CursorManager);
            PopupCursorWall.CursorOrder = corder;

            PopupState = PopupState.Hidden;
        }

        public override void Dispose()
        {
            base.Dispose();
            // The cursor handle is released here along with the draw group.
            PopupCursorWall.Dispose();
        }

        void ShowPopup(PopupState state)
        {
            PopupState = state;
            PopupCursorWall.Active = true;
        }

        public void ShowInfo(int parse)
        {
            // A negative parse index is ignored and leaves the current popup state as it is.
            if (parse >= 0)
            {
                // Width stays fixed at InfoWidth, and only the fitted height is used. The window
                // is re-centered because its size changed.
                Vector2 fit = popupInfo.WindowFitDimensions(parse);
                popupInfo.Dimensions = new Vector2(InfoWidth, fit.Y);
                popupInfo.Anchor(PositionablePoint.Middle, centeringBounds, PositionablePoint.Middle);

                popupInfo.SetParse(parse);
                popupInfo.Visible = true;

                ShowPopup(PopupState.Info);
            }
        }

        public void HideAll()
        {
            PopupCursorWall.Active = false;
            popupInfo.Visible = false;

            PopupState = PopupState.Hidden;
        }

        public override void Draw()
        {
            popupInfo.Draw(SpriteManager);
        }

        internal void Reposition(ScreenDimensions screenDimensions)
        {
            // Covers the whole sprite screen so the handle spans every cursor position while
            // active.
            PopupCursorWall.Dimensions = screenDimensions.SpriteScreenDimensions;

            centeringBounds = screenDimensions.ImageableRect4_3;
            popupInfo.Anchor(PositionablePoint.Middle, centeringBounds, PositionablePoint.Middle);
        }

        internal void LoadParse(SettingsFancyText sft)
        {
            popupInfo.Parse(sft);
        }
    }
}
