/*
 * Holds the ranked list for one high-score slot inside the shared global settings. Insert appends
 * a new entry without ordering it. RankScores must run afterwards to sort the list, drop
 * everything past MaxRanks and set NumRanks, and GetRank and IsDateRanked read the list as
 * RankScores left it. Whether higher or lower scores rank first is fixed in the constructor from
 * the slot's configured type. IsDateRanked matches an entry by its exact date, so a caller's
 * insert date tells whether that entry survived the trim.
 */
using System;
using System.Collections.Generic;
using Dalvaria.Utils;

namespace BefuddledBears.HighScores
{
    public class HighScoreReader
    {

        #region Constants and Members
        public const int MaxRanks = 10;
        /// <summary>
        /// Score and Survival rank descending; every type not in this set ranks ascending.
        /// </summary>
        static readonly Set<BefuddledBearsSettings.SettingsHighScoreType> HigherIsBetterTypes = new Set<BefuddledBearsSettings.SettingsHighScoreType>(
            new BefuddledBearsSettings.SettingsHighScoreType[] {
                BefuddledBearsSettings.SettingsHighScoreType.Score,
                BefuddledBearsSettings.SettingsHighScoreType.Survival
            }
        );

        Common.GCGlobalSettings globalSettings;
        DataSettingsManager data;
        public readonly int HighScoreID;

        public int NumRanks { get; private set; }

        private bool higherIsBetter = true;
        #endregion

        #region Constructors and Methods
        public HighScoreReader(Common.GCGlobalSettings gcgs, DataSettingsManager dm, int scoreID)
        {
            this.globalSettings = gcgs;
            this.data = dm;
            this.NumRanks = 0;
            this.HighScoreID = scoreID;
            
            // Looks up the slot's type once, so scoreID must be a valid index into
            // HighScoreSettings.
            this.higherIsBetter = HigherIsBetterTypes.Contains(dm.HighScoreSettings[scoreID].Type);
        }

        public void GetRank(int rank, out string tag, out int score, out int cID, out int iID1, out int iID2, out int iID3, out DateTime date)
        {
            // rank must be below NumRanks from the last RankScores call.
            BefuddledBearsSettings.SettingsPlayerScoreItem item = this.globalSettings.Settings.Scores[this.HighScoreID].Items[rank];
            tag = item.Gamertag;
            cID = item.Character;
            iID1 = item.Item1;
            iID2 = item.Item2;
            iID3 = item.Item3;
            score = item.Score;
            date = item.Date;
        }

        public void Insert(string tag, int score, int cID, int iID1, int iID2, int iID3, ref DateTime insertDate)
        {
            if (!this.globalSettings.HasSettings) { return; }
            BefuddledBearsSettings.SettingsGlobal settings = this.globalSettings.Settings;

            if (settings == null) { return; }
            if (settings.Scores == null) { settings.Scores = new List<BefuddledBearsSettings.SettingsPlayerScores>(); }
            // Pads the list with nulls so HighScoreID becomes a valid index; for example, with
            // Count 2 and HighScoreID 5, nulls are added at indices 2 through 5.
            while (settings.Scores.Count <= this.HighScoreID)
            {
                settings.Scores.Add(null);
            }
            BefuddledBearsSettings.SettingsPlayerScores scoreList = settings.Scores[this.HighScoreID];
            if (scoreList == null)
            {
                scoreList = new BefuddledBearsSettings.SettingsPlayerScores();
                settings.Scores[this.HighScoreID] = scoreList;
            }
            if (scoreList.Items == null) { scoreList.Items = new List<BefuddledBearsSettings.SettingsPlayerScoreItem>(); }
            scoreList.Items.Add(new BefuddledBearsSettings.SettingsPlayerScoreItem()
            {
                Gamertag = tag,
                Score = score,
                Character = cID,
                Item1 = iID1,
                Item2 = iID2,
                Item3 = iID3,
                Date = insertDate,
            });
        }

        public bool IsDateRanked(ref DateTime date)
        {
            if (this.NumRanks > 0)
            {
                BefuddledBearsSettings.SettingsPlayerScores scoreList = this.globalSettings.Settings.Scores[this.HighScoreID];
                for (int i = 0; i < scoreList.Items.Count; i++)
                {
                    // Compares DateTime values exactly; a match after RankScores means that entry
                    // is still among the kept ranks.
                    if (scoreList.Items[i].Date.Equals(date)) { return true; }
                }
            }
            return false;
        }
        #endregion

        #region Organizing and Ranking
        private int CompareSavedItems(BefuddledBearsSettings.SettingsPlayerScoreItem s1, BefuddledBearsSettings.SettingsPlayerScoreItem s2)
        {
            // When higher is better, 500 against 300 gives 300 - 500 = -200, so 500 sorts first;
            // otherwise the sign flips and the lower score leads.
            int diff = this.higherIsBetter ? (s2.Score - s1.Score) : (s1.Score - s2.Score);
            if (diff != 0) { return diff; }
            // Equal scores go to the earlier date, then to gamertag order.
            diff = s1.Date.CompareTo(s2.Date);
            if (diff != 0) { return diff; }
            diff = s1.Gamertag.CompareTo(s2.Gamertag);
            if (diff != 0) { return diff; }

            return 0; 
        }
        


        /// <summary>
        /// Created once and reused so each RankScores call does not build a new delegate.
        /// </summary>
        private Comparison<BefuddledBearsSettings.SettingsPlayerScoreItem> cachedCompareSaved = null;
        public void RankScores()
        {
            // Reset first so every early return below leaves NumRanks at 0.
            this.NumRanks = 0;

            if (this.globalSettings.Settings.Scores.Count <= this.HighScoreID) { return; }
            BefuddledBearsSettings.SettingsPlayerScores scoreList = this.globalSettings.Settings.Scores[this.HighScoreID];

            if (scoreList == null) { return; }
            if (scoreList.Items.Count == 0) { return; }

            if (this.cachedCompareSaved == null) { this.cachedCompareSaved = new Comparison<BefuddledBearsSettings.SettingsPlayerScoreItem>(this.CompareSavedItems); }
            scoreList.Items.Sort(this.cachedCompareSaved);
            // Walks from the end so removals don't shift indices still to be visited; 13 items
            // lose indices 12, 11 and 10, leaving ten.
            for (int id = scoreList.Items.Count - 1; id >= MaxRanks; id--)
            {
                scoreList.Items.RemoveAt(id);
            }

            this.NumRanks = scoreList.Items.Count;
        }
        #endregion
    }
}
