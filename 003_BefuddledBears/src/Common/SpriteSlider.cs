/*
 * Lays out and draws a horizontal slider. Left and right arrows are anchored to the ends of its
 * bounds, a row of evenly spaced slot sprites sits between them, and a tracker sprite is centered
 * on the chosen slot. Place works out all layout from position, size and sheet, but only once a
 * sheet is set, so setting Sheet, Position or Dimensions re-runs it. FigureSlots picks the slot
 * frames and resets the choice to slot 0, and the nudge and seek methods move the choice and
 * re-anchor the tracker. Three cursor handles, one per arrow and one spanning the slots, carry the
 * slider and an action type for cursor handling.
 */
using System;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Dalvaria.Sprites;
using Dalvaria.Cursor;

namespace BefuddledBears.Common {
  public class SpriteSlider : IResizable, IPositionable {
    #region Constants
    /// <summary>
    /// Slot frames are the sheet indices SlotFrameStart through SlotFrameStart + SlotFrameNum - 1,
    /// that is 6 to 10.
    /// </summary>
    private const int SlotFrameStart = 6;
    private const int SlotFrameNum = 5;
    #endregion

    #region Fields
    private Vector2 dim = Vector2.Zero;
    /// <summary>
    /// Top Left Corner
    /// </summary>
    private Vector2 pos = Vector2.Zero;

    /// <summary>
    /// Cursor offset vector in screen pixels
    /// </summary>
    private Vector2 cOffset = Vector2.Zero;
    public float SlotPadding = 16f;

    private ComponentHighlight compLeft;
    private ComponentHighlight compRight;
    private ComponentHighlight compTracker;

    private CHandleSpriteSlider chandleLeft;
    private CHandleSpriteSlider chandleRight;
    private CHandleSpriteSlider chandleSlots;

    /// <summary>
    /// Screen point SlotPadding to the right of the left arrow; slot i sits at slotsStart + (i + 1)
    /// * slotSpacing.
    /// </summary>
    private Vector2 slotsStart;
    private float slotSpacing;

    /// <summary>
    /// Sheet frame for each slot. Its length is the constructor's maxSpots, and FigureSlots writes
    /// num entries, so num must not exceed it.
    /// </summary>
    private int[] slotFrames;
    private int numSlots;
    #endregion

    #region Accessors
    private SpriteSheet sheet;

    public Vector2 Dimensions {
      get { return dim; }
      set { Place(pos, value); }
    }
    public Vector2 Position {
      get { return pos; }
      set { Place(value, dim); }
    }

    /// <summary>
    /// The slider supports no origin or scaling: these always report zero and one, and setting
    /// either throws.
    /// </summary>
    public Vector2 Origin {
      get { return Vector2.Zero; }
      set { throw new NotSupportedException(); }
    }
    public float Scale {
      get { return 1; }
      set { throw new NotSupportedException(); }
    }
    
    /// <summary>
    /// Sheet should contain the Left arrow at indices 0-1, the Right arrow at 2-3,
    /// the tracker at 4-5 and the slot frames starting at index 6.
    /// </summary>
    public SpriteSheet Sheet {
      get { return sheet; }
      set {
        compLeft.Sheet = value;
        compRight.Sheet = value;
        compTracker.Sheet = value;
        sheet = value;
        // Re-position all the positionables in the slider
        Place(pos, dim);
      }
    }
    public int ChosenSlot {
      get { return chosen; }
    }

    /// <summary>
    /// Enables or disables the cursor
    /// </summary>
    public bool CursorInteractive {
      get { return cActive; }
      set {
        cActive = value;
        chandleLeft.Active = value;
        chandleRight.Active = value;
        chandleSlots.Active = value;
      }
    }
    /// <summary>
    /// Global offset for all cursor handles in slider.
    /// </summary>
    public Vector2 CursorOffset {
      get { return cOffset; }
      set {
        cOffset = value;
        chandleLeft.Offset = value;
        chandleRight.Offset = value;
        chandleSlots.Offset = value;
      }
    }

    private int chosen;
    private bool cActive;
    #endregion

    public SpriteSlider(int maxSpots, int corder, CursorManager cman) {
      compLeft = new ComponentHighlight { NormalIndex = 0, HighlitIndex = 1 };
      compRight = new ComponentHighlight { NormalIndex = 2, HighlitIndex = 3 };
      compTracker = new ComponentHighlight { NormalIndex = 4, HighlitIndex = 5 };

      chandleLeft = new CHandleSpriteSlider(cman) {
        CursorOrder = corder,
        Highlightable = compLeft,
        Type = CHandleSpriteSliderType.NudgeLeft,
        Slider = this
      };
      chandleRight = new CHandleSpriteSlider(cman) {
        CursorOrder = corder,
        Highlightable = compRight,
        Type = CHandleSpriteSliderType.NudgeRight,
        Slider = this
      };
      chandleSlots = new CHandleSpriteSlider(cman) {
        CursorOrder = corder,
        Highlightable = compTracker,
        Type = CHandleSpriteSliderType.SeekCursor,
        Slider = this
      };

      slotFrames = new int[maxSpots];

      // Handles start inactive until CursorInteractive switches all three on together.
      chandleLeft.Active = chandleRight.Active = chandleSlots.Active = false;
    }

    /// <summary>
    /// Neighbouring slots never share a frame. After the first pick, each draw covers only four
    /// values and skips over the previous one: with prev 2, a draw of 0 or 1 stays, 2 becomes 3 and
    /// 3 becomes 4. With num 0, ForceChosenSlot rejects slot 0 and chosen keeps its old value.
    /// </summary>
    public void FigureSlots(int num, Random rand) {
      numSlots = num;

      int cur = rand.Next(SlotFrameNum);
      for (int i = 0; i < num; i++) {
        int prev = cur;
        slotFrames[i] = cur + SlotFrameStart;
        cur = rand.Next(SlotFrameNum - 1);
        if (cur >= prev) cur++;
      }
      
      FigureSlotSpacing();
      ForceChosenSlot(0);
    }

    /// <summary>
    /// Splits the slots handle's width into numSlots + 1 gaps, leaving a gap at each end: 300
    /// pixels and 5 slots give a spacing of 50. The width is set in Place, which calls this again.
    /// With no slots, the old spacing stays.
    /// </summary>
    private void FigureSlotSpacing() {
      if (numSlots > 0) {
        float len = chandleSlots.Dimensions.X;
        slotSpacing = len / (numSlots + 1);
      }
    }

    #region Positioning
    public void Place(Vector2 pos, Vector2 dim) {
      this.pos = pos;
      this.dim = dim;

      if (sheet != null) {
        // The arrows are anchored first because slotsStart and the slots handle's width both read
        // their edges.
        compLeft.Anchor(PositionablePoint.Left, this, PositionablePoint.Left);
        compRight.Anchor(PositionablePoint.Right, this, PositionablePoint.Right);

        slotsStart = compLeft.ScreenPoint(PositionablePoint.Right) + new Vector2(SlotPadding, 0);

        chandleLeft.WrapToPositionable(compLeft);
        chandleRight.WrapToPositionable(compRight);

        chandleSlots.Position = new Vector2(slotsStart.X, pos.Y);
        // The slots handle runs from slotsStart to SlotPadding short of the right arrow, at the
        // slider's full height.
        chandleSlots.Dimensions = new Vector2(compRight.ScreenPoint(PositionablePoint.Left).X - slotsStart.X - SlotPadding, dim.Y);

        FigureSlotSpacing();
        RefreshTracker();
      }
    }
    #endregion

    private void RefreshTracker() {
      compTracker.Anchor(PositionablePoint.Center, slotsStart + new Vector2((chosen + 1) * slotSpacing, 0));
    }

    #region Functionality
    /// <summary>
    /// Manually sets the chosen slot to the specified value.
    /// Must be in the range [0, slots)
    /// </summary>
    public bool ForceChosenSlot(int slot) {
      // An out-of-range slot leaves chosen and the tracker unchanged and returns false, so nudging
      // past either end does nothing. With no slots, every value is out of range.
      if (slot >= 0 && slot < numSlots) {
        chosen = slot;
        RefreshTracker();
        return true;
      }
      return false;
    }
    public bool NudgeChosenLeft() {
      return ForceChosenSlot(chosen - 1);
    }
    public bool NudgeChosenRight() {
      return ForceChosenSlot(chosen + 1);
    }
    /// <summary>
    /// Seeks the nearest slot to cursorX
    /// </summary>
    public bool SeekCursorChosen(float cursorX) {
      // Shifting by half a spacing puts the floor's boundaries at the midpoints between slots.
      // With spacing 50, a cursor 120 pixels right of the handle's left edge gives 95 / 50 = 1.9,
      // floor 1: the slot at 100 rather than the one at 150. The clamp maps points past either end
      // to the first or last slot.
      float local = cursorX - chandleSlots.Rectangle.X - slotSpacing / 2;
      int slot = (int)MathHelper.Clamp((float)Math.Floor(local / slotSpacing), 0, numSlots - 1);
      return ForceChosenSlot(slot);
    } 
    #endregion

    #region Draw
    public void Draw(GameComponentSprites gcs) {
      gcs.DrawComponent(compLeft);
      gcs.DrawComponent(compRight);

      if (numSlots > 0) {
        gcs.DrawComponent(compTracker);

        Vector2 drawLoc = slotsStart;
        // The first slot frame's size sets the origin for every slot, so each is centered on its
        // point as long as the slot frames share one size.
        Rectangle sRect = sheet.SourceRectangle(SlotFrameStart);
        Vector2 origin = new Vector2(sRect.Width / 2, sRect.Height / 2);
        Color color = Color.White;
        float rot = 0.0f;
        float scale = 1.0f;

        for (int i = 0; i < numSlots; i++) {
          // The location advances before drawing, so slot 0 lands one spacing right of slotsStart,
          // matching RefreshTracker.
          drawLoc.X += slotSpacing;

          sRect = sheet.SourceRectangle(slotFrames[i]);

          gcs.DrawVectorTexture(
            sheet.Texture,
            ref drawLoc,
            ref sRect,
            ref color,
            rot,
            ref origin,
            scale);
        }
      }
    }
    #endregion
  }

  /// <summary>
  /// Tags a cursor handle with the action it stands for and the slider it belongs to; the slider
  /// sets both when it builds its three handles.
  /// </summary>
  class CHandleSpriteSlider : CursorHandle {
    public CHandleSpriteSliderType Type;
    public SpriteSlider Slider;

    public CHandleSpriteSlider(CursorManager cman)
      : base(cman) {
    }
  }
}
