/*
 * Defines the end-of-round conditions that the puzzle driver polls through IsMet. Each one also
 * gives a Priority (1 when it is a winning condition, 2 otherwise, and always 0 for
 * ConditionAnyDestroyed), the winning team, and splash texture paths. ConditionScore records the
 * team that reached the limit. The others name the winner by calling
 * ConditionScore.FindHighestScoringTeam. ConditionItemUseLimit also adds itself to the driver's
 * per-frame updates, and there it freezes teams as they run out of uses.
 */
using System;
using Dalvaria.Utils;
using BefuddledBears.Common;

// NOTE! This file actually contains many different classes.

namespace BefuddledBears.Puzzle.Driver
{
    /// <summary>
    /// Condition class that wins or halts for a certain score.
    /// </summary>
    class ConditionScore : IDriverCondition
    {
        private ScenePuzzle scene;
        /// <summary>
        /// Stays -1 until IsMet finds a team at the limit, so WinningTeam reads -1 before that.
        /// </summary>
        private int winner = -1;

        public int Limit { get; set; }

        /// <summary>
        /// This takes lower priority over all other conditions.
        /// </summary>
        public int Priority
        {
            get
            {
                if (IsWinningCondition)
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
        }

        public bool IsWinningCondition { get; private set; }

        public int WinningTeam { get { return winner; } }

        public string StartSplash { get { return "Textures\\HUD\\Splash\\score"; } }

        public string EndSplash { get { return "Textures\\HUD\\Splash\\r-score"; } }

        public ConditionScore(ScenePuzzle scene, bool isWinning)
        {
            this.scene = scene;

            this.IsWinningCondition = isWinning;
        }

        /// <summary>
        /// True if met.
        /// </summary>
        public bool IsMet()
        {
            // Scans every team in RecordsKeeper.Teams, not only the active ones, and the lowest
            // index wins. With Limit 100 and scores 90, 120 and 150, team 1 is recorded.
            for (int i = 0; i < scene.RecordsKeeper.Teams.Length; i++)
            {
                if (scene.RecordsKeeper.Teams[i].Score >= Limit)
                {
                    winner = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The test is strict, so on a tie the first team in ActiveTeams order is kept. The result
        /// is -1 if there are no active teams or every score is -1 or lower.
        /// </summary>
        public static int FindHighestScoringTeam(ScenePuzzle scene)
        {
            float maxScore = -1;
            int maxAt = -1;

            foreach (int i in scene.Players.ActiveTeams)
            {
                if (scene.RecordsKeeper.Teams[i].Score > maxScore)
                {
                    maxScore = scene.RecordsKeeper.Teams[i].Score;
                    maxAt = i;
                }
            }

            return maxAt;
        }
    }

    /// <summary>
    /// Condition that checks how many objects are on the stage.
    /// </summary>
    class ConditionTargetLimit : IDriverCondition
    {
        private ScenePuzzle scene;

        public int Limit { get; set; }

        public int Priority { get { if (IsWinningCondition) { return 1; } else { return 2; } } }

        public bool IsWinningCondition { get; private set; }

        public int WinningTeam { get { return ConditionScore.FindHighestScoringTeam(scene); } }

        public string StartSplash { get { return "Textures\\HUD\\Splash\\ballmax"; } }

        public string EndSplash { get { return "Textures\\HUD\\Splash\\r-bcount"; } }

        public ConditionTargetLimit(ScenePuzzle scene, bool isWinning)
        {
            this.scene = scene;

            this.IsWinningCondition = isWinning;
        }

        public bool IsMet()
        {
            // The test is strict. With Limit 20, 20 balls is not met and 21 is.
            return scene.Stage.State.BallCount > Limit;
        }
    }

    /// <summary>
    /// Ends round if any team exceeds a number of shots.
    /// </summary>
    class ConditionItemUseLimit : IDriverCondition, IUpdateEachFrame
    {
        private ScenePuzzle scene;

        /// <summary>
        /// Keep a record of which teams exceeded the limit.
        /// </summary>
        private bool[] teamExceeded;

        /// <summary>
        /// Number of teams that did not exceed the limit.
        /// </summary>
        private int teamsLeft;

        public int Limit { get; set; }

        public int Priority { get { if (IsWinningCondition) { return 1; } else { return 2; } } }

        public bool IsWinningCondition { get; private set; }

        public int WinningTeam { get { return ConditionScore.FindHighestScoringTeam(scene); } }

        public string StartSplash { get { return "Textures\\HUD\\Splash\\itemuse"; } }

        public string EndSplash { get { return "Textures\\HUD\\Splash\\r-itemuse"; } }

        public ConditionItemUseLimit(ScenePuzzle scene, bool isWinning)
        {
            // Init.
            this.scene = scene;
            this.IsWinningCondition = isWinning;
            // Adds itself to the driver's per-frame updates so Update runs each frame and checks
            // item use.
            scene.Driver.Updatable.Add(this);

            // Initialize list.
            teamExceeded = new bool[scene.Players.ActiveTeams.Count];
            // Entries are indexed by position in ActiveTeams, not by team ID, so ActiveTeams must
            // keep its order and count after construction.
            for (int i = 0; i < teamExceeded.Length; i++)
            {
                teamExceeded[i] = false;
            }

            teamsLeft = scene.Players.ActiveTeams.Count;
        }

        /// <summary>
        /// Met only once every team has passed the limit and the stage has no projectiles left.
        /// </summary>
        public bool IsMet()
        {
            // Note: Also check there are not more projectiles on the stage
            // as it can take time to reset the queue, even with no combos.
            return teamsLeft == 0 && scene.Stage.State.ProjectileCount == 0;
        }

        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Once every team has passed the limit, the scan is skipped.
            if (teamsLeft > 0)
            {
                for (int i = 0; i < teamExceeded.Length; i++)
                {
                    int team = scene.Players.ActiveTeams[i];

                    // The flag check makes sure each team decrements teamsLeft only once. With
                    // Limit 10, the team is counted in the first frame where ItemsUsed reaches 10.
                    if (!teamExceeded[i] && scene.RecordsKeeper.Teams[team].ItemsUsed >= Limit)
                    {
                        teamExceeded[i] = true;
                        teamsLeft--;

                        // Terminate all players on this team.
                        foreach (int pindex in scene.Players.ActivePlayers)
                        {
                            if (scene.Players[pindex].TeamID == team)
                            {
                                // Freezes each player on that team and stops their body's
                                // movement.
                                scene.Players[pindex].Frozen = true;
                                scene.Stage.PlayerBodies[pindex].CancelMovement();
                            }
                        }                        
                    }
                }
            }
        }
    }

    /// <summary>
    /// Condition that checks to see if all targets have been destroyed after non-empty spawns.
    /// </summary>
    class ConditionAllDestroyed : IDriverCondition
    {
        private ScenePuzzle scene;

        public int Priority { get { if (IsWinningCondition) { return 1; } else { return 2; } } }

        public bool IsWinningCondition { get; private set; }

        public int WinningTeam { get { return ConditionScore.FindHighestScoringTeam(scene); } }

        public string StartSplash { get { return "Textures\\HUD\\Splash\\destroy"; } }

        public string EndSplash { get { return "Textures\\HUD\\Splash\\r-destroyed"; } }

        public ConditionAllDestroyed(ScenePuzzle scene, bool isWinning)
        {
            this.scene = scene;
            this.IsWinningCondition = isWinning;
        }

        public bool IsMet()
        {
            // Needs the final target wave to have been flagged and no balls to remain on the
            // stage.
            return scene.Driver.LastTargetWave && scene.Stage.State.BallCount == 0;
        }
    }

    /// <summary>
    /// Ends when all balls have come to rest.
    /// </summary>
    class ConditionAllCrumbled : IDriverCondition
    {
        private ScenePuzzle scene;

        public int Priority { get { if (IsWinningCondition) { return 1; } else { return 2; } } }

        public bool IsWinningCondition { get; private set; }

        public int WinningTeam { get { return ConditionScore.FindHighestScoringTeam(scene); } }

        public string StartSplash { get { return "Textures\\HUD\\Splash\\crumble"; } }

        public string EndSplash { get { return "Textures\\HUD\\Splash\\r-crumbled"; } }

        public ConditionAllCrumbled(ScenePuzzle scene, bool isWinning)
        {
            this.scene = scene;
            this.IsWinningCondition = isWinning;
        }

        public bool IsMet()
        {
            // Also true when no balls remain, because a count of 0 equals a crumbled count of 0.
            return scene.Driver.LastTargetWave && scene.Stage.State.BallCount == scene.Stage.State.CrumbledCount;
        }
    }

    /// <summary>
    /// Condition that ends or self winsif at least one target is destroyed.
    /// </summary>
    class ConditionAnyDestroyed : IDriverCondition
    {
        private ScenePuzzle scene;

        /// <summary>
        /// The priority is 0 whether or not this is a winning condition.
        /// </summary>
        public int Priority { get { return 0; } }

        public bool IsWinningCondition { get; private set; }

        public int WinningTeam { get { return ConditionScore.FindHighestScoringTeam(scene); } }

        public string StartSplash { get { if (IsWinningCondition) { return "Textures\\HUD\\Splash\\destroy"; } else { return "Textures\\HUD\\Splash\\nodestroy"; } } }

        public string EndSplash { get { return "Textures\\HUD\\Splash\\r-destroyed"; } }

        public ConditionAnyDestroyed(ScenePuzzle scene, bool isWinning)
        {
            this.scene = scene;
            this.IsWinningCondition = isWinning;
        }

        public bool IsMet()
        {
            // True as soon as RecordsKeeper counts at least one ball destroyed.
            return scene.RecordsKeeper.BallDestroys > 0;
        }
    }

    /// <summary>
    /// Condition that checks run time.
    /// </summary>
    class ConditionTimer : IDriverCondition
    {
        private ScenePuzzle scene;

        public TimeSpan Limit { get; set; }

        public int Priority { get { if (IsWinningCondition) { return 1; } else { return 2; } } }

        public bool IsWinningCondition { get; private set; }

        public int WinningTeam { get { return ConditionScore.FindHighestScoringTeam(scene); } }

        public string StartSplash { get { if (IsWinningCondition) { return "Textures\\HUD\\Splash\\survive"; } else { return "Textures\\HUD\\Splash\\time"; } } }

        public string EndSplash { get { return "Textures\\HUD\\Splash\\r-time"; } }

        public ConditionTimer(ScenePuzzle scene, bool isWinning)
        {
            this.scene = scene;
            this.IsWinningCondition = isWinning;
        }

        public bool IsMet()
        {
            // Play time must be strictly greater than Limit. Equal times are not enough.
            return scene.RecordsKeeper.PlayTime.CompareTo(Limit) > 0;
        }
    }
}
