/*
 * Manages per-player save profiles on top of the shared player component. New profiles are seeded
 * from the data manager's default profile, and loaded profiles are repaired against it. A new file
 * gets its own copies of the default unlock lists and act flags. ValidateSettings fills null
 * lists, unions in every default unlock, resizes arrays to the default lengths and ORs in the
 * default act flags, so a loaded profile keeps its own progress and also gains the defaults. Save
 * file names come from the signed-in gamer's tag.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Dalvaria.Savefiles;
using BefuddledBearsSettings;
using Dalvaria.Utils;
using System.Xml.Serialization;

namespace BefuddledBears.Common
{
    public class GCBBPlayers : GameComponentPlayers<SettingsProfile>
    {
        public const int NumTeams = 4;

        private DataSettingsManager dataManager;

        public GCBBPlayers(Game game, int numPlayers, DataSettingsManager dm)
            : base(game, numPlayers, "BefuddledBears")
        {
            dataManager = dm;
        }

        public override SettingsProfile CreateDefaultFile()
        {
            var ret = new SettingsProfile();
            var template = dataManager.DefaultSettingsProfile;

            //copy over unlockable stats
            ret.UnlockedChars = new List<int>(template.UnlockedChars);
            ret.UnlockedItems = new List<int>(template.UnlockedItems);
            ret.UnlockedChallengeKeys = new List<int>(template.UnlockedChallengeKeys);
            // The act flags are copied element by element into a new array, so the profile never
            // shares the template's array or its lists.
            ret.UnlockedActs = new int[template.UnlockedActs.Length];
            for (int i = 0; i < ret.UnlockedActs.Length; i++)
            {
                ret.UnlockedActs[i] = template.UnlockedActs[i];
            }

            return ret;
        }

        protected override string MakeFileName(PlayerIndex index)
        {
            // Returns null when no gamer is signed in at this index or the tag is empty, so that
            // player has no file name.
            var g = GetSignedInGamer(index);
            if (g != null && g.Gamertag.Length > 0)
            {
                return "Save-" + g.Gamertag;
            }
            return null;
        }

        // placed here to avoid allocation
        private static Set<int> tempSet = new Set<int>();

        /// <summary>
        /// Replaces the contents of existing with the union of both lists and drops duplicates:
        /// existing {1,2} and add {2,5} leave existing holding 1, 2 and 5. The static scratch set
        /// is cleared at the end so the next call starts empty.
        /// </summary>
        private void AddUnique(List<int> existing, List<int> add)
        {
            tempSet.AddAll(existing);
            tempSet.AddAll(add);

            existing.Clear();
            foreach (int i in tempSet)
                existing.Add(i);

            tempSet.Clear();
        }

        protected override void ValidateSettings(PlayerIndex pindex)
        {
            var sp = GetSettings(pindex);
            var defaultSP = dataManager.DefaultSettingsProfile;

            if (sp != null)
            {
                if (sp.UnlockedChars == null)
                    sp.UnlockedChars = new List<int>();
                AddUnique(sp.UnlockedChars, defaultSP.UnlockedChars);

                if (sp.UnlockedItems == null)
                    sp.UnlockedItems = new List<int>();
                AddUnique(sp.UnlockedItems, defaultSP.UnlockedItems);

                if (sp.UnlockedChallengeKeys == null)
                    sp.UnlockedChallengeKeys = new List<int>();
                AddUnique(sp.UnlockedChallengeKeys, defaultSP.UnlockedChallengeKeys);

                // An array of the wrong length is rebuilt at the default length, keeping entries
                // at the indices both share and zeroing the rest. A saved length of 2 against a
                // default of 4 gives old[0], old[1], 0, 0, and a longer saved array is cut short.
                if (sp.UnlockedActs == null || sp.UnlockedActs.Length != defaultSP.UnlockedActs.Length)
                {
                    int[] old = sp.UnlockedActs;
                    sp.UnlockedActs = new int[defaultSP.UnlockedActs.Length];
                    for (int i = 0; i < sp.UnlockedActs.Length; i++)
                    {
                        sp.UnlockedActs[i] = (old != null && i < old.Length) ? old[i] : 0;
                    }
                }

                //In case of update, union the identifier flags
                for (int i = 0; i < sp.UnlockedActs.Length; i++)
                    sp.UnlockedActs[i] = sp.UnlockedActs[i] | defaultSP.UnlockedActs[i];

                // Counters are resized the same way but are not merged with the defaults, so saved
                // counts stay as they were.
                if (sp.Counters == null || sp.Counters.Length != defaultSP.Counters.Length)
                {
                    int[] old = sp.Counters;
                    sp.Counters = new int[defaultSP.Counters.Length];
                    for (int i = 0; i < sp.Counters.Length; i++)
                    {
                        sp.Counters[i] = (old != null && i < old.Length) ? old[i] : 0;
                    }
                }
            }
        }
    }
}
