/*
 * Describes a selectable challenge option: a typed option with display text, an icon, a default
 * item and an array of choices. Each choice carries an unlock key, display data, a sort priority
 * and free-form numeric Data.
 */
using System;

namespace BefuddledBearsSettings
{
    public enum SettingsChallengeOptionType
    {
        Map = 0x00,
        ScoreLimit = 0x01,
        TimeLimit = 0x02,
        ItemLimit = 0x03,
        TargetLimit = 0x04,
        TargetColors = 0x05,
        TargetStrength = 0x06,
        Gimmick = 0x07,
        ScoreReset = 0x08,
        Loot = 0x09,
        Spawning = 0x0a,
        Hazards = 0x0b,
        Attractor = 0x0c,
        Driver = 0x0d
    }

    public class SettingsChallengeOption
    {
        public int ID;
        public SettingsChallengeOptionType Type;
        public int InfoDesc;
        public string IconFrame;
        public string Title;
        /// <summary>
        /// DefaultItem is a plain int; nothing here ties it to a valid index into Items.
        /// </summary>
        public int DefaultItem;
        public SettingsChallengeOptionItem[] Items;
    }

    public class SettingsChallengeOptionItem
    {
        public int UnlockKey;
        public string IconFrame;
        public string Title;
        public int SortPriority;
        /// <summary>
        /// Its meaning is not fixed in this class; it starts as null.
        /// </summary>
        public double[] Data = null;
    }
}
