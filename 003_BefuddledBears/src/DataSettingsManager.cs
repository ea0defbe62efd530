/*
 * Loads the game's data-driven settings through an XNA ContentManager and exposes them as arrays
 * and default objects with private setters. LoadContent must run before any property is read,
 * since every property stays null until then. Each asset name is the file name under the "Data"
 * folder, joined with Path.Combine. Other code in the document reads these arrays by ID.
 * DriverManager indexes StorySettings, DriverSettings and CharacterSettings, and HighScoreID
 * defaults to -1 as a "none" marker.
 */
using Dalvaria;
using Microsoft.Xna.Framework.Content;
using System.IO;
using Microsoft.Xna.Framework;
using BefuddledBearsSettings;

namespace BefuddledBears
{
    /// <summary>
    /// Holds one loaded copy of every settings table; callers index the arrays directly, so an ID
    /// outside an array's length throws.
    /// </summary>
    public class DataSettingsManager
    {        
        public SettingsCharacter[] CharacterSettings { get; private set; }
        public SettingsItem[] ItemSettings { get; private set; }
        public SettingsChallengeRule[] ChallengeRuleSettings { get; private set; }
        public SettingsChallengeOption[] ChallengeOptionSettings { get; private set; }
        public SettingsMap[] MapSettings { get; private set; }
        public SettingsAura[] AuraSettings { get; private set; }
        public SettingsStory[] StorySettings { get; private set; }
        public SettingsBallEffect[] BallEffectSettings { get; private set; }

        public SettingsFancyText[] FancyDescriptions { get; private set; }
        public SettingsHighScores[] HighScoreSettings { get; private set; }
        public SettingsDriver[] DriverSettings { get; private set; }
        public SettingsUnlock[] UnlockSettings { get; private set; }


        public SettingsProfile DefaultSettingsProfile { get; private set; }
        public SettingsGlobal DefaultSettingsGlobal { get; private set; }

		/// <summary>
		/// Each Load call is independent, so a missing or mistyped asset throws at that line and
		/// leaves the properties after it unset.
		/// </summary>
		public void LoadContent(ContentManager loader)
		{                  	
            // The two defaults are single objects, unlike the tables below, which are arrays
            // deserialized from one asset each.
            DefaultSettingsProfile = loader.Load<SettingsProfile>(Path.Combine("Data", "DefaultSettingsProfile"));
            DefaultSettingsGlobal = loader.Load<SettingsGlobal>(Path.Combine("Data", "DefaultSettingsGlobal"));

            CharacterSettings = loader.Load<SettingsCharacter[]>(Path.Combine("Data", "Characters"));
            ItemSettings = loader.Load<SettingsItem[]>(Path.Combine("Data", "Items"));
            ChallengeRuleSettings = loader.Load<SettingsChallengeRule[]>(Path.Combine("Data", "ChallengeRules"));
            ChallengeOptionSettings = loader.Load<SettingsChallengeOption[]>(Path.Combine("Data", "ChallengeOptions"));
            MapSettings = loader.Load<SettingsMap[]>(Path.Combine("Data", "Maps"));
			AuraSettings = loader.Load<SettingsAura[]>(Path.Combine("Data", "Auras"));
            StorySettings = loader.Load<SettingsStory[]>(Path.Combine("Data", "Stories"));
			BallEffectSettings = loader.Load<SettingsBallEffect[]>(Path.Combine("Data", "BallEffects"));

            // Descriptions are stored as SettingsFancyText and exposed under the name
            // FancyDescriptions rather than a Settings-style name.
            FancyDescriptions = loader.Load<SettingsFancyText[]>(Path.Combine("Data", "Descriptions"));
			HighScoreSettings = loader.Load<SettingsHighScores[]>(Path.Combine("Data", "HighScores"));
            DriverSettings = loader.Load<SettingsDriver[]>(Path.Combine("Data", "Drivers"));
            UnlockSettings = loader.Load<SettingsUnlock[]>(Path.Combine("Data", "Unlocks"));
   		}
    }
}
