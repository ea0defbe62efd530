/*
 * Resets the puzzle score repeatedly at a fixed period and shows a countdown to the next reset in
 * an objective display. The constructor hooks into the driver's per-frame updates and builds the
 * display. Period must be set before Initialize, which starts the timer, resets the score once and
 * writes the first countdown.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using BefuddledBears.Puzzle.HUD;
using Dalvaria.Utils;

namespace BefuddledBears.Puzzle.Driver
{
    class ResettingScore : IUpdateEachFrame, IObjDisplayManager
    {
        private ScenePuzzle scene;
        private ObjectiveDisplay display;
        private Timer timer;

        public int Period;

        public ResettingScore(ScenePuzzle scene, int objColor)
        {
            this.scene = scene;
            scene.Driver.Updatable.Add(this);
            scene.LoadSFX(DriverManager.SFX_Event);
            display = scene.HUD.ObjectiveDisplays.AddObjective(2, 10, -1);
            display.CompIcon.FrameName = "cooldown";
            display.FrameColor = objColor;
            display.CompStrings[0].NTStringBuilder.Append("Reset...");
            timer = new Timer(scene);
        }
        public int DisplaySide
        {
            get { return display.Side; }
            set { display.Side = value; }
        }
        public void NotifySplashIndex(int index)
        {
            display.StartupVisibleSplash = index;
        }
        public void Initialize()
        {
            timer.Start(Period, true);
            Start();
            RefreshDisplay();
        }
        public void RefreshDisplay()
        {
            // The second string holds the countdown; it is cleared, rewritten from the timer, and
            // then the strings are re-justified.
            display.CompStrings[1].NTStringBuilder.Clear();
            timer.Write(display.CompStrings[1].NTStringBuilder);
            display.JustifyStrings();
        }

        private void Start()
        {
            scene.RecordsKeeper.ResetScore();
            if (scene.State == ScenePuzzleState.Play)
            {
                // The sound plays only in Play state, so resets at other times are silent.
                scene.SFXBank.Play(DriverManager.SFX_Event, 1f, 0f);
            }
        }

        public void Update(GameTime gameTime)
        {
            if (timer.CheckComplete())
            {
                Start();
            }
            if (timer.CheckWrite())
            {
                RefreshDisplay();
            }
        }
    }
}
