using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

using Dalvaria.Utils;

namespace Dalvaria.Sprites
{
	/// <summary>
	/// A component that controls the frame of the sheet according to the position of a timer,
	/// which will display a number of frames equally spaced over the sheet.
	/// </summary>
	public class ComponentAnimatedTimer : ComponentSheet
	{
		#region Instance data

		private int min;
		private int max;
		private TimeGradient timer = new TimeGradient();

		#endregion

		#region Properties

		/// <summary>
		/// Minimum frame index
		/// </summary>
		public int MinIndex
		{
			get { return min; }
			set
			{
				min = value;
				// Keeps max >= min: raising the minimum above the maximum pulls the maximum up
				// with it.
				max = Math.Max( max, min );
			}
		}

		/// <summary>
		/// Maximum frame index
		/// </summary>
		public int MaxIndex
		{
			get { return max; }
			set 
			{
				max = value;
				// Lowering the maximum below the minimum pulls the minimum down with it.
				min = Math.Min( max, min );
			}
		}

		/// <summary>
		/// The timer used to determine the current exact frame
		/// </summary>
		public TimeGradient Timer
		{
			get { return timer; }
		}

		#endregion

		#region Action

		/// <summary>
		/// Resets the timer for when there are multiple animations controled by this
		/// class.
		/// </summary>
		public void Reset()
		{
			// Only moves the frame back to MinIndex; the timer itself is untouched.
			FrameIndex = min;
		}

		public void Update( GameTime time )
		{
			timer.Update( time );

			// A value of exactly 1 would otherwise land one past the last frame. Example: min 2,
			// max 5 gives 4 frames; 0.5 maps to 2 + floor(2.0) = 4, while 1.0 would give 6.
			if( timer.Value == 1 )
				FrameIndex = max;
				
			else
				FrameIndex = min + (int) Math.Floor( timer.Value * ( max - min + 1 ) );
		}

		#endregion
	}
}
