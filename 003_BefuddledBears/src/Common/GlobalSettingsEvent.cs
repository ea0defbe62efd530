using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Dalvaria;

using BefuddledBears.Puzzle.Players;
using BefuddledBearsSettings;

namespace BefuddledBears.Common
{
    /// <summary>
    /// Challenge is 0, so an unset ChoicesMode is Challenge.
    /// </summary>
    public enum ChoicesMode { Challenge, Story }



    public enum GlobalSettingsEvent
    {
        Update,
        Save,
        UsingDefault,

        // special internal event to instruct all watchers that we're no longer saving their data, normally sent before the deletion process begins
        DisableSaving
    }

    /// <summary>
    /// Every watcher gets each event, DisableSaving included, and must cope with values it does not
    /// act on.
    /// </summary>
    public interface IGlobalSettingsWatcher
    {
        void HandleGlobalSettingsEvent(GlobalSettingsEvent type);
    }

}
