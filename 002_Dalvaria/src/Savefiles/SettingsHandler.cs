/*
 * Holds a settings value with a not-set flag: Set stores it and clears the flag, while Reset
 * raises the flag but keeps the old value.
 */
namespace Dalvaria.Savefiles {
	public class SettingsHandler<SettingsType> {
		private bool notset = true;
		private SettingsType settings = default(SettingsType);
		
		public bool IsNotSet { get { return notset; } }
		public SettingsType Settings { get { return settings; } }
		
		public SettingsHandler() : base() {}
		
		public void Set( SettingsType customsettings ) {
			settings = customsettings;
			notset = false;
		}
		
		public void Reset() {
			notset = true;
		}
	}
}
