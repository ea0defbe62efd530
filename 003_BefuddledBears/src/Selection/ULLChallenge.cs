/*
 * Builds unlock sets for characters, items and challenge keys by merging the default settings
 * profile with the profile of each active player, or the default profile alone in LimitedMode. The
 * constructor registers the instance as a player event watcher, and Dispose removes it. A
 * SettingsUpdate event marks the sets stale, NeedsRefresh reports it, and Refresh rebuilds them.
 * When no player is active, Refresh leaves every set empty, so every lookup returns false.
 */
#region Using
using System;
using System.Collections.Generic;
using Dalvaria.Savefiles;
using Microsoft.Xna.Framework;
using BefuddledBears.Common;
using BefuddledBears.Puzzle;
#endregion

namespace BefuddledBears.Selection
{
	public class ULLChallenge : UnlockedLists, IPlayerEventWatcher
    {
        #region Fields (5)

        private GCBBPlayers playerManager;
        private DataSettingsManager data;
        private Dalvaria.Utils.Set<int> unlockedChars;
        private Dalvaria.Utils.Set<int> unlockedItems;
        private Dalvaria.Utils.Set<int> unlockedChallengeKeys;


        /// <summary>
        /// Starts true, so NeedsRefresh reports true before the first Refresh.
        /// </summary>
        private bool needsUpdating;

        /// <summary>
        /// A static scratch list shared by every instance. Refresh fills it and clears it again
        /// before returning.
        /// </summary>
        private static List<BefuddledBearsSettings.SettingsProfile> profileList =
            new List<BefuddledBearsSettings.SettingsProfile>();

        #endregion Fields

        #region Properties (1)

        public override bool NeedsRefresh
        {
            // True when the base class asks for a refresh or a settings update has arrived since
            // the last Refresh.
            get { return base.NeedsRefresh || needsUpdating; }
        }

        #endregion Properties

        #region Constructors (1)

        public ULLChallenge(DataSettingsManager dl, GCBBPlayers pm)
            :base(dl)
        {
            playerManager = pm;
            data = dl;
            unlockedChars = new Dalvaria.Utils.Set<int>();
            unlockedItems = new Dalvaria.Utils.Set<int>();
            unlockedChallengeKeys = new Dalvaria.Utils.Set<int>();
            needsUpdating = true;
            playerManager.EventWatchers.Add( this);
        }

        public override void Dispose()
        {
            // Unregisters so that this instance stops receiving player events.
            playerManager.EventWatchers.Remove(this);
        }
        #endregion Constructors

        #region Methods (5)

        // Public Methods (5) 

        public override bool IsCharacterUnlocked(int index)
        {
            return unlockedChars.Contains(index);
        }

        public override bool IsItemUnlocked(int index)
        {
            return unlockedItems.Contains(index);
        }

        public bool IsChallengeKeyUnlocked(int index)
        {
            return unlockedChallengeKeys.Contains(index);
        }

        public void HandlePlayerEvent(PlayerEvent type, PlayerIndex pindex)
        {
            // Every other event type is ignored.
            if (type == PlayerEvent.SettingsUpdate)
            {
                needsUpdating = true;
            }
        }

        public override void Refresh()
        {
            // The flag is cleared and the sets are emptied before the rebuild.
            needsUpdating = false;
            unlockedChars.Clear();
            unlockedItems.Clear();
            unlockedChallengeKeys.Clear();
            if (playerManager.IsAnyPlayerActive())
            {
                // The default profile is included whenever any player is active, even in
                // LimitedMode.
                profileList.Add(data.DefaultSettingsProfile);
                if (!LimitedMode)
                {
                    for (int i = 0; i < playerManager.MaxPlayers; i++)
                    {
                        // A player's profile is used only if that player is active, has settings,
                        // and the returned profile is not null.
                        if (playerManager.IsPlayerActive((PlayerIndex)i) && playerManager.HasSettings((PlayerIndex)i))
                        {
                            var profile = playerManager.GetSettings((PlayerIndex)i);
                            if (profile != null)
                            {
                                profileList.Add(profile);
                            }
                        }
                    }
                }

                for (int i = 0; i < profileList.Count; i++)
                {
                    // Merges across profiles, so anything unlocked in any included profile counts
                    // as unlocked. Default {0, 1} plus a player's {1, 4} reports 0, 1 and 4.
                    unlockedChars.AddAll(profileList[i].UnlockedChars);
                }

                for (int i = 0; i < profileList.Count; i++)
                {
                    unlockedItems.AddAll(profileList[i].UnlockedItems);
                }

                for (int i = 0; i < profileList.Count; i++)
                {
                    unlockedChallengeKeys.AddAll(profileList[i].UnlockedChallengeKeys);
                }

                // Emptied so that the next Refresh starts from an empty list.
                profileList.Clear();
            }
        }

        #endregion Methods
    }
}
