/*
 * Keeps one cursor sprite per possible player, moves each by its player's menu nudge input, and
 * highlights the items the cursors are over. A CursorManager holds each cursor's hit rectangle and
 * active flag, while the sprites and the visible array hold what is drawn; SetActive and
 * SetPosition keep the two sides in step. Each frame, UpdatePre applies input nudges, UpdateLoop
 * lets the manager update, and UpdatePost takes a snapshot of what the cursors are over and
 * toggles highlights from it. LoadContent must run before drawing, since the sprites get their
 * sheet there.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Dalvaria.Sprites;
using SpriteSheetRuntime;
using Dalvaria.Cursor;
using Dalvaria.Utils;
using Dalvaria.Audio;

namespace BefuddledBears.Common
{
    public class Cursors : DrawGroupBase
    {
        //Drawing
        private ComponentSheetManual[] sprites;

        //Cursor Management
        private CursorManager cman;
        private bool[] visible;
        /// <summary>
        /// Compares what the cursors are over between Take calls, giving lists of items newly
        /// entered and items left.
        /// </summary>
        private CursorSnapshotTakerTop cursorOverSnapshots;

        private GCInput input;
        private GCBBPlayers players;

        public SFXSimple SFXChange;

        public CursorManager CursorManager
        {
            get { return cman; }
        }

        public int Radius { get; set; }

        public Cursors(int order, GameComponentSprites cgs, GCBBPlayers pm, GCInput gci) : base (order, cgs)
        {
            Radius = 8; 
            sprites = new ComponentSheetManual[pm.MaxPlayers];
            visible = new bool[pm.MaxPlayers];
            for (int i = 0; i < sprites.Length; i++)
            {
                // Frame i of the cursor sheet is used for player i, so the sheet needs at least
                // MaxPlayers frames.
                sprites[i] = new ComponentSheetManual()
                {
                    FrameIndex = i
                };
                visible[i] = false;
            }
            cman = new CursorManager(pm.MaxPlayers);
            cursorOverSnapshots = new CursorSnapshotTakerTop(cman);

            input = gci;
            players = pm;
        }

        public void LoadContent(SceneBBBase scene)
        {
            SpriteSheet sheet = scene.Load<SpriteSheet>("Sheets\\Cursors");
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].Sheet = sheet;
                // Centering the origin makes Position the cursor's center, which matches the hit
                // rectangle MakeRectangleAroundPoint builds around the same point.
                PositionableHelper.SnapOrigin(sprites[i], PositionablePoint.Center);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public void RefreshPositions(ScreenDimensions screen)
        {
            Vector2 bounds = screen.SpriteScreenDimensions;
            // The manager's bounds cover the whole sprite screen from (0, 0), with fractions
            // truncated; for example, 1280x720 gives Rectangle(0, 0, 1280, 720).
            cman.Bounds = new Rectangle(0, 0, (int)bounds.X, (int)bounds.Y);
        }

        /// <summary>
        /// Sets visibility and functionality of a particular cursor for the next draw.
        /// </summary>
        public void SetActive(int index, bool active)
        {
            visible[index] = active;
            cman.SetCursorActive(index, active);
        }
        public bool IsActive(int index)
        {
            return visible[index];
        }
        /// <summary>
        /// Activates only cursors that have active players associated with them.
        /// </summary>
        public void ShowActivePlayers()
        {
            for (int i = 0; i < players.MaxPlayers; i++)
            {
                // This only turns cursors on, so cursors of inactive players keep their current
                // state; call HideAll first for an exact match.
                if (players.IsPlayerActive((PlayerIndex)i))
                {
                    SetActive(i, true);
                }
            }
        }
        /// <summary>
        /// Hides all cursors from the view, making them defunct.
        /// </summary>
        public void HideAll()
        {
            for (int i = 0; i < visible.Length; i++)
            {
                SetActive(i, false);
            }
        }

        public void UpdatePre()
        {
            PlayerIndex pindex;
            Vector2 nudge;
            Vector2 current;
            float fx;
            float fy;
            foreach (InputHandler inh in input.Handlers)
            {
                pindex = inh.PlayerIndex;
                // Hidden cursors ignore input, and the PlayerIndex cast must stay below MaxPlayers
                // to index visible.
                if (IsActive((int)pindex))
                {
                    nudge = inh.GetMenuCursorNudge();
                    if (nudge.X != 0 || nudge.Y != 0)
                    {
                        current = GetPosition((int)pindex);
                        fx = nudge.X + current.X;
                        fy = nudge.Y + current.Y;
                        // The nudge is added to the last accepted position, so (100, 50) plus (3,
                        // -2) gives (103, 48); if the manager rejects that spot, the cursor stays
                        // put.
                        SetPosition((int)pindex, new Vector2(fx, fy));
                    }
                }
            }
        }
        public void UpdateLoop()
        {
            cman.Update();
        }
        public void UpdatePost()
        {
            //Handle what they're over
            cursorOverSnapshots.Take();
            int count;

            // Items that were left are unhighlit before newly entered ones are lit, so an item
            // that appears in both lists ends up highlighted.
            count = cursorOverSnapshots.CountNotOver();
            for (int i = 0; i < count; i++)
            {
                HandleCursorOver(cursorOverSnapshots.GetNotOver(i), false);
            }

            count = cursorOverSnapshots.CountNewOver();
            for (int i = 0; i < count; i++)
            {
                HandleCursorOver(cursorOverSnapshots.GetNewOver(i), true);
            }

            // The change sound plays at most once per frame, however many cursors entered new
            // items.
            if (SFXChange != null && cursorOverSnapshots.CountNewOver() > 0)
            {
                SFXChange.Play();
            }
        }

        private void HandleCursorOver(ICursorInteractive inter, bool value)
        {
            // Only CursorHandle items that have a Highlightable are affected; any other
            // interactive is ignored.
            CursorHandle ch = inter as CursorHandle;
            if (ch != null)
            {
                IHighlightable h = ch.Highlightable;
                if (h != null)
                {
                    h.Highlit = value;
                }
            }
        }

        /// <summary>
        /// Gets the position of a cursor, in world coordinates.
        /// </summary>
        public Vector2 GetPosition(int pindex)
        {
            return sprites[pindex].Position;
        }
        /// <summary>
        /// Sets the position of a cursor, in world coordinates.
        /// </summary>
        public void SetPosition(int index, Vector2 pos)
        {
            // The manager decides first, and the sprite moves only when TrySetCursorRectangle
            // returns true, so GetPosition returns the last accepted position.
            if (cman.TrySetCursorRectangle(index, MakeRectangleAroundPoint(pos)))
            {
                sprites[index].Position = pos;
            }
        }
        /// <summary>
        /// Moves a cursor to the center of a resizable rectangle. The offset of the rectangle
        /// itself and the offset parameter are taken into account.
        /// </summary>
        public void PositionToRect(int pindex, ResizableRect rect, Vector2 offset)
        {
            Vector2 pos = rect.Position;
            Vector2 dim = rect.Dimensions;
            Vector2 rOffset = rect.Offset;
            // The rect's position minus its own offset, plus half its size, gives its center:
            // position (100, 50), Offset (10, 0), Dimensions (40, 20) and offset (0, 0) give (110,
            // 60).
            SetPosition(pindex, new Vector2(
                pos.X - rOffset.X + offset.X + dim.X / 2,
                pos.Y - rOffset.Y + offset.Y + dim.Y / 2));
        }

        private Rectangle MakeRectangleAroundPoint(Vector2 pos)
        {
            // Builds a square with side 2*Radius around the point after truncating it toward zero:
            // Radius 8 and (100.7, 50.2) give Rectangle(92, 42, 16, 16).
            return new Rectangle(
                (int)pos.X - Radius, (int)pos.Y - Radius, 
                Radius * 2, Radius * 2);
        }

        public override void Draw()
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                if (visible[i])
                {
                    SpriteManager.DrawComponent(sprites[i]);
                }
            }
        }
    }
}
