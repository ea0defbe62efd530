/*
 * Draws a left and a right transition sprite for the active selection mode and keeps a cursor
 * boundary beside each one. Six sprites are stored in pairs per mode, each pair sharing one sheet:
 * the even index is the left sprite and the odd index the right. Setting ActiveMode or
 * CursorInteractive refreshes which boundaries are active, so only the active mode's pair responds
 * to the cursor. PositionChandles places the boundaries, PositionSprites anchors one mode's
 * sprites, and LoadContent assigns the sheets.
 */
using Microsoft.Xna.Framework;
using Dalvaria.Cursor;
using Dalvaria.Sprites;
using BefuddledBears.Common;

namespace BefuddledBears.Selection
{
    public class SpritesetTransition : DrawGroupBase
    {
        private SpriteTransition[] sprites;

        /// <summary>
        /// Write-only; the same offset is applied to all six handles, not just the active pair.
        /// </summary>
        public Vector2 CursorOffset
        {
            set
            {
                for (int i = 0; i < sprites.Length; i++)
                {
                    sprites[i].Chandle.Offset = value;
                }
            }
        }

        private int activeMode;
        public int ActiveMode
        {
            get { return activeMode; }
            set
            {
                activeMode = value;
                RefreshCursorInteractive();
            }
        }

        private bool cursorInteractive;
        public bool CursorInteractive
        {
            get { return cursorInteractive; }
            set
            {
                cursorInteractive = value;
                RefreshCursorInteractive();
            }
        }

        public bool Visible = true;
        public bool PuzzleVisible = false;
        public float Inset = 24f;

        private CursorManager cman;

        public SpritesetTransition(int order, GameComponentSprites gcs, int corder, CursorManager cman)
            : base(order, gcs)
        {
            this.activeMode = 0;
            // Six sprites make three modes of two, which matches the three sheets in SheetNames;
            // ActiveMode therefore needs to stay between 0 and 2.
            this.sprites = new SpriteTransition[6];
            this.cman = cman;

            for (int i = 0; i < sprites.Length; i++)
            {
                bool left = (i % 2) == 0;
                SpriteTransition s = new SpriteTransition();
                s.Comp = new ComponentHighlight();
                // Left sprites use frames 0 and 1 of their sheet, right sprites frames 2 and 3;
                // the highlighted frame always follows the normal one.
                s.Comp.NormalIndex = (i % 2) * 2;
                s.Comp.HighlitIndex = s.Comp.NormalIndex + 1;
                s.Chandle = new CHandleSpritesetTransition(cman, left);
                s.Chandle.Highlightable = s.Comp;
                s.Chandle.Direction = left ? CursorBoundaryDirection.Left : CursorBoundaryDirection.Right;
                s.Chandle.CursorOrder = corder;
                sprites[i] = s;
            }
        }

        static string[] SheetNames = { "TransitionStage", "TransitionChar", "TransitionItem" };

        public void LoadContent(SceneBBBase scene)
        {
            for (int i = 0; i < SheetNames.Length; i++)
            {
                // Sheet i serves pair i, so SheetNames order is the mode order: stage, character,
                // item.
                var sheet = scene.Load<SpriteSheetRuntime.SpriteSheet>("Sheets\\Selection\\" + SheetNames[i]);
                sprites[i * 2].Comp.Sheet = sheet;
                sprites[i * 2 + 1].Comp.Sheet = sheet;
            }
        }

        private void RefreshCursorInteractive()
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                // With mode 1 active and interaction on, only handles 2 and 3 are active; with
                // interaction off, none are.
                sprites[i].Chandle.Active = CursorInteractive && (i == ActiveMode * 2 || i == ActiveMode * 2 + 1);
            }
        }

        public void PositionChandles(ScreenDimensions screen)
        {
            Vector2 ssd = screen.SpriteScreenDimensions;
            Rectangle cover = new Rectangle(0, 0, (int)ssd.X, (int)ssd.Y);
            Vector2 offset = new Vector2(Inset, Inset);

            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].Chandle.Cover = cover;
                if (i % 2 == 0)
                {
                    // Every handle covers the whole sprite screen. Left boundaries sit Inset in
                    // from the 4:3 area's top-left corner, right ones Inset in from its
                    // bottom-right corner.
                    sprites[i].Chandle.MakeBoundary(screen.ImageableRect4_3.Position + offset);
                }
                else
                {
                    sprites[i].Chandle.MakeBoundary(screen.ImageableRect4_3.Position + screen.ImageableRect4_3.Dimensions - offset);
                }
            }
        }

        public void PositionSprites(int mode, ResizableRect bounds)
        {
            int iLeft = mode * 2;
            int iRight = iLeft + 1;
            // The left sprite's right point is anchored to the bounds' left point, and the right
            // sprite mirrors it, with Inset horizontal offsets of opposite sign.
            PositionableHelper.Anchor(sprites[iLeft].Comp, PositionablePoint.Right, bounds, PositionablePoint.Left, new Vector2(Inset,0));
            PositionableHelper.Anchor(sprites[iRight].Comp, PositionablePoint.Left, bounds, PositionablePoint.Right, new Vector2(-Inset, 0));
        }

        public override void Draw()
        {
            if (Visible)
            {
                SpriteManager.DrawComponent(sprites[activeMode * 2].Comp);
                // In Items mode the right sprite is drawn only when PuzzleVisible is set; every
                // other mode draws both sprites.
                if (PuzzleVisible || activeMode != (int)SceneCharSelectMode.Items)
                {
                    SpriteManager.DrawComponent(sprites[activeMode * 2 + 1].Comp);
                }
            }
        }

    }

    internal class SpriteTransition
    {
        public ComponentHighlight Comp;
        public CHandleSpritesetTransition Chandle;
    }

    internal class CHandleSpritesetTransition : CursorBoundary
    {
        public bool Left { get; private set; }

        public CHandleSpritesetTransition(CursorManager cman, bool left)
            : base(cman)
        {
            Left = left;
        }

        public override string ToString()
        {
            return "CH-Trans" + Left;
        }
    }
}
