using System;

namespace Dalvaria.Savefiles
{
	/// <summary>
	/// Notifications the SaveFile class can give about changes.
	/// </summary>
	[Flags]
	public enum SaveFileNotes
	{
		/// <summary>
		/// Flags: several notes can be combined into one value.
		/// </summary>
		Blank				= 0,
		Updated				= 1 << 0,	// read or write news
		SaveSuccess			= 1 << 1,	// write success
		SwitchedToDefault	= 1 << 2,	// no save
		SavingDisabled		= 1 << 3,	// when guest signs in
	}
}
