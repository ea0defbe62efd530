/*
 * Decides which characters and items can be picked. The abstract base records whether the game was
 * in trial mode when it was built, and reports once when that mode ends so callers can call
 * Refresh. ULLStory fills its sets for one story act. They hold the items and characters the act
 * provides and the act's locked items, which are also pinned into FrozenSlots. Outside trial mode
 * they also hold any of the act's possible characters and items that the first active player's
 * profile has unlocked.
 */
using System;
using System.Linq;
using BefuddledBears.Common;
using Microsoft.Xna.Framework.GamerServices;

namespace BefuddledBears.Selection
{
    public abstract class UnlockedLists : IDisposable
    {
        protected readonly DataSettingsManager DataManager;

        protected bool LimitedMode { get; private set; }

        public UnlockedLists(DataSettingsManager dl)
        {
            DataManager = dl;
            // Captured once; NeedsRefresh compares it with the live trial state.
            LimitedMode = Guide.IsTrialMode;
        }

        public abstract void Dispose();

        public abstract bool IsCharacterUnlocked(int index);

        public abstract bool IsItemUnlocked(int index);

        public virtual bool NeedsRefresh
        {
            get
            {
                // If we are in LimitedMode, switch to unlimited once the full game is unlocked
                if (LimitedMode && !Guide.IsTrialMode)
                {
                    // This getter changes state. It clears LimitedMode, so only the first read
                    // after trial mode ends returns true and every later read returns false.
                    LimitedMode = false;
                    return true;
                }
                else
                    return false;
            }
        }

        public abstract void Refresh();
    }

    public class ULLStory : UnlockedLists
    {
        private Dalvaria.Utils.Set<int> possibleChars, possibleItems;

        public ULLStory(DataSettingsManager dm, BefuddledBears.Common.GCBBPlayers pm, int story, int act)
            : base(dm)
        {
            // These fields and FrozenSlots are set before Refresh is called because Refresh reads
            // them.
            this.pm = pm;
            this.story = story;
            this.act = act;
            possibleChars = new Dalvaria.Utils.Set<int>();
            possibleItems = new Dalvaria.Utils.Set<int>();
            FrozenSlots = new int[3];
            Refresh();
        }

        public int[] FrozenSlots;

        public override void Dispose()
        {
        }

        public override bool IsCharacterUnlocked(int index)
        {
            return possibleChars.Contains(index);
        }

        public override bool IsItemUnlocked(int index)
        {
            return possibleItems.Contains(index);
        }

        public override void Refresh()
        {
            var story = DataManager.StorySettings[this.story];
            var storyAct = story.Acts[this.act];

            possibleChars.Clear();
            possibleChars.AddAll(storyAct.ProvidedCharacters);
            possibleItems.Clear();
            possibleItems.AddAll(storyAct.ProvidedItems);

            // Slots without a locked item stay -1; an act with one locked item fills slot 0 only.
            for (int i = 0; i < FrozenSlots.Length; i++)
                FrozenSlots[i] = -1;
            for (int i = 0; i < storyAct.LockedItems.Length; i++)
            {
                FrozenSlots[i] = storyAct.LockedItems[i];
                possibleItems.Add(storyAct.LockedItems[i]);
            }

            if (!LimitedMode)
            {
                // Find a player based profile
                BefuddledBearsSettings.SettingsProfile profile = null;
                // Only the first active player counts. The loop stops there whether or not that
                // player has settings, so if that player has no profile, no unlocks are added.
                for (int i = 0; i < pm.MaxPlayers; i++)
                {
                    if (pm.IsPlayerActive((Microsoft.Xna.Framework.PlayerIndex)i))
                    {
                        if (pm.HasSettings((Microsoft.Xna.Framework.PlayerIndex)i))
                            profile = pm.GetSettings((Microsoft.Xna.Framework.PlayerIndex)i);
                        break;
                    }
                }
                if (profile != null)
                {
                    // A character or item is added only if it is both possible for the act and
                    // unlocked in the profile: provided {1,2}, possible {3,4} and unlocked {4}
                    // give {1,2,4}.
                    foreach (var c in storyAct.PossibleCharacters)
                    {
                        if (profile.UnlockedChars.Contains(c))
                            possibleChars.Add(c);
                    }
                    foreach (var i in storyAct.PossibleItems)
                    {
                        if (profile.UnlockedItems.Contains(i))
                            possibleItems.Add(i);
                    }
                }
            }
        }

        private readonly int story, act;
        private readonly BefuddledBears.Common.GCBBPlayers pm;
    }
}
