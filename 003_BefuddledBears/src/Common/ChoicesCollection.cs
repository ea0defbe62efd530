/*
 * Holds the selections made before a game starts: one ChoicesPlayer per player slot, a single
 * challenge setup and a story position, plus a Mode that callers may replace. Players and the
 * challenge keep their selections as integer IDs, and Reset returns each of them to -1.
 */
using Microsoft.Xna.Framework;

namespace BefuddledBears.Common
{
    /// <summary>
    /// A class that represents all the possible options at the root level.
    /// </summary>
    public class ChoicesCollection
    {
        public ChoicesPlayer[] PlayerChoices{get;private set;}
        public ChoicesChallenge ChallengeChoices { get; private set; }
        public ChoicesStory StoryChoices { get; private set; }

        public ChoicesMode Mode { get; set; }

        public ChoicesCollection(int maxPlayers)
        {
            // Slot i is created for (PlayerIndex)i, so the array length sets how many player slots
            // exist.
            PlayerChoices = new ChoicesPlayer[maxPlayers];
            for (int i = 0; i < PlayerChoices.Length; i++)
            {
                PlayerChoices[i] = new ChoicesPlayer((PlayerIndex)i);
            }

            ChallengeChoices = new ChoicesChallenge();

            StoryChoices = new ChoicesStory();
        }
    }

    public class ChoicesStory
    {
        public int DataIndex { get; set; }
        public int ActIndex { get; set; }
    }

    /// <summary>
    /// A single player's current sequence of choices.
    /// </summary>
    public class ChoicesPlayer
    {
        public PlayerIndex PlayerIndex { get; private set; }
        public int CharacterID { get; set; }
        public int TeamID { get; set; }
        public int[] Items { get; private set; }

        public ChoicesPlayer(PlayerIndex index)
        {
            PlayerIndex = index;
            // The array is allocated before Reset is called because Reset writes each of its three
            // entries.
            Items = new int[3];
            Reset();
        }

        public void Reset()
        {
            CharacterID = -1;
            // Each player starts on the team numbered after its own index; for example,
            // PlayerIndex.Three (value 2) gets TeamID 2.
            TeamID = (int)PlayerIndex;
            for (int i = 0; i < Items.Length; i++)
                Items[i] = -1;
        }
    }

    public class ChoicesChallenge
    {
        public int RuleID { get; set; }
        public int[] OptionItemIDs { get; private set; }

        public ChoicesChallenge()
        {
            // Eleven option slots, all cleared to -1 by Reset.
            OptionItemIDs = new int[11];
            Reset();
        }

        public void Reset()
        {
            RuleID = -1;
            for (int i = 0; i < OptionItemIDs.Length; i++)
                OptionItemIDs[i] = -1;
        }
    }
}
