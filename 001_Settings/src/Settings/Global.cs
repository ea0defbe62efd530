/*
 * Declares the kinds of unlock condition and reward, and the saved global state. That state is two
 * volume levels plus a list of score tables; each table is a list of rows recording a gamertag,
 * score, character, three item slots and a date.
 */
using System;
using System.Collections.Generic;

namespace BefuddledBearsSettings
{
    /// <summary>
    /// Values run from 0x00 to 0x10 without gaps, so they map one-to-one onto 0 to 16; for example,
    /// MaxTargetCount is 16.
    /// </summary>
    public enum SettingsUnlockCondition
    {
        Complete = 0x00,
        Score = 0x01,
        ShortTime = 0x02,
        LongTime = 0x03,
        ItemUse = 0x04,
        CounterGames = 0x05,
        CounterBonus = 0x06,
        CounterChallenge = 0x07,
        CounterMultiplayer = 0x08,
        LifetimeDestroys = 0x09,
        LifetimePowerups = 0x0a,
        LifetimeScore = 0x0b,
        LifetimeItemUses = 0x0c,
        AllBonuses = 0x0d,
        Keys = 0x0e,
        TargetDestroys = 0x0f,
        MaxTargetCount = 0x10
    }

    public enum SettingsUnlockItem
    {
        Character = 0x00,
        Item = 0x01,
        ChallengeKey = 0x02,
        Story = 0x03
    }

    public class SettingsGlobal
    {
        public List<SettingsPlayerScores> Scores;
    	/// <summary>
    	/// Volumes are plain ints, with no range enforced here.
    	/// </summary>
    	public int MusicVolume;
    	public int SFXVolume;
    }

    public class SettingsPlayerScores
    {
        public List<SettingsPlayerScoreItem> Items;
    }

    public class SettingsPlayerScoreItem
    {
        public string Gamertag;
        public int Score;
        public int Character;
        /// <summary>
        /// Three fixed fields rather than an array, so every row holds exactly three item slots.
        /// </summary>
        public int Item1;
        public int Item2;
        public int Item3;
        public DateTime Date;
    }
}
