/*
 * Describes a story as title art plus an ordered array of acts. Each act names its kind, comic,
 * map, fancy-description and driver IDs, and carries arrays of character and item IDs.
 */
namespace BefuddledBearsSettings
{
    public enum SettingsStoryActType
    {
        Act = 0x00,
        Epilogue = 0x01,
        Bonus = 0x02
    }

    public class SettingsStory
    {
        public int ID;
        public string TitleSheet;
        public string TitleFrame;
        public string ActSheet;
        public SettingsStoryAct[] Acts;
    }

    public class SettingsStoryAct
    {
        public string SelectionFrame;
        public string SelectionTitle;
        public SettingsStoryActType ActType;
        public string ComicTexture;
        public int ComicDesc;
        public int MapID;
        /// <summary>
        /// All five ID arrays start as null, so an act without a given list has null there rather
        /// than an empty array.
        /// </summary>
        public int[] ProvidedCharacters = null;
        public int[] PossibleCharacters = null;
        public int[] ProvidedItems = null;
        public int[] PossibleItems = null;
        public int[] LockedItems = null;
        public int FancyDescriptionID;
        public int DriverID;
    }
}
