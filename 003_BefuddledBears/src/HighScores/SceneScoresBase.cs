/*
 * Base for high-score screens that turns a HighScoreReader's ranked entries into lines of a
 * SpritesetScoreList. FigureGamertags must run before ShowRankings. ShowRankings uses the map it
 * builds to decide which entries belong to players signed in now and which player label each one
 * gets. The frame helpers turn stored type, character and item IDs into sprite frame names, with
 * fallbacks for IDs out of range.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Dalvaria.Sprites;
using Dalvaria.Savefiles;
using Microsoft.Xna.Framework.GamerServices;

namespace BefuddledBears.HighScores
{
    abstract class SceneScoresBase : Common.SceneBBBase
    {
        /// <summary>
        /// Maps a signed-in gamertag to the label of the player slot it is signed into.
        /// </summary>
        Dictionary<string, string> Gamertags = new Dictionary<string, string>();
        string[] PlayerStrings = new string[] { "player1", "player2", "player3", "player4" };

        #region Constructors and Initialization
        public SceneScoresBase()
        {

        }
        #endregion

        #region Gamertag Populator
        protected void FigureGamertags(bool onlyActive)
        {
            Gamertags.Clear();
            // Slot pi uses PlayerStrings[pi], so slot 0 gets player1; a gamertag signed into two
            // slots keeps the later slot's label.
            for (int pi = 0; pi < PlayerManager.MaxPlayers; pi++)
            {
                PlayerIndex pindex = (PlayerIndex)pi;
                if (PlayerManager.IsPlayerSignedIn(pindex))
                {
                    // With onlyActive false every signed-in player counts; with true, signed-in
                    // players who are not active are skipped.
                    if (!onlyActive || PlayerManager.IsPlayerActive(pindex))
                    {
                        SignedInGamer sg = PlayerManager.GetSignedInGamer(pindex);
                        if (sg != null)
                        {
                            this.Gamertags[sg.Gamertag] = PlayerStrings[pi];
                        }
                    }
                }
            }
        }
        #endregion

        #region Sprite Builders
        protected void ShowRankings(SpritesetScoreList list, HighScoreReader ranker)
        {
            BefuddledBearsSettings.SettingsHighScores scoreInfo = this.DataManager.HighScoreSettings[ranker.HighScoreID];
            list.HighScoreType = scoreInfo.Type;
            list.SetTitle(scoreInfo.Title, this.FigureTypeFrame(scoreInfo.Type));
            // Only the first NumRanks lines are shown, so a slot with no entries shows none.
            list.VisibleLines = ranker.NumRanks;

            int cID;
            int iID1, iID2, iID3;
            string tag;
            int score;
            DateTime date;
            for (int rank = 0; rank < ranker.NumRanks; rank++)
            {
                ranker.GetRank(rank, out tag, out score, out cID, out iID1, out iID2, out iID3, out date);
                bool hasTag = this.Gamertags.ContainsKey(tag);
                // An entry whose gamertag is not signed in gets player1 as a placeholder label,
                // and SetLineVisiblePlayer below then hides the player marker for that line.
                list.SetLine(rank,
                    tag,
                    score,
                    this.FigureCharFrame(cID),
                    this.FigureItemFrame(iID1),
                    this.FigureItemFrame(iID2),
                    this.FigureItemFrame(iID3),
                    hasTag ? this.Gamertags[tag] : this.PlayerStrings[0],
                    ref date);
                list.SetLineVisiblePlayer(rank, hasTag);
                list.SetLineVisibleSelection(rank, true);
            }
        }

        string FigureTypeFrame(BefuddledBearsSettings.SettingsHighScoreType type)
        {
            switch (type)
            {
                // Any type other than the four listed throws ArgumentException.
                default: throw new ArgumentException();
                case BefuddledBearsSettings.SettingsHighScoreType.Score: return "score";
                case BefuddledBearsSettings.SettingsHighScoreType.Survival: return "marathon";
                case BefuddledBearsSettings.SettingsHighScoreType.Time: return "time";
                case BefuddledBearsSettings.SettingsHighScoreType.ItemUse: return "itemuse";
            }
        }

        string FigureCharFrame(int cID)
        {
            if (cID >= 0 && cID < this.DataManager.CharacterSettings.Length)
            {
                return this.DataManager.CharacterSettings[cID].IconFrame;
            }
            // Out-of-range IDs such as -1 fall back to a fixed frame instead of indexing outside
            // CharacterSettings.
            return "grills";
        }

        string FigureItemFrame(int iID)
        {
            if (iID >= 0 && iID < this.DataManager.ItemSettings.Length)
            {
                return this.DataManager.ItemSettings[iID].IconFrame;
            }
            // Items get the same range check, and anything outside ItemSettings gets the empty
            // frame.
            return "empty";
        }
        #endregion
    }
}
