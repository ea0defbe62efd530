/*
 * Defines value ranges: a generic one with per-end inclusive flags, and int and float versions
 * with helpers for random picks, interpolation and wrapping. The int range includes both ends,
 * while the float range's one-argument Contains includes First but not Last.
 */
using System;
using Microsoft.Xna.Framework;

namespace Dalvaria.Utils {
	/// <summary>
	/// Stores First and Last elements of a range
	/// </summary>
	/// <typeparam name="ElementType">Type of value in Range</typeparam>
	public struct Range<ElementType> where ElementType : IComparable<ElementType> {

		public bool InclusiveFirst { get; private set; }
		public bool InclusiveLast { get; private set; }

		public ElementType First { get; private set; }
		public ElementType Last { get; private set; }

		public Range(ElementType first, ElementType last)
			: this() {
			this.First = first;
			this.Last = last;
			InclusiveFirst = true;
			InclusiveLast = true;
		}
		public Range(ElementType first, ElementType last, bool incFirst, bool incLast)
			: this() {
			this.First = first;
			this.Last = last;
			this.InclusiveFirst = incFirst;
			this.InclusiveLast = incLast;
		}

		/// <summary>
		/// CompareTo against middle gives first &lt;= 0 when First is at or below it and last &gt;=
		/// 0 when Last is at or above it; an exclusive end drops the equal case.
		/// </summary>
		public bool Contains(ElementType middle) {
			int first = First.CompareTo(middle);
			int last = Last.CompareTo(middle);

			return
				((InclusiveFirst) ? (first <= 0) : (first < 0)) &&
				((InclusiveLast) ? (last >= 0) : (last > 0));
		}
	}
	/// <summary>
	/// Small and simple range of integers
	/// </summary>
	public struct RangeInt {
		public int First { get; private set; }
		public int Last { get; private set; }

		public RangeInt(int f, int l)
			: this() {
			First = f;
			Last = l;
		}

		public bool Contains(int value) {
			return value >= First && value <= Last;
		}
		/// <summary>
		/// The count is inclusive, so 3..7 holds 5 values.
		/// </summary>
		public int Count() {
			return Delta() + 1;
		}
		public int Delta() {
			return Last - First;
		}
		public int Random(Random rand) {
			return rand.Next(Count()) + First;
		}
		/// <summary>
		/// Maps a 0..1 value onto the range; for 3..7, 0.5 gives 3 + (int)2.5 = 5.
		/// </summary>
		public int Smooth(float value) {
			return (int) (Count() * value) + First;
		}

		/// <summary>
		/// Shifts by one Count only, so a value more than a full span outside stays outside. For
		/// 3..7, 8 becomes 3 and 1 becomes 6.
		/// </summary>
		public int WrapNear(int value) {
			if (value > Last) {
				return value - Count();
			} else if (value < First) {
				return value + Count();
			} else
				return value;
		}
	}
	/// <summary>
	/// Small and simple range of floats
	/// </summary>
	public struct RangeFloat {
		public float First { get; private set; }
		public float Last { get; private set; }

		public RangeFloat(float f, float l)
			: this() {
			First = f;
			Last = l;
		}

		public bool Contains(float value) {
			return value >= First && value < Last;
		}
		public bool Contains(float value, bool incFirst, bool incLast) {
			return ((incFirst) ? value >= First : value > First) && ((incLast) ? value <= Last : value < Last);
		}
		/// <summary>
		/// NextDouble is in [0,1), so the result falls in [First, Last).
		/// </summary>
		public float Random(Random rand) {
			return ((float) rand.NextDouble() * Delta() + First);
		}
		public float Delta() {
			return Last - First;
		}
		public float Transform(float val) {
			return Delta() * val + First;
		}
		public float Clamp(float val) {
			return MathHelper.Clamp(val, First, Last);
		}

		/// <summary>
		/// Unlike the int version, this shifts by Delta, treating First and Last as the same point:
		/// for 0..360, 370 becomes 10 and -30 becomes 330.
		/// </summary>
		public float WrapNear(float val) {
			if (val < First) {
				val += Delta();
			} else if (val >= Last) {
				val -= Delta();
			}
			return val;
		}
	}
}
