using System;

namespace Dalvaria.Savefiles
{
	/// <summary>
	/// Signature for functions that copy a default settings structure.
	/// 
	/// = delegate ( () => T )
	/// </summary>
	/// <typeparam name="SettingsType">Type of settings file</typeparam>
	/// <returns>A deep copy of the default file</returns>
	public delegate SettingsType SaveFileDefaultCopier<SettingsType>();
}
