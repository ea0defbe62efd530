/*
 * Loads the content data through a bare content manager without starting the game. It then checks
 * the array sizes, that each ID equals its array position, that the help and credits pages carry
 * text, and that every description, driver and map index named by items, rules, options,
 * characters and story acts lies inside its array.
 */
using System.Linq;
using BefuddledBearsSettings;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Xunit;

namespace BefuddledBears.Tests
{
    public class ContentTests
    {
        [Fact]
        public void GameDataLoadsWithTheIdsAndIndexesTheCodeUses()
        {
            ContentManager content = new ContentManager(new GameServiceContainer(), "Content");
            DataSettingsManager data = new DataSettingsManager();
            data.LoadContent(content);

            Assert.Equal(12, data.CharacterSettings.Length);
            Assert.Equal(31, data.ItemSettings.Length);
            Assert.True(data.AuraSettings.Length >= 50 && data.BallEffectSettings.Length >= 42);
            Assert.Equal(4, content.Load<UIHudPositions[]>("Data/HudConstants").Length);
            // IDs that the code uses as indexes
            Assert.All(data.CharacterSettings, (c, i) => Assert.Equal(i, c.ID));
            Assert.All(data.ItemSettings, (c, i) => Assert.Equal(i, c.ID));
            Assert.All(data.StorySettings, (c, i) => Assert.Equal(i, c.ID));
            Assert.All(data.StorySettings, s => Assert.Equal(11, s.Acts.Length)); // each act slot story select draws leads to its own act
            Assert.All(data.FancyDescriptions, (c, i) => Assert.Equal(i, c.ID));
            // the readable pages: how to play, controls, credits
            foreach (int page in new[] { 80, 81, 82, 83, 84, 85, 86, 88, 238 })
                Assert.Contains(data.FancyDescriptions[page].Items, item => item is SettingsFancyTextItemString s && s.String.Length > 0);
            // every description, driver and map an entry names exists
            int descriptions = data.FancyDescriptions.Length;
            Assert.All(data.ItemSettings.Select(s => s.InfoDesc).Concat(data.ChallengeRuleSettings.Select(s => s.InfoDesc))
                .Concat(data.ChallengeOptionSettings.Select(s => s.InfoDesc)).Concat(data.CharacterSettings.Select(s => s.DescriptionID)),
                id => Assert.InRange(id, 0, descriptions - 1));
            // The acts of all stories are flattened, and epilogue acts are left out of the range
            // checks.
            foreach (SettingsStoryAct act in data.StorySettings.SelectMany(s => s.Acts).Where(a => a.ActType != SettingsStoryActType.Epilogue))
            {
                Assert.InRange(act.ComicDesc, 0, descriptions - 1);
                Assert.InRange(act.DriverID, 0, data.DriverSettings.Length - 1);
                Assert.InRange(act.MapID, -1, data.MapSettings.Length - 1); // -1: a random map
            }
        }
    }
}
