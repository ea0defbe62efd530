/*
 * Supplies fresh default settings whenever a save file falls back to defaults.
 */
namespace Dalvaria.Savefiles
{
	public interface IDefaultFileCreator<SettingsType>
	{
		SettingsType CreateDefaultFile();
	}
}
