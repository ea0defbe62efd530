using System.Collections.Generic;
using Dalvaria.Cursor;
using Dalvaria.Sprites;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests.Dalvaria
{
    public class CursorAndPositionTests
    {
        [Fact]
        public void CursorReportsTopHandleAndSnapshotsTellWhatChanged()
        {
            var cman = new CursorManager(2) { Bounds = new Rectangle(0, 0, 1280, 720) };
            var low = new CursorHandle(cman) { Rectangle = new Rectangle(0, 0, 100, 100), CursorOrder = 1, Active = true };
            var high = new CursorHandle(cman) { Rectangle = new Rectangle(50, 50, 100, 100), CursorOrder = 5, Active = true };
            var onlySecond = new CursorHandle(cman) { Rectangle = new Rectangle(0, 0, 10, 10), CursorOrder = 9, CursorUnique = 1, Active = true };
            var taker = new CursorSnapshotTakerTop(cman);

            cman.SetCursorActive(0, true);
            cman.TrySetCursorRectangle(0, new Rectangle(60, 60, 1, 1));
            cman.Update();
            Assert.Same(high, cman.GetCursorOverTop(0));
            Assert.True(taker.Take());
            Assert.Equal(1, taker.CountNewOver());

            cman.TrySetCursorRectangle(0, new Rectangle(5, 5, 1, 1));
            cman.Update();
            Assert.Same(low, cman.GetCursorOverTop(0));
            Assert.True(taker.Take());
            Assert.Same(low, taker.GetNewOver(0));
            Assert.Same(high, taker.GetNotOver(0));
            Assert.False(taker.Take());

            high.Active = false;
            low.CursorOrder = 0;
            cman.Update();
            Assert.Equal(new List<ICursorInteractive> { low }, cman.GetCursorOverAll(0, h => true));
            Assert.Null(cman.GetCursorOverTop(1));
        }

        [Fact]
        public void AnchorsPlacePointsOnPoints()
        {
            bool saved = PositionableHelper.PositiveYIsUp;
            PositionableHelper.PositiveYIsUp = false;
            try
            {
                var frame = new ResizableRect(100, 100, 50, 40);
                var box = new ResizableRect(0, 0, 10, 20);

                box.Anchor(PositionablePoint.TopLeft, frame, PositionablePoint.BottomRight);
                Assert.Equal(new Vector2(150, 140), box.Position);

                box.Scale = 2f;
                box.SnapOrigin(PositionablePoint.Center);
                Assert.Equal(new Vector2(5, 10), box.Origin);
                box.Anchor(PositionablePoint.TopMiddle, frame, PositionablePoint.Bottom, new Vector2(0, 4));
                Assert.Equal(new Vector2(125, 144), box.ScreenPoint(PositionablePoint.TopCenter));
                Assert.Equal(new Rectangle(115, 144, 20, 40), PositionableHelper.ScreenRectangle(box));

                box.Anchor(PositionablePoint.RightBottom, new Vector2(0, 0));
                Assert.Equal(new Vector2(-20, -40), PositionableHelper.ScreenPosition(box));
            }
            finally
            {
                PositionableHelper.PositiveYIsUp = saved;
            }
        }
    }
}
