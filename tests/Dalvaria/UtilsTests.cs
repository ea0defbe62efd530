/*
 * Exercises small utility types through their public members: a weighted random picker, ranges
 * over ints and floats, a set that drops duplicates, and a time gradient that either ends or
 * loops. Each fact builds one instance, drives it with fixed inputs or a seeded Random, and
 * asserts the results.
 */
using System;
using System.Linq;
using Dalvaria.Utils;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests.Dalvaria
{
    public class UtilsTests
    {
        /// <summary>
        /// Puts the span in the elapsed part of GameTime with a zero total, so each Update call
        /// advances a gradient by exactly s seconds.
        /// </summary>
        private static GameTime Seconds(double s) { return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(s)); }

        [Fact]
        public void ProbabilityMapDrawsByWeight()
        {
            var map = new ProbabilityMap<string>();
            map["rare"] = 1;
            map["common"] = 3;
            map["gone"] = 5;
            // Setting the weight to zero after giving it five must drop the entry from the draws
            // entirely.
            map["gone"] = 0;
            var rand = new Random(3);
            var draws = Enumerable.Range(0, 4000).Select(i => map.Get(rand)).ToList();
            Assert.DoesNotContain("gone", draws);
            // With weights 1 and 3, common should make up about three in four of 4000 draws, near
            // 3000; the band allows for sampling spread.
            Assert.InRange(draws.Count(d => d == "common"), 2800, 3200);
            Assert.Throws<ArgumentException>(() => map["rare"] = -1);
        }

        [Fact]
        public void RangesHonourTheirEnds()
        {
            var open = new Range<int>(1, 5, false, true);
            Assert.False(open.Contains(1));
            Assert.True(open.Contains(5));
            Assert.False(open.Contains(6));

            var ints = new RangeInt(2, 6);
            Assert.Equal(5, ints.Count());
            Assert.True(ints.Contains(6));
            Assert.Equal(6, ints.Smooth(0.9f));
            // Out-of-range values wrap over the five values 2 to 6: 7 becomes 2 and 1 becomes 6.
            Assert.Equal(new[] { 2, 6 }, new[] { ints.WrapNear(7), ints.WrapNear(1) });

            var angles = new RangeFloat(0f, 10f);
            // Unlike RangeInt, the float range leaves out its upper end, so it wraps with a period
            // of 10: 13 gives 3 and -3 gives 7, while Clamp still returns the end itself.
            Assert.False(angles.Contains(10f));
            Assert.Equal(3f, angles.WrapNear(13f));
            Assert.Equal(7f, angles.WrapNear(-3f));
            Assert.Equal(10f, angles.Clamp(12f));
        }

        [Fact]
        public void SetKeepsEachMemberOnce()
        {
            var set = new Set<int>(new[] { 1, 2, 2, 3 });
            set.UnionWith(new Set<int>(new[] { 3, 4 }));
            Assert.Equal(4, set.Count);
            Assert.True(set.Remove(1));
            Assert.DoesNotContain(1, set);
            var rand = new Random(1);
            for (int i = 0; i < 20; i++) Assert.Contains(set.Random(rand), new[] { 2, 3, 4 });
        }

        [Fact]
        public void TimeGradientRisesThenEndsOrLoops()
        {
            var once = new TimeGradient();
            once.Start(2f);
            Assert.False(once.Update(Seconds(1)));
            Assert.Equal(0.5f, once.Value, 3);
            // Adjust keeps the value, so 1 s of a 2 s run becomes 2 s of a 4 s run; two more
            // seconds then finish it, and Update reports true.
            once.Adjust(4f);
            Assert.Equal(0.5f, once.Value, 3);
            Assert.True(once.Update(Seconds(2)));
            Assert.False(once.IsInProgress());
            Assert.Equal(1f, once.Value);

            var looping = new TimeGradient(true);
            looping.Start(1f);
            // A 1 s looping gradient given 1.25 s wraps to 0.25 and reports no end.
            Assert.False(looping.Update(Seconds(1.25)));
            Assert.Equal(0.25f, looping.Value, 3);
            Assert.True(looping.IsInProgress());
        }
    }
}
