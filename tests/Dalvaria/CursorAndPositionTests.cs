/*
 * Runs one scenario checking two things. The cursor manager must report the highest-ordered active
 * handle under a cursor. The top snapshot taker must tell, between takes, which handles a cursor
 * newly reached or left.
 */
using System.Collections.Generic;
using Dalvaria.Cursor;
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
            // The cursor at (60,60) lies inside both low (0–100) and high (50–150), and high is
            // expected because its CursorOrder 5 beats 1.
            Assert.Same(high, cman.GetCursorOverTop(0));
            Assert.True(taker.Take());
            Assert.Equal(1, taker.CountNewOver());

            cman.TrySetCursorRectangle(0, new Rectangle(5, 5, 1, 1));
            cman.Update();
            Assert.Same(low, cman.GetCursorOverTop(0));
            Assert.True(taker.Take());
            Assert.Same(low, taker.GetNewOver(0));
            Assert.Same(high, taker.GetNotOver(0));
            // With no Update since the last Take, nothing has changed, so Take is expected to
            // report false.
            Assert.False(taker.Take());

            high.Active = false;
            low.CursorOrder = 0;
            cman.Update();
            // Once high is inactive, only low is expected, even with a filter that accepts every
            // handle. onlySecond is active and covers (5,5), yet it is again expected to be left
            // out for cursor 0.
            Assert.Equal(new List<ICursorInteractive> { low }, cman.GetCursorOverAll(0, h => true));
            // Cursor 1 was never activated, so no handle is expected under it.
            Assert.Null(cman.GetCursorOverTop(1));
        }
    }
}
