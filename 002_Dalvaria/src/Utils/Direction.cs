namespace Dalvaria.Utils
{
	/// <summary>
	/// Eight compass directions, clockwise from Up (DirectionHelper does arithmetic on the values), then None.
	/// </summary>
	public enum Direction
	{
		/// <summary>
		/// Each step is 45 degrees clockwise, and the helpers rely on this order.
		/// </summary>
		Up,
		UpRight,
		Right,
		DownRight,
		Down,
		DownLeft,
		Left,
		UpLeft,
		None
	}
}
