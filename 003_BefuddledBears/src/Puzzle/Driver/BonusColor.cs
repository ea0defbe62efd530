/*
 * Runs a recurring bonus-colour objective in the puzzle scene. The constructor registers the
 * object for per-frame updates, adds a HUD objective display and parses four messages. Initialize
 * starts the timer with Period and picks the first colour. Each time the timer reports completion,
 * Start picks a random colour and shows its name and message. It then resets all four colour score
 * multipliers to 1, gives the chosen colour ScoreMultiplier, and can restore cached spawn ratios
 * while zeroing the bonus colour's spawn share.
 */
using System;
using System.Linq;

using Dalvaria.Utils;
using Microsoft.Xna.Framework.Audio;

using BefuddledBears.Common;
using BefuddledBears.Puzzle.HUD;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.Players;

namespace BefuddledBears.Puzzle.Driver {
    class BonusColor : IUpdateEachFrame, IObjDisplayManager {
        ScenePuzzle scene;
        ObjectiveDisplay display;
        int[] messages;
        int bonusColor;
        Timer timer;
        int[] spawnRatio;
        public int Period;
        public bool DisableSpawnsDuringBonus;
        public bool IncludeWild;
        public float ScoreMultiplier = 1f;

        /// <summary>
        /// Indexed by bonusColor. The same index picks the message and the spawn percentage, and
        /// through BallColorTools.ColorOrder it picks the score multiplier.
        /// </summary>
        string[] ColorStrings = new string[] { "Red", "Yellow", "Blue", "Wild" };
        public BonusColor(ScenePuzzle scene, int objColor) {
            this.scene = scene;
            scene.LoadSFX(DriverManager.SFX_Event);
            scene.Driver.Updatable.Add(this);
            display = scene.HUD.ObjectiveDisplays.AddObjective(2, 10, -1);
            display.CompIcon.FrameName = "bonus";
            display.FrameColor = objColor;
            messages = new int[4];
            for (int i = 0; i < 4; i++)
                messages[i] = scene.HUD.DescWindow.
                    Parse(scene.DataManager.FancyDescriptions[MessageIDs[i]]);
            spawnRatio = new int[4];
            timer = new Timer(scene);
        }

        /// <summary>
        /// Description IDs for the four colours, in ColorStrings order.
        /// </summary>
        static int[] MessageIDs = new int[] { 41, 42, 43, 44 };

        public int DisplaySide {
            get {
                return display.Side;
            }
            set {
                display.Side = value;
            }
        }
        public void NotifySplashIndex(int index) {
            display.StartupVisibleSplash = index;
        }
        /// <summary>
        /// Snapshot of the spawn percentages that Start restores when DisableSpawnsDuringBonus is
        /// set; without a call here first, spawnRatio stays all zero.
        /// </summary>
        public void CacheSpawnRatio() {
            for (int i = 0; i < 4; i++)
                spawnRatio[i] = scene.Driver.SpawnManager.ColorPercs[i];
        }
        public void Initialize() {
            timer.Start(Period, true);
            Start();
            RefreshDisplay();
        }
        public void RefreshDisplay() {
            display.CompStrings[1].NTStringBuilder.Clear();
            timer.Write(display.CompStrings[1].NTStringBuilder);
            display.JustifyStrings();
        }

        private void Start() {
            // Picks index 0 to 2 (Red, Yellow, Blue), or 0 to 3 when IncludeWild allows Wild.
            bonusColor = scene.Random.Next(IncludeWild ? 4 : 3);
            display.CompStrings[0].NTStringBuilder.Clear();
            display.CompStrings[0].NTStringBuilder.Append(ColorStrings[bonusColor]);
            display.JustifyStrings();
            scene.Driver.MessageAlert.Show(messages[bonusColor], 3.0);
            for (int i = 0; i < 4; i++) scene.ItemManager.Scorer.ColorMults[BallColorTools.ColorOrder[i]] = 1f;
            scene.ItemManager.Scorer.ColorMults[BallColorTools.ColorOrder[bonusColor]] = ScoreMultiplier;
            if (DisableSpawnsDuringBonus) {
                // Restoring the cached ratio before zeroing the new colour lets the previous bonus
                // colour spawn again.
                scene.Driver.SpawnManager.SetColorRatio(spawnRatio[0], spawnRatio[1],
                    spawnRatio[2], spawnRatio[3]);
                scene.Driver.SpawnManager.ColorPercs[bonusColor] = 0;
            }
            // The event sound plays only while the scene is in the Play state.
            if (scene.State == ScenePuzzleState.Play) scene.SFXBank.Play(
                DriverManager.SFX_Event, 1.0f, 0.0f);
        }

        public void Update(Microsoft.Xna.Framework.GameTime gameTime) {
            // Completion is checked before the text is written, so on a rollover the new colour is
            // set before the timer text refreshes.
            if (timer.CheckComplete()) Start();
            if (timer.CheckWrite()) RefreshDisplay();
        }
    }
}
