/*
 * Draws the player-selection panel. There is one frame per possible player, laid out in equal
 * columns along the bottom of the image area, each with a background, a join prompt, a character
 * portrait and three equipment slots. LoadContent assigns the shared sheets and textures, and
 * PositionSprites lays out every component and wraps the cursor handles to the slots. The Set
 * methods change per-player state that Draw reads. A slot glows when glows are enabled and it is
 * highlit or selected, and its handle is active only while its player is active and equipment
 * interaction is on.
 */
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Dalvaria.Sprites;
using Dalvaria.Cursor;
using Dalvaria.Utils;
using BefuddledBears.Common;

namespace BefuddledBears.Selection
{
    public class SpritesetPlayers : DrawGroupBase
    {
        /// <summary>
        /// Slots hang from the background's top-right corner, the first 8 pixels left and 8 down,
        /// and each next one 32 pixels lower. Slot 2 therefore sits at (-8, 72).
        /// </summary>
        private static Vector2 ItemOffset = new Vector2(-8, 8);
        private static Vector2 ItemIncr = new Vector2(0, 32);
        private const float BGWidth = 180;
        /// <summary>
        /// The background's top edge sits 128 pixels above the bottom of the imageable bounds.
        /// </summary>
        private const float BGYOffset = -128;

        #region Instance Fields

        private bool eqCInteractive;
        private SpritesetPlayerFrame[] players;

        /// <summary>
        /// This property is write-only. It stores the flag and then recomputes the handle activity
        /// of every player.
        /// </summary>
        public bool EquipmentCursorInteractive
        {
            set
            {
                for (int p = 0; p < players.Length; p++)
                {
                    eqCInteractive = value;
                    RefreshEquipmentCursorInteractivity(p);
                }
            }
        }
        #endregion

        public SpritesetPlayers(int order, GameComponentSprites gcs, CursorManager cman, int cursorDepth, GCBBPlayers gcp) : base(order, gcs)
        {
            // Frames are built for every possible player, not just the active ones, so the columns
            // never move when players join.
            players = new SpritesetPlayerFrame[gcp.MaxPlayers];
            for (int p = 0; p < players.Length; p++)
            {
                players[p] = new SpritesetPlayerFrame(p, cursorDepth, cman);
            }
        }

        #region Manager Lifecycle

        public void LoadContent(SceneBBBase scene)
        {
            SpriteSheet bgSheet = scene.Load<SpriteSheet>("Sheets\\Selection\\PlayerBG");
            SpriteSheet itemSheet = scene.Load<SpriteSheet>("Sheets\\Icons\\Misc", true);
            Texture2D frozenTex = scene.Load<Texture2D>("Textures\\Selection\\slotlock");
            Texture2D glowTex = scene.Load<Texture2D>("Textures\\HUD\\activeitem", true);
            for (int p = 0; p < players.Length; p++)
            {
                SpritesetPlayerFrame player = players[p];
                player.CompBG.Sheet = bgSheet;
                player.CompJoin.Sheet = bgSheet;
                for (int e = 0; e < player.Equipment.Length; e++)
                {
                    SpritesetPlayerEquipment equipment = player.Equipment[e];
                    equipment.CompFrozen.Texture = frozenTex;
                    equipment.CompGlow.Texture = glowTex;
                    equipment.CompItem.Sheet = itemSheet;
                }
            }
        }

        public void PositionSprites(ResizableRect imageableBounds, float screenHeight)
        {
            // For example, bounds at y 0 with height 600 give a top edge of 472, and the frame
            // height screenHeight minus 472 runs the background down to the screen bottom.
            float bgYLevel = imageableBounds.Position.Y + imageableBounds.Dimensions.Y + BGYOffset;
            ResizableRect destBounds = new ResizableRect(
                new Vector2(0, 0), new Vector2(BGWidth, screenHeight - bgYLevel));
            // Each player gets an equal column, and offsetX centres the 180-wide background in it.
            // Width 800 with four players gives 200-pixel columns and offsetX = 10 + X, so player
            // 1 starts at 210 + X.
            float allBGWidth = imageableBounds.Dimensions.X / players.Length;
            float offsetX = allBGWidth / 2 - (BGWidth/2) + imageableBounds.Position.X;
            for (int p = 0; p < players.Length; p++)
            {
                destBounds.Position = new Vector2(allBGWidth * p + offsetX, bgYLevel);
                SpritesetPlayerFrame frame = players[p];
                // The background is anchored first because the portrait and the slots anchor to
                // it. Within each slot, the glow, the lock and the handle likewise follow the
                // item.
                frame.CompBG.Anchor(PositionablePoint.TopCenter, destBounds, PositionablePoint.TopCenter);
                frame.CompAvy.Anchor(PositionablePoint.TopLeft, frame.CompBG, PositionablePoint.TopLeft, new Vector2(4, 4));
                frame.CompJoin.Anchor(
                    PositionablePoint.TopCenter, destBounds, PositionablePoint.TopCenter, new Vector2(0, 16));
                for (int e = 0; e < frame.Equipment.Length; e++)
                {
                    SpritesetPlayerEquipment equipment = frame.Equipment[e];
                    equipment.CompItem.Anchor(
                        PositionablePoint.TopCenter, frame.CompBG, PositionablePoint.TopRight, ItemOffset + ItemIncr * e);
                    equipment.CompGlow.Anchor(PositionablePoint.Center, equipment.CompItem, PositionablePoint.Center);
                    // The lock icon is centred on the item's bottom-right corner.
                    equipment.CompFrozen.Anchor(PositionablePoint.Center, equipment.CompItem, PositionablePoint.BottomRight);
                    equipment.Chandle.WrapToPositionable(equipment.CompItem);
                }
            }
        }
        #endregion

        #region Selection state

        public void SetPlayerActive(PlayerIndex pindex, bool active)
        {
            // The PlayerIndex enum value is used directly as the array index. XNA numbers it from
            // 0 for player one.
            int p = (int)pindex;
            players[p].PlayerActive = active;
            // Refreshing here makes the slot handles follow the player's active state at once.
            RefreshEquipmentCursorInteractivity(p);
        }

        public void SetPlayerCanJoin(PlayerIndex pindex, bool canJoin)
        {
            players[(int)pindex].CanJoin = canJoin;
        }

        public void SetCharacterVisible(PlayerIndex pindex, bool visible)
        {
            players[(int)pindex].ShowAvy = visible;
        }

        public void SetCharacterTexture(PlayerIndex pindex, Texture2D tex)
        {
            players[(int)pindex].CompAvy.Texture = tex;
        }

        public void SetEquipmentGlows(bool vis)
        {
            for (int p = 0; p < players.Length; p++)
            {
                for (int i = 0; i < players[p].Equipment.Length; i++)
                {
                    SpritesetPlayerEquipment item = players[p].Equipment[i];
                    item.ShowGlows = vis;
                    // Glowing is cached rather than computed when read, so each change must be
                    // followed by RefreshGlow.
                    item.RefreshGlow();
                }
            }
        }

        public void SetEquipmentSelectedSlot(PlayerIndex pindex, int slot)
        {
            // The loop declares p alongside i. Exactly one slot is selected when the slot number
            // is in range, and none otherwise.
            for (int p = (int)pindex, i = 0; i < players[p].Equipment.Length; i++)
            {
                SpritesetPlayerEquipment item = players[p].Equipment[i];
                item.SelectedSlot = (slot == i);
                item.RefreshGlow();
            }
        }

        public void SetEquipmentFrozen(PlayerIndex pindex, int slot, bool frozen)
        {
            // Frozen only controls whether the lock is drawn. It does not change the slot's
            // handle.
            players[(int)pindex].Equipment[slot].Frozen = frozen;
        }

        public void SetEquipment(PlayerIndex pindex, int slot, string frame)
        {
            players[(int)pindex].Equipment[slot].SetFrame(frame);
        }
        #endregion

        #region Responses

        public Vector2 CursorPoint(int pindex)
        {
            // The cursor point is the top centre of the player's background.
            Vector2 bgPos = players[pindex].CompBG.Position;
            Vector2 bgDim = players[pindex].CompBG.Dimensions;
            return new Vector2(bgPos.X + bgDim.X / 2, bgPos.Y);
        }

        #endregion

        #region IDrawable

        public override void Draw()
        {
            // Figure dimensions.
            int pcount = players.Length;
            // The slot count is read from player 0, since every frame is built with the same three
            // slots.
            int ecount = players[0].Equipment.Length;

            // Draw bgs.
            for (int p = 0; p < pcount; p++) { SpriteManager.DrawComponent(players[p].CompBG); }
            for (int p = 0; p < pcount; p++)
            { if (!players[p].PlayerActive && players[p].CanJoin) { SpriteManager.DrawComponent(players[p].CompJoin); } }

            // Draw people.
            for(int p=0; p<pcount; p++)
            { if (players[p].PlayerActive && players[p].ShowAvy) { SpriteManager.DrawComponent(players[p].CompAvy); } }

            // Draw glows.
            for (int p = 0; p < pcount; p++)
            { if (players[p].PlayerActive) { for (int e = 0; e < ecount; e++)
            { if (players[p].Equipment[e].Glowing) { SpriteManager.DrawComponent(players[p].Equipment[e].CompGlow); }}}}

            // Draw equipment.
            for (int p = 0; p < pcount; p++)
            { if (players[p].PlayerActive) { for (int e = 0; e < ecount; e++)
            { SpriteManager.DrawComponent(players[p].Equipment[e].CompItem); }}}

            // Draw locks.
            for (int p = 0; p < pcount; p++)
            { if (players[p].PlayerActive) { for (int e = 0; e < ecount; e++)
            { if (players[p].Equipment[e].Frozen) { SpriteManager.DrawComponent(players[p].Equipment[e].CompFrozen); }}}}
        }
        #endregion

        #region Utilities

        private void RefreshEquipmentCursorInteractivity(int p)
        {
            for (int e = 0; e < players[p].Equipment.Length; e++)
            {
                // A slot takes cursor input only when both the panel-wide flag and its player's
                // active flag are set.
                players[p].Equipment[e].Chandle.Active = eqCInteractive && players[p].PlayerActive;
            }
        }
        #endregion
    }

    class SpritesetPlayerFrame
    {
        public PlayerIndex PlayerIndex;
        public ComponentSheetManual CompBG;
        public ComponentTexture CompAvy;
        public ComponentSheetManual CompJoin;
        public SpritesetPlayerEquipment[] Equipment;
        public bool ShowAvy;
        public bool PlayerActive;
        public bool CanJoin;

        public SpritesetPlayerFrame(int pindex,int cursorDepth, CursorManager cman)
        {
            PlayerIndex = (PlayerIndex)pindex;
            // Each player's background uses the sheet frame that matches their index.
            CompBG = new ComponentSheetManual() { FrameIndex = pindex};
            CompAvy = new ComponentTexture();
            CompJoin = new ComponentSheetManual() { FrameName = "join" };
            PlayerActive = false;
            ShowAvy = false;
            CanJoin = true;
            Equipment = new SpritesetPlayerEquipment[3];
            for (int e = 0; e < Equipment.Length; e++)
            {
                Equipment[e] = new SpritesetPlayerEquipment(pindex, e, cursorDepth, cman);
            }
        }
    }

    class SpritesetPlayerEquipment : IHighlightable
    {
        bool highlit;
        public ComponentSheetManual CompItem;
        public ComponentTexture CompGlow;
        public ComponentTexture CompFrozen;
        public bool ShowGlows;
        public bool SelectedSlot;
        public bool Frozen;
        public bool Glowing { get; private set; }
        public CursorHandle Chandle;

        public SpritesetPlayerEquipment(int pindex, int eindex, int cursorDepth, CursorManager cman)
        {
            CompGlow = new ComponentTexture();
            CompItem = new ComponentSheetManual() { FrameName = "empty" };
            CompFrozen = new ComponentTexture();
            // CursorUnique is set to the player index, and CursorOrder rises by slot: slot 0 is
            // cursorDepth + 1 and slot 2 is cursorDepth + 3.
            Chandle = new CursorHandleEquipment(cman, (PlayerIndex)pindex, eindex)
            { Highlightable = this, CursorUnique = pindex, CursorOrder = cursorDepth + 1 + eindex };
            Glowing = false;
            Frozen = false;
            ShowGlows = false;
            SelectedSlot = false;
            highlit = false;
            // Slot 0 starts as the selected slot, which overrides the false set above.
            SelectedSlot = (eindex == 0);
        }

        internal void SetFrame(string frame)
        {
            CompItem.FrameName = frame;
        }

        #region IHighlightable

        /// <summary>
        /// Setting the highlight recomputes the glow at once, so cursor hover changes show on the
        /// next draw.
        /// </summary>
        public bool Highlit { get { return highlit; } set { highlit = value; RefreshGlow(); } }

        #endregion

        internal void RefreshGlow()
        {
            // For example, a highlit slot does not glow while ShowGlows is off, and the selected
            // slot glows even without a highlight once ShowGlows is on.
            Glowing = (highlit || SelectedSlot) && ShowGlows;
        }
    }

    /// <summary>
    /// A cursor handle that records its player and slot, so response code can tell which equipment
    /// slot was picked.
    /// </summary>
    public class CursorHandleEquipment : CursorHandle
    {
        public readonly PlayerIndex PlayerIndex;
        public readonly int Slot;

        public CursorHandleEquipment(CursorManager cman, PlayerIndex pindex, int slot) : base(cman)
        {
            PlayerIndex = pindex;
            Slot = slot;
        }
    }
}
