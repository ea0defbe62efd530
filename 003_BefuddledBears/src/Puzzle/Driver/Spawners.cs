/*
 * Holds the ISpawner policies that SpawnManager polls once per frame for how many balls to spawn.
 * Most of them count down elapsed seconds and return one spawn when the countdown runs out.
 * SpawnerMaintain instead tops the board up to a target count, and SpawnerWaves also moves the
 * SpawnManager's spawn point before each spawn it requests. A countdown that is never set by
 * Start, FigureRemaining or Period begins at zero and fires on the first poll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalvaria.Utils;
using Microsoft.Xna.Framework;
using BefuddledBears.Puzzle.Stage;

namespace BefuddledBears.Puzzle.Driver
{
	class SpawnerDummy : ISpawner
	{
		public int ShouldSpawn(GameTime gameTime)
		{
			return 0;
		}
	}

	class SpawnerConstant : ISpawner
	{
		private double period;
		public double Period
		{
			get { return period; }
			set
			{
				period = value;
				// Setting Period also restarts the countdown.
				remaining = value;
			}
		}
		private double remaining;

		public int ShouldSpawn(GameTime gameTime)
		{
			remaining -= gameTime.ElapsedGameTime.TotalSeconds;
			if ( remaining < 0 )
			{
				// Adding the period keeps the overshoot: with period 2 and 0.5 s frames, the fifth
				// frame reaches -0.5, spawns, and leaves 1.5. At most one spawn is returned per
				// frame.
				remaining += period;
				return 1;
			}
			return 0;
		}
	}

	class SpawnerWindow : ISpawner
	{
		private const double INCREMENT = 0.1;
		private double remaining;

		public double MaxPeriod;
		public double MinPeriod;
		public System.Random Random;

		public void FigureRemaining()
		{
			// Uniform draw between MinPeriod and MaxPeriod; Random must be assigned first.
			remaining = MinPeriod + Random.NextDouble() * ( MaxPeriod - MinPeriod );
		}

		public int ShouldSpawn(GameTime gameTime)
		{
			remaining -= gameTime.ElapsedGameTime.TotalSeconds;
			if ( remaining < 0 )
			{
				FigureRemaining();
				return 1;
			}
			return 0;
		}
	}

	class SpawnerMaintain : ISpawner
	{
		private double remaining;
		ScenePuzzle scene;

		public int MaintainCount;
		public double Spacing;

		public SpawnerMaintain(ScenePuzzle scene)
		{
			this.scene = scene;
		}

		public int ShouldSpawn(GameTime gameTime)
		{
			if ( remaining > 0 )
			{
				remaining -= gameTime.ElapsedGameTime.TotalSeconds;
			}
			// Incoming spawns count too, so balls still in their delay are not asked for again;
			// with MaintainCount 5, three balls and one incoming, missing is 1.
			int missing = MaintainCount - ( scene.Stage.State.BallCount + scene.Stage.State.IncomingSpawnCount );
			if ( remaining <= 0 && missing > 0 )
			{
				// With Spacing above zero, one ball is returned and the next waits Spacing
				// seconds; otherwise every missing ball is asked for in the same frame.
				if ( Spacing > 0 ) // One at a time
				{
					remaining = Spacing;
					return 1;
				}
				else // Just them all
				{

					return missing;
				}
			}
			return 0;
		}
	}

	class SpawnerIncreasing : ISpawner
	{
		public double SpawnPeriodStart;
		public double SpawnPeriodIncrement;
		public double IncreasePeriod;
		public int SpawnPeriodNumIncreases;

		private int incrCounter;
		private double spawnRemaining;
		private double incrRemaining;

		public void Start()
		{
			spawnRemaining = SpawnPeriodStart;
			incrCounter = 0;
			incrRemaining = IncreasePeriod;
		}

		public int ShouldSpawn(GameTime gameTime)
		{
			incrRemaining -= gameTime.ElapsedGameTime.TotalSeconds;
			if ( incrRemaining <= 0 )
			{
				incrRemaining = IncreasePeriod;
				if ( incrCounter < SpawnPeriodNumIncreases )
				{
					incrCounter++;
				}
			}

			spawnRemaining -= gameTime.ElapsedGameTime.TotalSeconds;
			if ( spawnRemaining <= 0 )
			{
				// The grown period applies only from the next spawn on; with start 2, increment
				// -0.2 and five increases allowed, it bottoms out at 1.0 second.
				spawnRemaining = SpawnPeriodStart + SpawnPeriodIncrement * incrCounter;
				return 1;
			}
			return 0;
		}
	}

	class SpawnerWaves : ISpawner
	{
		public double WaveSeparation;
		public double SpawnSeparation;
		public int SpawnsPerWave;
		public bool ForceWaveOnDestroyed;

		public enum WaveTypes
		{
			Ring,
			Center,
			Bunches,
			Radial
		}

		public readonly List<WaveTypes> Types = new List<WaveTypes>();
		private bool inWave = false;
		private WaveTypes currentWave;
		private double timeLeft;
		private int spawnsLeft;

		ScenePuzzle scene;

		public SpawnerWaves(ScenePuzzle scene)
		{
			this.scene = scene;
		}

		internal void Start()
		{
			inWave = false;
			timeLeft = WaveSeparation;
		}

		private void StartWave()
		{
			inWave = true;
			// Types must be non-empty; each wave picks one uniformly.
			currentWave = Types[scene.Random.Next( Types.Count )];
			spawnsLeft = SpawnsPerWave;
			FigureSpawn();
		}

		private void FigureSpawn()
		{
			// Zero-based index of the spawn being set up, from 0 to SpawnsPerWave - 1.
			int spawned = SpawnsPerWave - spawnsLeft;
			SpawnManager sm = scene.Driver.SpawnManager;
			switch(currentWave)
			{
				case WaveTypes.Ring:
					// Spawns are spread evenly around radius 8.5, and SpawnDistance 0 puts each
					// exactly on its point; with eight per wave they sit 45 degrees apart.
					sm.Position = DalvariaMath.RotationVectorAround( MathHelper.TwoPi / SpawnsPerWave * spawned, 8.5f, PuzzleStage.WorldCenter );
					sm.SpawnDistance = 0;
					break;

				case WaveTypes.Bunches:
					// Six clusters at radius 7.5 with ceil(SpawnsPerWave/6) spawns each; with 12
					// spawns, 0-1 go to cluster 0 and 2-3 to cluster 1, while 8 spawns use only
					// clusters 0 to 3.
					int index = spawned / (int)Math.Ceiling(SpawnsPerWave/6d);
					sm.Position = DalvariaMath.RotationVectorAround( MathHelper.TwoPi / 6 * index, 7.5f, PuzzleStage.WorldCenter );
					sm.SpawnDistance = 0.5f;
					break;

				case WaveTypes.Center:
					sm.Position = PuzzleStage.WorldCenter;
					sm.SpawnDistance = 0.1f;
					break;

				case WaveTypes.Radial:
					sm.Position = PuzzleStage.WorldCenter;
					sm.SpawnDistance = 8.5f;
					break;
			}

			--spawnsLeft;
			timeLeft = SpawnSeparation;
		}

		public int ShouldSpawn( Microsoft.Xna.Framework.GameTime gameTime )
		{
			timeLeft -= gameTime.ElapsedGameTime.TotalSeconds;
			if ( timeLeft <= 0 )
			{
				if ( inWave ) // Continue    in wave
				{
					// FigureSpawn runs before SpawnManager performs the spawn returned here, so
					// its Position and SpawnDistance apply to that spawn and stay set afterward.
					FigureSpawn();
					
					// StartWave covers the first spawn and each call here one more, so a wave
					// yields SpawnsPerWave spawns in all.
					if ( spawnsLeft <= 0 ) // End Wave
					{
						inWave = false;
						timeLeft = WaveSeparation;
					}
				}
				else // Start Wave
				{
					StartWave();
				}
				return 1;
			}
			else if ( ForceWaveOnDestroyed && !inWave && scene.Stage.State.BallCount + scene.Stage.State.IncomingSpawnCount == 0 )
			{
				// With ForceWaveOnDestroyed, an empty board skips the rest of the wave separation.
				StartWave();
				return 1;
			}
			return 0;
		}
	}
}
