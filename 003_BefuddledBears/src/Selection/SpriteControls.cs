/*
 * Shows one controls image pinned to the top-right corner of the 4:3 area and makes it a cursor
 * target. The constructor links a highlight component to an active cursor handle. LoadContent must
 * supply the sheet before the image is drawn, and Position anchors the image and then fits the
 * handle's area to it.
 */
using Dalvaria.Cursor;
using Dalvaria.Sprites;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;

namespace BefuddledBears.Selection {
    /// <summary>
    /// A sprite strata for the controls (location and sprites)
    /// </summary>
	public class SpriteControls : DrawGroupBase {
		public const int ParseID = 6;

		private ComponentHighlight comp;
		public CursorHandle Chandle;

		public SpriteControls(int order, GameComponentSprites gcs, int corder, CursorManager cman) : base(order, gcs) {
            comp = new ComponentHighlight() {
                NormalIndex = 0,
                HighlitIndex = 1
            };
            Chandle = new CursorHandle(cman) {
                Highlightable = comp,
                CursorOrder = corder,
                Active = true
            };
		}

		public void LoadContent(SceneCharSelect scene) {
			comp.Sheet = scene.Load<SpriteSheet>("Sheets\\Selection\\Controls");
		}

		public void Position(ResizableRect ibounds43) {
			PositionableHelper.Anchor(comp, PositionablePoint.TopRight, ibounds43, PositionablePoint.TopRight);
			Chandle.WrapToPositionable(comp);
		}

		public override void Draw() {
			SpriteManager.DrawComponent(comp);
		}
	}
}
