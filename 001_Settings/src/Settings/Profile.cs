/*
 * Stores a player's progress: lists of unlocked character, item and challenge-key IDs, an array of
 * unlocked acts, and an array of counters.
 */
using System.Collections.Generic;

namespace BefuddledBearsSettings
{
    public class SettingsProfile
    {
        public List<int> UnlockedChars;
        public List<int> UnlockedItems;
        public List<int> UnlockedChallengeKeys;
        public int[] UnlockedActs;

        public int[] Counters;
    }
}
