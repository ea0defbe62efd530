/*
 * Describes one high-score table: an ID, a title, and whether it ranks by score, time, survival or
 * item use.
 */
using System;

namespace BefuddledBearsSettings
{
    public enum SettingsHighScoreType
    {
        Score = 0x00,
        Time = 0x01,
        Survival = 0x02,
        ItemUse = 0x03
    }

    public class SettingsHighScores
    {
        public int ID;
        public string Title;
        public SettingsHighScoreType Type;
    }
}
