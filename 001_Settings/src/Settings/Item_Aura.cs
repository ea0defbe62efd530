/*
 * Holds four aura IDs, for the user and for others, each with a critical variant.
 */
using Microsoft.Xna.Framework;

namespace BefuddledBearsSettings
{
    public class SettingsItemAura
    {
        public int User;
        public int CritUser;
        public int Other;
        public int CritOther;
    }
}
