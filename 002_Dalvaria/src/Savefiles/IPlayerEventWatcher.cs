using Microsoft.Xna.Framework;

namespace Dalvaria.Savefiles
{
	/// <summary>
	/// Something that receives notifications about changes in Players
	/// </summary>
	public interface IPlayerEventWatcher
	{
		/// <summary>
		/// Called with the kind of event and the player it concerns.
		/// </summary>
		void HandlePlayerEvent( PlayerEvent type, PlayerIndex pindex );
	}

	/// <summary>
	/// Types of events
	/// </summary>
	public enum PlayerEvent
	{
		SettingsUpdate,
		SettingsSave,
		UseDefaultSettings,
		DisableSaves,
		PlayerActivity,
		PlayerSignIn
	}
}
