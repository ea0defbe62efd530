/*
 * Every Period seconds of unfrozen stage time, gives Amount of resource Resource to each active
 * player who is not frozen. It registers with the scene's driver when constructed.
 */
using BefuddledBears.Puzzle.Stage;
using Dalvaria.Utils;
using Microsoft.Xna.Framework;
using BefuddledBears.Puzzle.Players;

namespace BefuddledBears.Puzzle.Driver {
  class GrantResources : IUpdateEachFrame {
    private ScenePuzzle scene;
    public int Resource;
    public float Amount;
    public double Period;

    public GrantResources(ScenePuzzle scene) {
      this.scene = scene;

      scene.Driver.Updatable.Add(this);
    }

    private double remaining;

    #region Hook Functions
    public void Start() {
      remaining = Period;
    }

    #region IUpdateEachFrame Members
    public void Update(GameTime gameTime) {
      if (scene.Stage.Frozen) {
        return;
      }

      remaining -= gameTime.ElapsedGameTime.TotalSeconds;
      // The countdown restarts at Period, dropping any overshoot. Without Start, remaining begins
      // at 0, so the first unfrozen frame grants at once.
      if (remaining < 0) {
        remaining = Period;

        for (int i = 0; i < scene.PlayerManager.MaxPlayers; i++) {
          if (scene.PlayerManager.IsPlayerActive((PlayerIndex)i) && !scene.Players[i].Frozen) {
            scene.Players.GainPowerAndDisplay(i, Resource, Amount);
          }
        }
      }
    }
    #endregion
    #endregion
  }
}
