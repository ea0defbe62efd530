/*
 * Applies the high-score tables registered during a puzzle once it has been won. For each table
 * ID, a HighScoreReader is built and the value matching the table's type is inserted for every
 * player slot. Only active, signed-in players are inserted. The table is then ranked, and its ID
 * is recorded if an entry from this run placed. After the tables are processed, the settings are
 * saved. On a loss, or with nothing registered, Process does nothing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using BefuddledBears.HighScores;
using BefuddledBears.Puzzle.Players;
using BefuddledBearsSettings;

namespace BefuddledBears.Puzzle.Results
{
    class HighRecords
    {
        ScenePuzzle scene;

        List<int> highScores;
        /// <summary>
        /// This list holds all the indexes of Ranks that were new, high records.
        /// </summary>
        public readonly List<int> NewHighRecords;

        public HighRecords(ScenePuzzle scene)
        {
            this.scene = scene;

            highScores = new List<int>();
            NewHighRecords = new List<int>();
        }

        /// <summary>
        /// An ID registered twice is processed twice.
        /// </summary>
        public void RegisterHighScore(int id)
        {
            highScores.Add(id);
        }

        void InsertHighScoresScore(ref DateTime date, HighScoreReader ranker)
        {
            for (int i = 0; i < scene.RecordsKeeper.Players.Length; i++)
                InsertHighScore(ref date, ranker, i, (int)scene.RecordsKeeper.Players[i].Score);
        }

        void InsertHighScoresPlayTime(ref DateTime date, HighScoreReader ranker)
        {
            // Time-based tables give every inserted player the same shared play time.
            int time = scene.RecordsKeeper.PlayTimeSeconds;

            for (int i = 0; i < scene.RecordsKeeper.Players.Length; i++)
                InsertHighScore(ref date, ranker, i, time);
        }

        void InsertHighScoresItemUse(ref DateTime date, HighScoreReader ranker)
        {
            for (int i = 0; i < scene.RecordsKeeper.Players.Length; i++)
                InsertHighScore(ref date, ranker, i, scene.RecordsKeeper.Players[i].ItemsUsed);
        }

        void InsertHighScore(ref DateTime date, HighScoreReader ranker, int p, int score)
        {
            //Only active, signed-in players can add scores
            if (scene.PlayerManager.IsPlayerActive((PlayerIndex)p) && scene.PlayerManager.IsPlayerSignedIn((PlayerIndex)p))
            {
                var signed = scene.PlayerManager.GetSignedInGamer((PlayerIndex)p);
                PlayerInfo info = scene.Players[p];
                // Item IDs from slots 1 to 3 are stored with the entry, and slot 0 is not.
                ranker.Insert(signed.Gamertag, score, info.BearID, info.ItemIDs[1], info.ItemIDs[2], info.ItemIDs[3], ref date);
            }
        }

        public void Process()
        {
            if (scene.RecordsKeeper.IsWin && highScores.Count > 0)
            {
                // One timestamp is shared by every insertion. IsDateRanked can then spot entries
                // from this run by their date.
                DateTime date = DateTime.Now;

                HighScoreReader ranker;
                foreach (int i in highScores)
                {
                    ranker = new HighScoreReader(scene.GlobalManager, scene.DataManager, i);

                    //Insert the scores for each player into the list
                    switch (scene.DataManager.HighScoreSettings[ranker.HighScoreID].Type)
                    {
                        case SettingsHighScoreType.Score:
                            InsertHighScoresScore(ref date, ranker);
                            break;
                        case SettingsHighScoreType.Survival:
                        case SettingsHighScoreType.Time:
                            InsertHighScoresPlayTime(ref date, ranker);
                            break;
                        case SettingsHighScoreType.ItemUse:
                            InsertHighScoresItemUse(ref date, ranker);
                            break;
                    }

                    //Sort the information inside and test if a new record was created
                    ranker.RankScores();
                    if (ranker.IsDateRanked(ref date))
                        NewHighRecords.Add(i);
                }

                //Save the settings so if we crash, we won't lose the scores.
                scene.GlobalManager.SaveSettings();
            }
        }
    }
}
