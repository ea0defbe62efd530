/*
 * Static helpers that place IPositionable sprites by named points. A sprite's on-screen corner is
 * Position minus Origin times Scale, and its size is Dimensions times Scale. GetAnchorOffset turns
 * a PositionablePoint into an offset within a size. The Anchor overloads use it to move a sprite
 * so that one of its points lands on a target taken from the screen, another sprite or a plain
 * vector. PositiveYIsUp decides whether top points lie at the larger or the smaller Y.
 */
using Microsoft.Xna.Framework;

namespace Dalvaria.Sprites
{
    public static class PositionableHelper
    {
        /// <summary>
        /// When true, top points are offset by the full height; when false, bottom points are, as
        /// with downward screen Y.
        /// </summary>
        public static bool PositiveYIsUp = true;

        #region Positionable points calculations
        public static bool IsTop(PositionablePoint a)
        {
            // The point checks use the enum's integer values: top points are those up to TopRight,
            // and bottom points are those from BottomLeft on.
            return a <= PositionablePoint.TopRight;
        }

        public static bool IsBottom(PositionablePoint a)
        {
            return a >= PositionablePoint.BottomLeft;
        }

        public static bool IsVerticalMiddle(PositionablePoint a)
        {
            return !IsTop(a) && !IsBottom(a);
        }

        public static bool IsRight(PositionablePoint a)
        {
            // Right points are values two more than a multiple of three, and left points are
            // values divisible by three, which fits three points per row.
            return ((int)a - 2) % 3 == 0;
        }

        public static bool IsLeft(PositionablePoint a)
        {
            return (int)a % 3 == 0;
        }

        public static bool IsHorizontalMiddle(PositionablePoint a)
        {
            return !IsRight(a) && !IsLeft(a);
        }

        public static bool IsCompassDirection(PositionablePoint a)
        {
            // True for odd values other than Center.
            return (int)a % 2 != 0 && a != PositionablePoint.Center;
        }
        #endregion

        #region Rectangles
        /// <summary>
        /// Uses Position and unscaled Dimensions only, ignoring Origin and Scale, with each value
        /// truncated toward zero.
        /// </summary>
        public static Rectangle NominalRectangle(IPositionable sprite)
        {
            Vector2 pos = sprite.Position;
            Vector2 dim = sprite.Dimensions;
            return new Rectangle((int)pos.X, (int)pos.Y, (int)dim.X, (int)dim.Y);
        }

        /// <summary>
        /// Uses the scaled, origin-adjusted corner and size, so it matches what ScreenPoint
        /// measures.
        /// </summary>
        public static Rectangle ScreenRectangle(IPositionable sprite)
        {
            Vector2 pos = ScreenPosition(sprite);
            Vector2 dim = ScreenDimensions(sprite);
            return new Rectangle((int)pos.X, (int)pos.Y, (int)dim.X, (int)dim.Y);
        }
        #endregion

        #region Position, Dimensions
        public static void ScreenPosition(IPositionable sprite, out Vector2 vec)
        {
            Vector2 pos = sprite.Position;
            Vector2 orig = sprite.Origin;
            float scale = sprite.Scale;
            // With Position (10,10), Origin (5,5) and Scale 2, this gives (0,0).
            vec = new Vector2(pos.X - orig.X * scale, pos.Y - orig.Y * scale);
        }

        public static Vector2 ScreenPosition(IPositionable sprite)
        {
            Vector2 vec;
            ScreenPosition(sprite, out vec);
            return vec;
        }

        public static void ScreenDimensions(IPositionable sprite, out Vector2 vec)
        {
            Vector2 dim = sprite.Dimensions;
            float scale = sprite.Scale;
            vec = new Vector2(dim.X * scale, dim.Y * scale);
        }

        public static Vector2 ScreenDimensions(this IPositionable sprite)
        {
            Vector2 vec;
            ScreenDimensions(sprite, out vec);
            return vec;
        }

        /// <summary>
        /// Gets a point offset about the position of the sprite.
        /// </summary>
        public static void ScreenPoint(IPositionable sprite, PositionablePoint point, out Vector2 vec)
        {
            // Adds the point's offset within the scaled size to the scaled corner.
            Vector2 dim, pos;
            ScreenPosition(sprite, out pos);
            ScreenDimensions(sprite, out dim);
            Vector2 off;
            GetAnchorOffset(point, dim, out off);
            vec = new Vector2(pos.X + off.X, pos.Y + off.Y);
        }

        public static Vector2 ScreenPoint(this IPositionable sprite, PositionablePoint point)
        {
            Vector2 vec;
            ScreenPoint(sprite, point, out vec);
            return vec;
        }
        #endregion

        // more setting the point (offset)
        #region Anchor
        public static void Anchor(this IPositionable spr, PositionablePoint point, Vector2 off)
        {
            Vector2 screen = ScreenPoint(spr, point);
            Vector2 pos = spr.Position;
            // The difference screen minus pos does not depend on Position, so setting Position to
            // off minus that difference puts the chosen point exactly at off. For example, take a
            // 10 by 10 sprite at (0,0) with no origin and scale 1: Center gives screen (5,5), and
            // with off (100,100) Position becomes (95,95).
            spr.Position = new Vector2(-(screen.X - pos.X) + off.X, -(screen.Y - pos.Y) + off.Y);
        }

        public static void Anchor(IPositionable spr, PositionablePoint point, IScreen screen, PositionablePoint relPoint)
        {
            Anchor(spr, point, screen, relPoint, Vector2.Zero);
        }

        public static void Anchor(IPositionable spr, PositionablePoint point, IScreen screen, PositionablePoint relPoint, Vector2 off)
        {
            Vector2 screen_point;
            // The screen's point is measured from (0,0), since only the screen's dimensions are
            // used.
            GetAnchorOffset(relPoint, screen.SpriteScreenDimensions, out screen_point);
            PositionableHelper.Anchor(spr, point, new Vector2(off.X + screen_point.X, off.Y + screen_point.Y));
        }

        public static void Anchor(this IPositionable spr, PositionablePoint point, IPositionable relSprite, PositionablePoint relPoint)
        {
            Anchor(spr, point, relSprite, relPoint, Vector2.Zero);
        }

        public static void Anchor(this IPositionable spr, PositionablePoint point, IPositionable relSprite, PositionablePoint relPoint, Vector2 off)
        {
            // Reads relSprite's current point, so the result goes stale if relSprite moves later.
            Vector2 sprite_point = ScreenPoint(relSprite, relPoint);
            PositionableHelper.Anchor(spr, point, new Vector2(off.X + sprite_point.X, off.Y + sprite_point.Y));
        }

        /// <summary>
        /// Given a position point and dimensions of the parent, get 
        /// the offset vector.
        /// </summary>
        /// <param name="p">A vector that displaces the parent's position by the correct amount to grab the point.</param>
        private static void GetAnchorOffset(PositionablePoint point, Vector2 dim, out Vector2 p)
        {
            p = Vector2.Zero;
            // With dimensions (100,40), Center gives (50,20). TopRight gives (100,40) when
            // PositiveYIsUp is true and (100,0) when it is false.
            if (PositiveYIsUp ? IsTop(point) : IsBottom(point)) p.Y += dim.Y;
            else if (IsVerticalMiddle(point)) p.Y += dim.Y / 2.0f;
            if (IsRight(point)) p.X += dim.X;
            else if (IsHorizontalMiddle(point)) p.X += dim.X / 2.0f;
        }

        public static void CenterOrigin(IPositionable spr)
        {
            SnapOrigin(spr, PositionablePoint.Center);
        }

        /// <summary>
        /// Origin is set from unscaled Dimensions, which suits ScreenPosition multiplying Origin by
        /// Scale.
        /// </summary>
        public static void SnapOrigin(this IPositionable spr, PositionablePoint p)
        {
            Vector2 off;
            GetAnchorOffset(p, spr.Dimensions, out off);
            spr.Origin = off;
        }
        #endregion

        /// <summary>
        /// Only the four corner points can be returned.
        /// </summary>
        public static PositionablePoint MakePoint(bool top, bool left)
        {
            if (top)
            {
                if (left) return PositionablePoint.TopLeft;
                else return PositionablePoint.TopRight;
            }
            else
            {
                if (left) return PositionablePoint.BottomLeft;
                else return PositionablePoint.BottomRight;
            }
        }

        public static Vector2 ReflectVector(Vector2 vector, bool reflectX, bool reflectY)
        {
            return new Vector2(reflectX ? -vector.X : vector.X, reflectY ? -vector.Y : vector.Y);
        }
    }
}
