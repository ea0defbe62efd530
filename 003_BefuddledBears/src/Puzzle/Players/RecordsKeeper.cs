/*
 * Gathers statistics for one puzzle scene: running and total score per player, per team and for
 * the whole scene, plus item use, criticals, ball destroys, chains, resources and play time. Every
 * Record method is ignored while Collect is false. Team totals are found through
 * scene.Players[pindex].TeamID, so a player index must be valid both here and in the scene.
 */
using System;
using Dalvaria.Utils;
using Microsoft.Xna.Framework;

namespace BefuddledBears.Puzzle.Players
{
    class RecordsKeeper
    {
        private ScenePuzzle scene;
        public readonly ScoreKeeperPlayer[] Players;
        public readonly ScoreKeeperTeam[] Teams;
        public bool NewRecords { get; private set; }
        public float Score { get; private set; }
        public int ItemsUsed { get; private set; }

        public bool IsWin;

        public RecordsKeeper(ScenePuzzle scene)
        {
            this.scene = scene;

            // Each player entry gets 3 resource slots and 4 item slots, so resource indexes must
            // be 0–2 and slot indexes 0–3.
            Players = new ScoreKeeperPlayer[scene.PlayerManager.MaxPlayers];
            Teams = new ScoreKeeperTeam[Common.GCBBPlayers.NumTeams];

            for (int i = 0; i < Players.Length; i++)
            {
                Players[i] = new ScoreKeeperPlayer();
                Players[i].ResourcesUsed = new float[3];
                Players[i].SlotsUsed = new int[4];
                Players[i].SlotScore = new float[4];
            }

            for (int i = 0; i < Teams.Length; i++)
                Teams[i] = new ScoreKeeperTeam();

            NewRecords = false;
        }

        public bool Collect = true;

        public void RecordScore(float scoreAdd, int pindex, int slot)
        {
            if (Collect)
            {
                float scoreUse = 0;

                // A player's score never drops below zero. For example, a player at 30 who
                // receives -50 drops to 0, and scoreUse becomes -30, so the scene and team totals
                // fall by only 30 and ScoreLost grows by 30.
                if (scoreAdd + Players[pindex].Score <= 0)
                {
                    scoreUse = -Players[pindex].Score;
                    Players[pindex].Score = 0;
                }
                else
                {
                    scoreUse = scoreAdd;
                    Players[pindex].Score += scoreAdd;
                }

                Score += scoreUse;
                Teams[scene.Players[pindex].TeamID].Score += scoreUse;

                if (scoreUse > 0)
                {
                    Players[pindex].TotalScore += scoreUse;
                    Players[pindex].ScoreGains++;

                    // A slot below 0 adds the gain to the totals without crediting any slot.
                    if (slot >= 0)
                    {
                        Players[pindex].SlotScore[slot] += scoreUse;
                    }
                }
                else if(scoreUse < 0)
                {
                    // scoreUse is negative here, so subtracting its truncated value increases
                    // ScoreLost.
                    Players[pindex].ScoreLost -= (int)scoreUse;
                }

                if (scoreUse > Players[pindex].LargestScore)
                {
                    Players[pindex].LargestScore = scoreUse;
                }
            }
        }

        /// <summary>
        /// Clears only the running scores. TotalScore, ScoreGains, ScoreLost and LargestScore are
        /// kept.
        /// </summary>
        public void ResetScore()
        {
            if (Collect)
            {
                Score = 0;
                for (int i = 0; i < Players.Length; i++)
                {
                    Players[i].Score = 0;
                }
                for (int i = 0; i < Teams.Length; i++)
                {
                    Teams[i].Score = 0;
                }
            }
        }

        public void RecordItemUsed(int pindex, int slot, bool critical)
        {
            if (Collect)
            {
                ItemsUsed++;
                Players[pindex].ItemsUsed++;
                // slot indexes SlotsUsed, so it must be 0–3.
                Players[pindex].SlotsUsed[slot]++;

                if(critical)
                    Players[pindex].Criticals++;

                Teams[scene.Players[pindex].TeamID].ItemsUsed++;
            }
        }

        public void RecordTouchDestroy(int pindex, bool critical)
        {
            if (Collect)
            {
                if (critical)
                    Players[pindex].Criticals++;
            }
        }

        public int MaxBallCount { get; private set; }

        /// <summary>
        /// Keeps the highest BallCount seen across the calls made to this method.
        /// </summary>
        public void CheckBallCount()
        {
            if (Collect)
            {
                int current = scene.Stage.State.BallCount;

                if (current > MaxBallCount)
                {
                    MaxBallCount = current;
                }
            }
        }

        public int BallDestroys { get; private set; }

        public void RecordBallDestroyed(int pindex)
        {
            if (Collect)
            {
                BallDestroys++;

                // A negative pindex counts the destroy toward the scene total only.
                if (pindex >= 0)
                    Players[pindex].BallsDestroyed++;
            }
        }

        internal void RecordPowerup(int pindex)
        {
            if (Collect)
            {
                Players[pindex].PowerupsGained++;
            }
        }

        internal void RecordLootGather(int pindex)
        {
            if (Collect)
            {
                Players[pindex].LootGathered++;
            }
        }

        internal void RecordChain(int pindex, int chain)
        {
            // Unlike most Record methods, this one skips negative player indexes instead of
            // indexing the array with them.
            if (Collect && pindex >= 0)
            {
                if (Players[pindex].LargestChain < chain)
                    Players[pindex].LargestChain = chain;
            }
        }
        internal void RecordResourceUse(int pindex, int resource, float amount)
        {
            if (Collect)
            {
                Players[pindex].ResourcesUsed[resource] += amount;
            }
        }

        public TimeSpan PlayTime { get; private set; }
        public int PlayTimeSeconds { get; private set; }

        public bool PlayTimeRecorded { get { return scene.InputEnabled; } }

        /// <summary>
        /// Time builds up only while the scene has input enabled. Seconds are floored, so 59.9 s
        /// shows as 59.
        /// </summary>
        public void RecordPlayTime(GameTime gameTime)
        {
            if (PlayTimeRecorded && Collect)
            {
                PlayTime += gameTime.ElapsedGameTime;
                PlayTimeSeconds = (int)Math.Floor(PlayTime.TotalSeconds);
            }
        }
    }
}
