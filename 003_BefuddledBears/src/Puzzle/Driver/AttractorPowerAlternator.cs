/*
 * Registers with the scene's driver. On each unfrozen frame it sets Attractor's power to Amplitude
 * * cos(2π t / Period), where t is play time in seconds, so the power swings from +Amplitude to
 * -Amplitude and back once every Period seconds.
 */
using System;
using BefuddledBears.Puzzle.Stage;
using Dalvaria.Utils;
using Microsoft.Xna.Framework;
using BefuddledBears.Puzzle.Players;
using BefuddledBears.Puzzle.PhysicsObjects;
using Microsoft.Xna.Framework.Audio;

namespace BefuddledBears.Puzzle.Driver {
  class AttractorPowerAlternator : IUpdateEachFrame {
    private ScenePuzzle scene;
    public BallAttractor Attractor;
    public double Period;
    public double Amplitude;

    public AttractorPowerAlternator(ScenePuzzle scene) {
      this.scene = scene;

      scene.Driver.Updatable.Add(this);
    }

    public void Update(GameTime gameTime) {
      if (!scene.Stage.Frozen) {
        // With Period 4, t = 2 gives cos(π) = -1, the full negative power. While the stage is
        // frozen, the last value holds.
        Attractor.AttractivePower = (float)(Math.Cos(MathHelper.TwoPi * scene.RecordsKeeper.PlayTime.TotalSeconds / Period) * Amplitude);
      }
    }
  }
}
