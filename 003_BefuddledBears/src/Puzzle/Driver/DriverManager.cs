/*
 * Drives a single puzzle match from setup to its ending. Startup builds the stage with a
 * StageCreator, either from a story act's driver settings or from a challenge rule and its chosen
 * options. Each frame, Update ticks the registered modules and then tests the end conditions in
 * list order. The first condition that is met runs ProcessEnding, which picks the players shown as
 * winners, freezes play, hides the HUD and stops record collection. It then sets ending, so later
 * frames only count endingTimer down before switching to results. Updatable, ObjDisplays and
 * Conditions are internal and are filled from outside this class.
 */
using System;
using System.Collections.Generic;
using BefuddledBears.Common;
using BefuddledBears.Puzzle.PhysicsObjects;
using BefuddledBears.Puzzle.Stage;
using BefuddledBearsSettings;
using Microsoft.Xna.Framework;
using Dalvaria.Utils;
using FarseerPhysics.Common;

namespace BefuddledBears.Puzzle.Driver
{
    internal class DriverManager : IUpdateEachFrame, IDisposable
    {
        /// <summary>
        /// The double is cast to float, and only values within MathUtils.FloatEquals' tolerance of
        /// 0 give false. So 0.0 becomes false, and 1.0 or -2.0 becomes true.
        /// </summary>
        public static bool DoubleToBool(double val)
        {
            return !MathUtils.FloatEquals((float)val, 0f);
        }

        /// <summary>
        /// Math.Round with no mode rounds midpoints to the even integer, so 2.5 gives 2, 3.5 gives
        /// 4 and 2.6 gives 3.
        /// </summary>
        public static int DoubleToInt(double val)
        {
            return (int)Math.Round(val);
        }


        public static readonly string SFX_Event = "Audio/snap";


        private readonly ScenePuzzle scene;

        internal readonly Set<IUpdateEachFrame> Updatable;
        internal readonly Set<IObjDisplayManager> ObjDisplays;
        internal readonly List<IDriverCondition> Conditions;

        internal SpawnManager SpawnManager;
        internal MessageAlert MessageAlert;
        internal MessageQueue MessageQueue;

        internal PredefinedTargets TargetWaves;
        /// <summary>
        /// True when there are no predefined target waves at all, or when the waves have all
        /// finished.
        /// </summary>
        internal bool LastTargetWave { get { return TargetWaves == null || TargetWaves.Finished; } }

        /// <summary>
        /// Once this is true, Update stops ticking modules and checking conditions, and only counts
        /// endingTimer down.
        /// </summary>
        public bool ending;
        public int HighScoreID = -1;
        /// <summary>
        /// This is the delay in seconds between the ending being triggered and the move to results.
        /// It is reduced by each frame's elapsed time and is never reset in this class.
        /// </summary>
        public double endingTimer = 3d;



        public DriverManager(ScenePuzzle scene)
        {
            this.scene = scene;

            Updatable = new Set<IUpdateEachFrame>();
            ObjDisplays = new Set<IObjDisplayManager>();
            Conditions = new List<IDriverCondition>();
        }

        /// <summary>
        /// The creator is disposed when the using block ends, so all stage building must happen
        /// inside the reader or interpreter call. In story mode the chain goes story DataIndex,
        /// then act ActIndex, then DriverID, and finally the DriverSettings entry.
        /// </summary>
        public void Startup()
        {
            using (StageCreator creator = new StageCreator(scene))
            {
                if (scene.Choices.Mode == ChoicesMode.Story)
                {
                    ChoicesStory story = scene.Choices.StoryChoices;
                    int driverID = scene.DataManager.StorySettings[story.DataIndex].Acts[story.ActIndex].DriverID;

                    DriverSettingsReader.Read(scene.DataManager.DriverSettings[driverID], creator);
                }
                else
                {
                    ChoicesChallenge challenge = scene.Choices.ChallengeChoices;
                    ChallengeInterpreter.Interpret(scene.DataManager, challenge.RuleID, challenge.OptionItemIDs, creator);
                }
            }
        }

        /// <summary>
        /// Asks every registered display module to redraw its current state before the splash is
        /// shown.
        /// </summary>
        internal void PreSplash()
        {
            foreach (IObjDisplayManager mod in ObjDisplays)
                mod.RefreshDisplay();
        }

        public void Update(GameTime gameTime)
        {
            int i;

            // End the game if flag tells me so
            if (ending)
            {
                endingTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                // This check runs every frame after the timer expires as well, so
                // TransitionPlayToResults(false) is called on each such frame until the scene
                // leaves play.
                if (endingTimer <= 0d)
                    scene.TransitionPlayToResults(false);
            }
            // Modules
            else
            {
                foreach (IUpdateEachFrame updatable in Updatable)
                    updatable.Update(gameTime);

                // An indexed loop that returns on the first met condition, so only one ending is
                // processed. Conditions later in the list are not checked once an earlier one is
                // met.
                for (i = 0; i < Conditions.Count; i++)
                    if (Conditions[i].IsMet())
                    {
                        ProcessEnding(Conditions[i]);

                        ending = true;

                        return;
                    }
            }
        }

        /// <summary>
        /// For a winning condition, a negative WinningTeam counts every active player as a winner.
        /// Otherwise only the active players whose TeamID equals WinningTeam count. Any other
        /// ending reports winner -1 and lists every active player.
        /// </summary>
        private void ProcessEnding(IDriverCondition condition)
        {
            List<int> players = new List<int>();
            int winningPlayerGroup;
            int slot, i;


            // Determine who won (Results)
            if (condition.IsWinningCondition)
            {
                winningPlayerGroup = condition.WinningTeam;

                scene.ResultsManager.SetWinner(winningPlayerGroup);

                // A player win
                for (i = 0; i < scene.PlayerManager.MaxPlayers; i++)
                    if (scene.PlayerManager.IsPlayerActive((PlayerIndex)i))
                        if (winningPlayerGroup < 0 || scene.Players[i].TeamID == winningPlayerGroup)
                            players.Add(i);

                scene.RecordsKeeper.IsWin = true;
            }
            else
            {
                scene.ResultsManager.SetWinner(-1);

                // A chump everyone lol
                for (slot = 0; slot < scene.PlayerManager.MaxPlayers; slot++)
                    if (scene.PlayerManager.IsPlayerActive((PlayerIndex)slot))
                        players.Add(slot);
            }

            // Choose an active player of a random winning group, and use that character
            int player = players[scene.Random.Next(players.Count)];


            SettingsCharacter character = scene.DataManager.CharacterSettings[scene.Players[player].BearID];

            // The splash shown on the results comes from whichever condition ended the match.
            scene.ResultsManager.SplashTexture = condition.EndSplash;


            // Freeze everything --
            foreach (PlayerBody pb in scene.Stage.PlayerBodies)
                if (pb != null)
                    pb.CancelMovement();
            // Bodies have their movement cancelled and input is turned off, so the stage stays
            // still during the ending countdown.
            scene.InputEnabled = false;

            // Hide HUD
            scene.HUD.Visible = false;

            // Halt data collection
            scene.RecordsKeeper.Collect = false;
        }


        public void Dispose()
        {
        }
    }
}
