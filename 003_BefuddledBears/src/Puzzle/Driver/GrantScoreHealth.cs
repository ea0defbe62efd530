/*
 * Shows a HUD objective reading "Score in" with a countdown. Each time its timer completes, it
 * gives every active, unfrozen player score based on the stage's crumbled or undamaged count,
 * whichever Health selects. Each player's share is divided by the size of their team, so each team
 * receives the same total. Initialize starts the timer with Period and fills in the countdown
 * text, and Update refreshes that text whenever the timer calls for a write.
 */
using System.Linq;
using BefuddledBears.Puzzle.HUD;
using BefuddledBears.Puzzle.Players;
using BefuddledBears.Puzzle.Stage;
using Dalvaria.Utils;
using Microsoft.Xna.Framework;
using BefuddledBears.Puzzle.Controllers;
using BefuddledBearsSettings;

namespace BefuddledBears.Puzzle.Driver {
  public class GrantScoreHealth : IUpdateEachFrame, IObjDisplayManager {

    private ScenePuzzle scene;
    public HealthType Health;
    public float ScorePer;
    public int Period;
    private float[] scoreProportion;
    private ObjectiveDisplay display;
    private Timer timer;

    public GrantScoreHealth(ScenePuzzle scene, int objColor) {
      this.scene = scene;

      scene.Driver.Updatable.Add(this);
      scene.LoadSFX(DriverManager.SFX_Event);

      display = scene.HUD.ObjectiveDisplays.AddObjective(2, 9, -1); // bottom priority
      display.CompIcon.FrameName = "bonus";
      display.FrameColor = objColor;
      display.CompStrings[0].NTStringBuilder.Append("Score in");

      // Empty player slots get share 0, a team of two gives each member 0.5, and a solo player
      // gets 1. Every player's TeamID must be below NumTeams to index teamCounts.
      scoreProportion = new float[scene.PlayerManager.MaxPlayers];
      int[] teamCounts = new int[Common.GCBBPlayers.NumTeams];
      for (int i = 0; i < teamCounts.Length; i++) {
        teamCounts[i] = 0;
      }
      for (int i = 0; i < scoreProportion.Length; i++) {
        if (scene.Players[i] != null) {
          teamCounts[scene.Players[i].TeamID]++;
        }
      }
      for (int i = 0; i < scoreProportion.Length; i++) {
        scoreProportion[i] = 0;
        if (scene.Players[i] != null) {
          scoreProportion[i] = 1.0f / teamCounts[scene.Players[i].TeamID];
        }
      }

      timer = new Timer(scene);
    }

    public enum HealthType {
      Undamaged = 0, Crumbled = 1
    }

    public int DisplaySide {
      get { return display.Side; }
      set { display.Side = value; }
    }

    public void NotifySplashIndex(int index) {
      display.StartupVisibleSplash = index;
    }

    #region Hook Functions
    public void Initialize() {
      timer.Start(Period, true);
      RefreshDisplay();
    }
    public void RefreshDisplay() {
      display.CompStrings[1].NTStringBuilder.Clear();
      timer.Write(display.CompStrings[1].NTStringBuilder);
      display.JustifyStrings();
    }

    #region IUpdateEachFrame Members
    public void Update(GameTime gameTime) {
      if (timer.CheckComplete()) {
        // With ScorePer 10, Health set to Crumbled and CrumbledCount 3, the gain is 30, which a
        // two-member team splits as 15 each.
        float scoreGain = ScorePer * (Health == HealthType.Crumbled ? scene.Stage.State.CrumbledCount : scene.Stage.State.UndamagedCount);
        for (int i = 0; i < scene.PlayerManager.MaxPlayers; i++) {
          if (scene.PlayerManager.IsPlayerActive((PlayerIndex)i) && !scene.Players[i].Frozen) {

            // Players can become immune to zero point gains.
            if (scoreGain > 0 || !scene.Players[i].HasSpecial(SettingsAuraSpecial.ScoreGuard)) {
              scene.Players.GainScoreAndDisplay(i, -1, scoreGain * scoreProportion[i]);
            }
          }
        }
        // The sound plays on every completion, even when nobody scored.
        scene.SFXBank.Play(DriverManager.SFX_Event, 1, 0);
      }

      if (timer.CheckWrite()) {
        RefreshDisplay();
      }
    }
    #endregion
    #endregion
  }
}
