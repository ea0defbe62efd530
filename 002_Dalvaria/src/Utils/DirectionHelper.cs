/*
 * Classifies eight directions numbered 0 to 7 using arithmetic modulo 8. Each side spans three
 * consecutive values that wrap around. It also converts a direction into a step vector with
 * components of -1, 0 or 1, or into an angle in multiples of π/4.
 */
using System;

using Microsoft.Xna.Framework;

namespace Dalvaria.Utils
{
	public static class DirectionHelper
	{
		public static bool IsUp( Direction dir )
		{
			// Values 7, 0 and 1 map to 0, 1 and 2, so exactly those three directions count as up.
			// The other side tests shift the window by 2 each.
			return ( (int) dir + 1 ) % 8 < 3;
		}

		public static bool IsDown( Direction dir )
		{
			return ( (int) dir + 5 ) % 8 < 3;
		}

		public static bool IsLeft( Direction dir )
		{
			return ( (int) dir + 3 ) % 8 < 3;
		}

		public static bool IsRight( Direction dir )
		{
			return ( (int) dir + 7 ) % 8 < 3;
		}

		public static bool IsVertical( Direction dir )
		{
			// Diagonals also count as vertical, because only the pure left and right directions
			// are excluded.
			return dir != Direction.Left && dir != Direction.Right;
		}

		public static bool IsHorizontal( Direction dir )
		{
			return dir != Direction.Up && dir != Direction.Down;
		}

		public static bool IsStraight( Direction dir )
		{
			return (int) dir % 2 == 0;
		}

		public static bool IsDiagonal( Direction dir )
		{
			return (int) dir % 2 != 0;
		}

		public static Direction Opposite( Direction dir )
		{
			return (Direction) ( ( (int) dir + 4 ) % 8 );
		}

		public static Vector2 Vector( Direction dir )
		{
			Vector2 vect = Vector2.Zero;
		
			// For a diagonal, both components are set, which gives a vector of length √2.
			if( IsLeft( dir ) )
				vect.X = -1;
				
			else
				if( IsRight( dir ) )
					vect.X = 1;

			if( IsUp( dir ) )
				vect.Y = -1;

			else
				if( IsDown( dir ) )
					vect.Y = 1;

			return vect;
		}

		public static float Radians( Direction dir )
		{
			// For example, direction 0 gives -((2 % 8) - 4) = 2, which is π/2. Direction 2 gives 0
			// radians.
			int mod = -( ( (int) dir + 2 ) % 8 - 4 );

			return MathHelper.PiOver4 * mod;
		}
	}
}
