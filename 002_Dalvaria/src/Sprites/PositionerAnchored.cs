/*
 * Remembers an anchoring rule (a point on the sprite, a point on a Focus sprite and an offset) and
 * applies it to any sprite on demand.
 */
using Microsoft.Xna.Framework;

namespace Dalvaria.Sprites
{
    public class PositionerAnchored
    {
        private IPositionable focus;
        public IPositionable Focus
        {
            set { focus = value; }
            get { return focus; }
        }

        private PositionablePoint focusAnchor = PositionablePoint.Center;
        public PositionablePoint FocusAnchor
        {
            set { focusAnchor = value; }
            get { return focusAnchor; }
        }

        private PositionablePoint anchor = PositionablePoint.Center;
        public PositionablePoint Anchor
        {
            set { anchor = value; }
            get { return anchor; }
        }

        private Vector2 off = Vector2.Zero;
        public Vector2 Offset
        {
            set { off = value; }
            get { return off; }
        }

        public void Set(PositionablePoint anchor, IPositionable focus, PositionablePoint focusAnchor, Vector2 offset)
        {
            Focus = focus;
            Anchor = anchor;
            FocusAnchor = focusAnchor;
            Offset = offset;
        }

        /// <summary>
        /// Recomputes from Focus's current point on every call, so calling it each frame keeps spr
        /// following Focus. Focus must be set first, because its screen point is read.
        /// </summary>
        public void Position(IPositionable spr)
        {
            PositionableHelper.Anchor(spr, anchor, Focus, FocusAnchor, Offset);
        }
    }
}
