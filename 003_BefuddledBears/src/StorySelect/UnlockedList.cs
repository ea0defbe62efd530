using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Dalvaria.Savefiles;
using BefuddledBears.Common;

namespace BefuddledBears.StorySelect {
	/// <summary>
	/// Collects which stages from each story are unlocked 
	/// and which stages are actually available given 
	/// GamerServices.Guide.IsTrialMode and playerManager.IsPlayerActive(i)
	/// </summary>
	public class UnlockedList : IPlayerEventWatcher {
		GCBBPlayers playerManager;
		DataSettingsManager data;
		bool limitedMode, needsRefresh;
		/// <summary>
		/// Reports a refresh once when the game leaves trial mode, and clears limitedMode so later
		/// stories stop being hidden. Reading this property has that side effect.
		/// </summary>
		public bool NeedsRefresh {
			get {
				if (limitedMode && !Guide.IsTrialMode) {
					limitedMode = false;
					return true;
				}
				return needsRefresh;
			}
		}
		int[] UnlockedActs;

		public UnlockedList(DataSettingsManager dl, GCBBPlayers pm) {
			playerManager = pm;
			data = dl;
			// Sized from the default profile. Player settings are read up to this length.
			UnlockedActs = new int[dl.DefaultSettingsProfile.UnlockedActs.Length];
			for (int i = 0; i < UnlockedActs.Length; i++) UnlockedActs[i] = 0;
			limitedMode = Guide.IsTrialMode;
			needsRefresh = true;
			playerManager.EventWatchers.Add(this);
		}

		public void Dispose() {
			playerManager.EventWatchers.Remove(this);
		}

		public bool IsStoryUnlocked(int story) {
			return UnlockedActs[story] > 0;
		}

		public bool IsActUnlocked(int story, int act) {
			// Each story's value is a bit mask with bit n for act n. For example, 5 unlocks acts 0
			// and 2.
			return (UnlockedActs[story] & (0x01 << act)) != 0;
		}


		public void HandlePlayerEvent(PlayerEvent type, Microsoft.Xna.Framework.PlayerIndex pindex) {
			if (type == PlayerEvent.PlayerActivity) needsRefresh = true;
		}

		public void Refresh() {
			needsRefresh = false;  //flag as refreshed
			for (int i = 0; i < UnlockedActs.Length; i++) UnlockedActs[i] = 0;
			// With no active player, every story stays locked.
			if (playerManager.IsAnyPlayerActive()) {
				//unlock the acts for the default player
				for (int i = 0; i < data.DefaultSettingsProfile.UnlockedActs.Length; i++)
					UnlockedActs[i] = data.DefaultSettingsProfile.UnlockedActs[i];
				//unlock all of the acts for the first active player that has settings
				for (int i = 0; i < playerManager.MaxPlayers; i++) {
					if (playerManager.IsPlayerActive((PlayerIndex)i)) {
						if (!playerManager.HasSettings((PlayerIndex)i)) continue;
						BefuddledBearsSettings.SettingsProfile settings = playerManager.GetSettings((PlayerIndex)i);
						if (settings == null) continue;
						for (int j = 0; j < UnlockedActs.Length; j++) {
							// OR keeps acts unlocked by either the defaults or the first active
							// player with settings. Later players are ignored.
							UnlockedActs[j] = UnlockedActs[j] | settings.UnlockedActs[j];
						}
						break;
					}
				}
				//remove sunderland for limited games
				if (limitedMode) {
					// Trial mode keeps only the first two stories.
					for (int i = 2; i < UnlockedActs.Length; i++) UnlockedActs[i] = 0;
				}
			}
		}


	}
}
