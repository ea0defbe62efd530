using Microsoft.Xna.Framework;

namespace Dalvaria.Utils {
	/// <summary>
	/// A time gradient, allowing the generation of expanded values from time elapsing.
	/// </summary>
	public class TimeGradient {
		/// <summary>
		/// Value runs from 0 to 1 over interval seconds, and finished means Value &gt;= 1. So a new
		/// gradient counts as in progress before Start.
		/// </summary>
		private float value = 0;
		private float elapsed = 0f;
		private float interval = 1f;
		private bool loop = false;
		
		/// <summary>
		/// Retrieve the value of the gradient
		/// </summary>
		public float Value { get { return value; } }
		
		/// <summary>
		/// Whether this Time Gradient will loop on itself, defaults to false
		/// </summary>
		public bool Loop { get { return loop; } set { loop = value; } }
		
		/// <summary>
		/// Create a new Time Gradient, indicating whether it loops.
		/// </summary>
		public TimeGradient( bool loop ) : base() {
			this.loop = loop;
		}
		
		/// <summary>
		/// Create a new Time Gradient, defaulting to not looping
		/// </summary>
		public TimeGradient() : this( false ) {}
		
		/// <summary>
		/// Commence the process of going from one value to another.
		/// </summary>
		/// <param name="interval">How long the transition is expected to take, in seconds</param>
		public void Start( float interval ) {
			elapsed = 0f;
			this.interval = interval;
			
			value = 0f;
		}
		
		/// <summary>
		/// If in progress, change the interval of transition without causing a jump. 
		/// If it's finished, this will cause the counter to start over.
		/// </summary>
		/// <param name="newinterval">Interval transition, in seconds</param>
		public void Adjust( float newinterval ) {
			if( IsInProgress() ) {
				// A zero or negative interval ends the gradient at once instead of being divided
				// by.
				if( newinterval <= 0f ) {
					End();
					return;
				}
				
				// Keeps Value unchanged: elapsed 0.5 of 1 s becomes 1.0 of 2 s, which is still
				// 0.5.
				elapsed = elapsed * newinterval / interval;
				interval = newinterval;
			}
			else Start( newinterval );
		}
		
		/// <summary>
		/// Causes the process of transition to immediately end
		/// </summary>
		public void End() {
			value = 1f;
		}
		
		/// <summary>
		/// True if the gradient has started but not finished.
		/// </summary>
		public bool IsInProgress() {
			return value < 1f;
		}
		
		/// <summary>
		/// Updates the current gradients value. 
		/// </summary>
		/// <param name="time">The GameTime amount which has elapsed</param>
		/// <returns>True if the Gradient just completed its cycle. If Looping is set to true, this value will cause wrappping. Otherwise, the value will be clamped to a maximum of 1.</returns>
		public bool Update( GameTime time ) {
			if( IsInProgress() ) {
				elapsed += (float)time.ElapsedGameTime.TotalSeconds;
				if( elapsed >= interval ) {
					if( loop ) {
						// Carries the leftover time into the next cycle so that looping does not
						// drift.
						elapsed -= interval;
						value = elapsed / interval;
						return false;
					}
					else {
						// When not looping, Value clamps to 1 and true is returned on this frame
						// only.
						End();
						return true;
					}
				}
				else value = elapsed / interval;
			}
			
			return false;
		}
	}
}
