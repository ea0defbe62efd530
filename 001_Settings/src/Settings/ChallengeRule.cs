/*
 * Describes a challenge rule: its challenge type, display text and icon, and an Options array of
 * plain ints that nothing here checks against option IDs.
 */
namespace BefuddledBearsSettings
{
    public enum SettingsChallengeType
    {
        ScoreLimit = 0x00,
        TimedScore = 0x01,
        Survival = 0x02,
        ItemLimit = 0x03,
        Preset = 0x04
    }

    public class SettingsChallengeRule
    {
        public int ID;
        public SettingsChallengeType Rule;
        public int InfoDesc;
        public string IconFrame;
        public string Title;
        public int[] Options;
    }
}
