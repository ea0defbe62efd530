/*
 * Holds a character's ID, description ID, stat and default-weapon arrays, and icon frame name.
 */
namespace BefuddledBearsSettings
{
    public class SettingsCharacter
    {
        public int ID;
        public int DescriptionID;
        public int[] Stats = null;
        public int[] DefaultWeapons = null;
        public string IconFrame = "";
    }
}
