/*
 * Feeds a puzzle scene with fixed waves of target balls read from a flat array of numbers.
 * PredefinedTargets registers itself for per-frame updates, parses the progression type and the
 * wave count, and lets each wave parse its own slice. It spawns the first wave at once. Each
 * Update then spawns the next wave when the current one is cleared, and Finished becomes true once
 * the last wave has been spawned.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Dalvaria.Sprites;
using Dalvaria.Savefiles;
using Dalvaria.Utils;
using BefuddledBears.Puzzle.Controllers;
using BefuddledBears.Puzzle.PhysicsObjects;
using BefuddledBears.Puzzle.Stage;
using BefuddledBearsSettings;

namespace BefuddledBears.Puzzle.Driver {
	/// <summary>
	/// Mechanics for feeding pre-defined targets into the scene.
	/// </summary>
	class PredefinedTargets : IUpdateEachFrame {
		PredefinedTargetWave[] waves;
		ScenePuzzle scene;
		/// <summary>
		/// Index of the spawned wave; it stays -1 until Read calls SpawnNext, which increments it
		/// before spawning.
		/// </summary>
		int onWave = -1, progressionType;
		bool complete;
		BallAttractor attr;
		public bool Finished { get; private set; }

		public PredefinedTargets(ScenePuzzle scene, BallAttractor attr) {
			this.scene = scene;
			this.attr = attr;
			Finished = false;
			scene.Driver.Updatable.Add(this);
		}

		public void Read(double[] p) {
			progressionType = DriverManager.DoubleToInt(p[0]);
			int numWaves = DriverManager.DoubleToInt(p[1]);
			waves = new PredefinedTargetWave[numWaves];
			// Each wave reads from the offset it is given and returns the index just past its
			// data, so the waves are packed back to back after the two header values.
			int offset = 2;
			for (int w = 0; w < numWaves; w++) {
				waves[w] = new PredefinedTargetWave();
				offset = waves[w].Read(p, offset);
			}
			SpawnNext();  //first wave
		}

		void SpawnNext() {
			onWave++;
			attr.Rotation = 0;
			waves[onWave].Spawn(scene);
			if (scene.State == ScenePuzzleState.Play) {
				scene.Stage.Animator.Play("ProjBlasts1", "bomb", 1, 0.33f, PuzzleStage.WorldCenter, 0f);
				scene.SFXBank.Play(PuzzleStage.SFX_Spawn, 1, 0);
			}
			// Set once the last wave has spawned; Update copies it into Finished on the next frame
			// and stops spawning.
			complete = onWave + 1 == waves.Length;
		}

		#region IUpdatable Members

		public void Update(GameTime gameTime) {
			Finished = complete;
			if (!Finished) {
				bool nextLaunch = false;
				switch (progressionType) {
					case 0:  //all destroyed
						// Type 0 waits until every ball is gone. Type 1 waits until every
						// remaining ball has crumbled, then queues them all for deactivation
						// before the next spawn. Any other value never advances.
						nextLaunch = scene.Stage.State.BallCount == 0;
						break;
					case 1:  //all crumbled
						nextLaunch = scene.Stage.State.CrumbledCount == scene.Stage.State.BallCount;
						if (nextLaunch) foreach (BallScoring ball in scene.Stage.BallScoringCollection) scene.ChangeManager.Deactivate.Add(ball);
						break;
				}
				if (nextLaunch) SpawnNext();
			}
		}

		#endregion
	}

	/// <summary>
	/// Container for a single wave of targets in a scene
	/// </summary>

	class PredefinedTargetWave {
		int rings;
		BallColor[] colors;
		int maxHealth;
		int[] damages;

		public PredefinedTargetWave() { }

		public int Read(double[] p, int offset) {
			//parse the wave definition
			rings = DriverManager.DoubleToInt(p[  offset  ]);
			maxHealth = DriverManager.DoubleToInt(p[offset + 1]);
			// A hex of this many rings holds 6·(1+2+…+rings) balls; for example, rings 2 gives
			// 6·3·2/2 = 18, and zero rings gives none.
			int numBalls = 6 * (rings + 1) * (rings) / 2;
			colors = new BallColor[numBalls];
			damages = new int[numBalls];
			for (int b = 0; b < numBalls; b++) {
				// Each ball takes two numbers after the two wave header values: a colour-order
				// index and remaining health. Health is stored as damage = maxHealth − health, so
				// a max of 3 and a health of 1 gives damage 2.
				int cindex = offset + 2 + b * 2;
				colors[b] = BallColorTools.ColorOrder[	DriverManager.DoubleToInt(p[  cindex	])];
				damages[b] =			maxHealth - DriverManager.DoubleToInt(p[  cindex+1	])	;
			}
			return offset + 2 + numBalls * 2;
		}

		public void Spawn(ScenePuzzle scene) {
			int index = 0;
			// The spawner calls the delegate with an offset and a rotation for each ball it
			// places, and index walks the parsed arrays in that call order.
			HexBallSpawner.SpawnInHex(scene, delegate(Vector2 p, float r) {
				BallScoring ball = BallScoring.Retrieve(scene);
				ball.WorldPosition = p + PuzzleStage.WorldCenter;
				ball.Rotation = r;
				ball.Color = colors[index];
				ball.MaxDamage = maxHealth;
				ball.CurrentDamage = damages[index];
				scene.ChangeManager.Activate.Add(ball);
				index++;
			}, Vector2.Zero, rings);
		}

	}
}
