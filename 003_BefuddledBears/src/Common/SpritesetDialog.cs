/*
 * A two-button dialog: a skinned background window holding a centred message, with one button
 * under each bottom corner. Each button has its own cursor handle that points back to the dialog
 * and records whether it is the affirmative choice, and showing or hiding the dialog switches
 * those handles on or off. Callers skin it, set TextDimensions and call RefreshSizing before
 * RefreshPosition, because every element is anchored to the background's current size.
 */
using Dalvaria.Cursor;
using Dalvaria.Sprites;
using Dalvaria.Utils;
using BefuddledBears.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using SpriteSheetRuntime;

namespace BefuddledBears.Common
{
    public class SpritesetDialog : DrawGroupBase
    {
        private ComponentString compText;
        private ComponentHighlight[] compButtons;
        private CursorHandleDialog[] chandles;
        private bool visible;
        public Vector2 TextDimensions = Vector2.Zero;
        public float Outset = 8;
        public float Inset = 8;
        private WindowBackground background;

        /// <summary>
        /// The getter reads only the first handle, while the setter writes to every handle, so both
        /// buttons always share one value.
        /// </summary>
        public int CursorUnique { get { return chandles[0].CursorUnique; }
            set { for(int b=0;b<chandles.Length; b++) { chandles[b].CursorUnique = value; } } }

        public SpriteFont Font { get { return compText.Font; } set { compText.Font = value; } }
        /// <summary>
        /// The getter reads the first button's sheet, and the setter assigns the same sheet to both
        /// buttons.
        /// </summary>
        public SpriteSheet ButtonSheet { get { return compButtons[0].Sheet; }
            set { foreach (ComponentHighlight comp in compButtons) { comp.Sheet = value; } } }
        /// <summary>
        /// The origin is re-snapped after each text change so that new text of a different width
        /// stays centred on its anchor.
        /// </summary>
        public string Message { get { return compText.String; } set { compText.String = value;
            compText.SnapOrigin(PositionablePoint.Center); } }
        /// <summary>
        /// Handles are switched along with the flag, so the buttons of a hidden dialog cannot take
        /// cursor input even though Draw also skips them.
        /// </summary>
        public bool Visible { get { return visible; } set { visible = value;
            for (int p = 0; p < chandles.Length; p++) { chandles[p].Active = value; }
        } }

        public SpritesetDialog(int order, GameComponentSprites sprm, CursorManager cman, int cursorOrder) :
            base(order, sprm)
        {
            compText = new ComponentString() { Color = Color.Black };
            compButtons = new ComponentHighlight[2];
            chandles = new CursorHandleDialog[2];
            for (int b = 0; b < 2; b++)
            {
                // Button b uses sheet frames 2b and 2b+1. Button 0 uses frames 0 and 1, and button
                // 1 uses frames 2 and 3.
                compButtons[b] = new ComponentHighlight() { NormalIndex = b * 2, HighlitIndex = b * 2 + 1 };
                // Only the second button, the one anchored at the bottom right, is marked
                // affirmative.
                chandles[b] = new CursorHandleDialog(cman) { CursorOrder = cursorOrder, Highlightable = compButtons[b],
                    Dialog = this, Affirmative = (b == 1)
                };
            }
            background = new WindowBackground();
        }

        public void Skin(SpriteSheet skin, int inset, bool centerTiled, bool edgeTiled, bool cornerTiled)
        {
            background.Skin(skin, inset, centerTiled, edgeTiled, cornerTiled);
        }

        public void RefreshSizing()
        {
            // The background takes the text size as it is. Inset only shifts the text sideways in
            // RefreshPosition.
            background.Dimensions = TextDimensions;
        }

        public void RefreshPosition(ResizableRect bounds)
        {
            // The window is raised by half of Outset plus the button height so that the window and
            // the button row are centred as one block. For example, with Outset 8 and 32-pixel
            // buttons it moves up by 20.
            background.Anchor(PositionablePoint.Center, bounds, PositionablePoint.Center,
                new Vector2(0, -(Outset + compButtons[0].Dimensions.Y)/2));
            compText.Anchor(PositionablePoint.Center, background, PositionablePoint.Center, new Vector2(Inset, 0));
            compButtons[0].Anchor(PositionablePoint.TopLeft, background, PositionablePoint.BottomLeft, new Vector2(0, Outset));
            compButtons[1].Anchor(PositionablePoint.TopRight, background, PositionablePoint.BottomRight, new Vector2(0, Outset));
            // Handles are wrapped after the buttons are anchored, so their hit areas follow the
            // new button positions.
            for(int b=0; b<2; b++) { chandles[b].WrapToPositionable(compButtons[b]); }
        }

        public override void Draw()
        {
            if (!visible) { return; }
            background.DrawBackground(SpriteManager);
            SpriteManager.DrawComponent(compText);
            for (int p = 0; p < compButtons.Length; p++) { SpriteManager.DrawComponent(compButtons[p]); }
        }
    }
    /// <summary>
    /// A cursor handle that carries its dialog and whether it is the affirmative button, so input
    /// code can tell which choice was made.
    /// </summary>
    public class CursorHandleDialog : CursorHandle
    {
        public SpritesetDialog Dialog;
        public bool Affirmative;
        public CursorHandleDialog(CursorManager cman) : base(cman) { }
    }
}
