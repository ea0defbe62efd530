/*
 * Holds one player resource meter as a float. Add raises it, scaled by Growth and capped at Max.
 * Take lowers it, but not below zero. Neither method can move it the other way, so a negative
 * argument leaves Current unchanged. Usable floors the value, so 2.7 reads as 2.
 */
using System;
namespace BefuddledBears.Puzzle.Players
{
    class Power
    {
        public float Max { get; set; }
        public float Current { get; set; }
        public float Percent { get { return Current / Max; } }
        public float Growth { get; set; }

        public int Usable {
            get
            {
                return (int)Math.Floor(Current);
            }
        }

        public Power()
        {
            Max = 1f;
            Current = 0f;
            Growth = 1f;
        }

        public void Add(float val)
        {
            Current = Microsoft.Xna.Framework.MathHelper.Clamp(Current + val * Growth, Current, Max);
        }

        public void Take(float val)
        {
            Current = Microsoft.Xna.Framework.MathHelper.Clamp(Current - val, 0, Current);
        }
    }
}
