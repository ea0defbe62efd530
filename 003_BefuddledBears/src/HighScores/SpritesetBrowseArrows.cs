/*
 * Builds and lays out three browse arrows for a high-score screen: left, right and an exit arrow
 * at the top. Each SpriteBrowseArrow pairs a ComponentHighlight sprite with a CursorBoundary
 * handle for the same direction. The set loads one shared sprite sheet, anchors the sprites around
 * the 4:3 imageable rectangle, and gives each handle a cover area and a boundary point. Handles
 * start inactive until CursorInteractive is set. Draw skips the side arrows when SideVisible is
 * false but still draws the exit arrow.
 */
using System;

using Dalvaria.Cursor;
using Dalvaria.Sprites;
using BefuddledBears.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace BefuddledBears.HighScores {
    class SpritesetBrowseArrows : DrawGroupBase {
        public bool CursorInteractive {
            set {
                // Write-only, and it sets all three handles together, so the side handles follow
                // this value even while SideVisible hides their sprites.
                arrLeft.Chandle.Active = value;
                arrRight.Chandle.Active = value;
                arrTop.Chandle.Active = value;
            }
        }
        public bool SideVisible = true;

        public const int SideInset = 24;
        public const int ExitInset = 64;

        SpriteBrowseArrow arrLeft;
        SpriteBrowseArrow arrRight;
        SpriteBrowseArrow arrTop;

        public SpritesetBrowseArrows(int order, GameComponentSprites gcs, int corder, 
            CursorManager cman)
            : base(order, gcs) {
            // The side arrows use cursor order corder + 1 and the exit arrow uses corder + 0, so
            // the two orders differ by one.
            arrLeft = new SpriteBrowseArrow(corder + 1, cman, BrowseArrowType.Left);
            arrRight = new SpriteBrowseArrow(corder + 1, cman, BrowseArrowType.Right);
            arrTop = new SpriteBrowseArrow(corder + 0, cman, BrowseArrowType.Exit);
        }
        public void LoadContent(SceneBBBase scene) {
            SpriteSheet sheet = scene.Load<SpriteSheet>("Sheets\\Selection\\ScoreArrows");
            arrLeft.CompArrow.Sheet = sheet;
            arrRight.CompArrow.Sheet = sheet;
            arrTop.CompArrow.Sheet = sheet;
        }
        public void Reposition(ScreenDimensions screen) {
            ResizableRect safeRect = screen.ImageableRect4_3;
            // Places each side arrow just outside the safe rectangle: the right arrow's MidLeft
            // sits SideInset (24) units right of the rectangle's MidRight, and the left arrow
            // mirrors this on the other side.
            PositionableHelper.Anchor(arrRight.CompArrow, PositionablePoint.MidLeft,
                safeRect, PositionablePoint.MidRight, new Vector2(SideInset, 0));
            PositionableHelper.Anchor(arrLeft.CompArrow, PositionablePoint.MidRight,
                safeRect, PositionablePoint.MidLeft, new Vector2(-SideInset, 0));
            // The exit arrow's bottom centre is put at the rectangle's top centre moved down by
            // ExitInset (64).
            PositionableHelper.Anchor(arrTop.CompArrow, PositionablePoint.BottomCenter,
                safeRect, PositionablePoint.TopCenter,
                new Vector2(0, ExitInset));
            Vector2 resolution = screen.SpriteScreenDimensions;
            Rectangle resRect = new Rectangle(0, 0, (int)resolution.X, (int)resolution.Y);
            Vector2 arrowInsetArea = new Vector2(SideInset, SideInset);
            // Each handle's cover is the whole sprite screen, from (0,0) to SpriteScreenDimensions
            // truncated to integers.
            arrLeft.Chandle.Cover = resRect;
            arrRight.Chandle.Cover = resRect;
            arrTop.Chandle.Cover = resRect;
            // Boundary points: the left arrow uses the safe rectangle's top-left plus (24,24), the
            // right arrow its bottom-right minus (24,24), and the exit arrow its top-left plus
            // (64,64). For example, a rectangle at (160,0) sized 960×720 gives (184,24),
            // (1096,696) and (224,64).
            arrLeft.Chandle.MakeBoundary(safeRect.Position + arrowInsetArea);
            arrRight.Chandle.MakeBoundary(safeRect.Position + safeRect.Dimensions - arrowInsetArea);
            arrTop.Chandle.MakeBoundary(safeRect.Position + new Vector2(ExitInset, ExitInset));
        }
        public override void Draw() {
            if (SideVisible) {
                SpriteManager.DrawComponent(arrLeft.CompArrow);
                SpriteManager.DrawComponent(arrRight.CompArrow);
            }
            SpriteManager.DrawComponent(arrTop.CompArrow);
        }
    }
    class SpriteBrowseArrow {
        public ComponentHighlight CompArrow;
        public CHandleBrowseArrow Chandle;

        /// <summary>
        /// Maps the arrow type to a boundary direction and a pair of sheet frames: Left uses 0/1,
        /// Right uses 2/3 and Exit uses 4/5, with the second frame of each pair as the highlighted
        /// one. Any other value falls through to Exit.
        /// </summary>
        public SpriteBrowseArrow(int corder, CursorManager cman, BrowseArrowType type) {
            CursorBoundaryDirection dir;
            int index;
            switch (type) {
                case (BrowseArrowType.Left):
                    dir = CursorBoundaryDirection.Left;
                    index = 0;
                    break;
                case (BrowseArrowType.Right):
                    dir = CursorBoundaryDirection.Right;
                    index = 2;
                    break;
                case (BrowseArrowType.Exit):
                default:
                    dir = CursorBoundaryDirection.Top;
                    index = 4;
                    break;
            }
            CompArrow = new ComponentHighlight {
                NormalIndex = index,
                HighlitIndex = index + 1
            };
            // The handle drives the highlight of CompArrow and starts inactive.
            Chandle = new CHandleBrowseArrow(cman) {
                CursorOrder = corder,
                Highlightable = CompArrow,
                Direction = dir,
                Type = type,
                Active = false
            };
        }
    }
    class CHandleBrowseArrow : CursorBoundary {
        /// <summary>
        /// Records which arrow this handle belongs to, copied from the type passed to
        /// SpriteBrowseArrow.
        /// </summary>
        public BrowseArrowType Type;

        public CHandleBrowseArrow(CursorManager cman) : base(cman) { }
    }
}
