using System;
using System.Linq;
using Dalvaria.Utils;
using BefuddledBears.Puzzle.HUD;
using BefuddledBears.Puzzle;

namespace BefuddledBears.Puzzle.Driver
{
    /// <summary>
    /// Driver class that performs alternating score multipliers with time out and in.
    /// </summary>
    class BonusPeriodic : IUpdateEachFrame, IObjDisplayManager
    {
        /// <summary>
        /// Alternates between an out phase lasting TimeOut and a bonus phase lasting TimeIn, driven
        /// by one countdown timer.
        /// </summary>
        private ScenePuzzle scene;
        private int messageIn;
        private int messageOut;
        private bool inBonus;
        private ObjectiveDisplay display;
        private Timer timer;

        public int DisplaySide { get { return display.Side; } set { display.Side = value; } }

        /// <summary>
        /// Time to stay out in seconds.
        /// </summary>
        public int TimeIn;

        /// <summary>
        /// Time to stay in in seconds.
        /// </summary>
        public int TimeOut;

        /// <summary>
        /// True to force target spawner to not spawn during bonus time.
        /// </summary>
        public bool DisableSpawnsDuringBonus;

        /// <summary>
        /// Extra multiplier to use during in seconds.
        /// If you give 2.0f, during the bonus time everything the players will gain double the amount of points
        /// in addition to their normal item score multiplier. You can set this to 0 to disable the bonus effects
        /// of the stage score multiplier.
        /// </summary>
        public float ScoreMultiplier = 1;

        /// <summary>
        /// Create an instance.
        /// </summary>
        public BonusPeriodic(ScenePuzzle scene, int objColor)
        {
            this.scene = scene;
            // Registered in the driver's update list here, so it ticks for the life of the scene.
            scene.Driver.Updatable.Add(this);
            // Loads the event sound up front so StartIn can play it.
            scene.LoadSFX(DriverManager.SFX_Event);

            display = scene.HUD.ObjectiveDisplays.AddObjective(2, 10, -1);
            display.CompIcon.FrameName = "bonus";
            display.FrameColor = objColor;

            messageIn = scene.HUD.DescWindow.Parse(scene.DataManager.FancyDescriptions[45]);
            messageOut = scene.HUD.DescWindow.Parse(scene.DataManager.FancyDescriptions[46]);

            timer = new Timer(scene);
        }

        public void NotifySplashIndex(int index)
        {
            display.StartupVisibleSplash = index;
        }

        /// <summary>
        /// Initialize for new round.
        /// </summary>
        public void Initialize()
        {
            // Each round begins outside the bonus, counting down TimeOut.
            StartOut();
            RefreshDisplay();
        }

        /// <summary>
        /// Refresh display to show time.
        /// </summary>
        public void RefreshDisplay()
        {
            // CompStrings[1] holds the countdown text and CompStrings[0] holds the phase label.
            display.CompStrings[1].NTStringBuilder.Clear();
            timer.Write(display.CompStrings[1].NTStringBuilder);

            display.JustifyStrings();
        }

        /// <summary>
        /// Switch to status and timer display.
        /// </summary>
        /// <param name="message">Text to display.</param>
        /// <param name="time">Time in seconds to count down.</param>
        private void UpdateDisplay(String message, int time)
        {
            // The timer restarts on every phase change, so the TimeIn and TimeOut fields are read
            // at each switch, not only once.
            timer.Start(time, false);

            display.CompStrings[0].NTStringBuilder.Clear();
            display.CompStrings[0].NTStringBuilder.Append(message);

            display.JustifyStrings();
        }

        private void StartOut()
        {
            inBonus = false;
            // The "In..." label counts down to the bonus, not out of it.
            UpdateDisplay("In...", TimeOut);
            scene.Driver.MessageAlert.Show(messageOut, 3.0);

            // Resets the global score multiplier so bonus scoring ends with the phase.
            scene.ItemManager.Scorer.GlobalMult = 1;

            if (DisableSpawnsDuringBonus)
            {
                // Spawning is touched only when the flag is set, so an unflagged driver leaves
                // SpawnManager alone.
                scene.Driver.SpawnManager.Active = true;
            }
        }

        private void StartIn()
        {
            inBonus = true;
            UpdateDisplay("Bonus!", TimeIn);
            scene.Driver.MessageAlert.Show(messageIn, 3.0);

            // A ScoreMultiplier of 0 gives no points during the bonus; the default of 1 leaves
            // scoring unchanged.
            scene.ItemManager.Scorer.GlobalMult = ScoreMultiplier;

            if (DisableSpawnsDuringBonus)
            {
                scene.Driver.SpawnManager.Active = false;
            }

            // The alert always shows, but the sound plays only in the Play state.
            if (scene.State == ScenePuzzleState.Play)
            {
                scene.SFXBank.Play(DriverManager.SFX_Event, 1, 0);
            }
        }

        /// <summary>
        /// Update logic.
        /// </summary>
        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Toggle between in and out bonus.
            if (timer.CheckComplete())
            {
                // Self loop.
                if (inBonus)
                {
                    // Each completion flips the phase, so the two phases loop for as long as
                    // updates continue.
                    StartOut();
                }
                else
                {
                    StartIn();
                }
            }

            // Refresh display.
            if (timer.CheckWrite())
            {
                // Runs after any phase switch, so the new countdown shows on the same frame.
                RefreshDisplay();
            }
        }
    }
}
