/*
 * Creates scoring balls whenever its ISpawner controller asks for them, as long as the manager is
 * Active and the stage is not frozen. Each frame, Update takes a count from SpawnController and
 * calls Spawn that many times. Each spawn takes a ball from BallScoring.Retrieve, randomizes its
 * color and damage, and places it SpawnDistance from Position at a random angle. It then hands the
 * ball to a SpawnIncoming with DelayTime. Position and SpawnDistance are public, so spawners can
 * move the spawn point between spawns.
 */
using System;
using Dalvaria;
using Dalvaria.Utils;
using Microsoft.Xna.Framework;
using BefuddledBears.Puzzle.PhysicsObjects;
using BefuddledBears.Puzzle.Stage;

namespace BefuddledBears.Puzzle.Driver
{
	class SpawnManager : IUpdateEachFrame
	{
		ScenePuzzle scene;
		/// <summary>
		/// Weights keyed by color index 0 to 3; SetColorRatio sets them and Randomize draws from
		/// them to index BallColorTools.ColorOrder.
		/// </summary>
		private ProbabilityMap<int> colorPercs;

		public ProbabilityMap<int> ColorPercs { get { return colorPercs; } }

		public RangeInt MaxDamageRange { get; set; }
		public RangeInt StartDamageRange { get; set; }
		public bool Invincible;

		public bool Active { get; set; }
		public bool SpawnWithAnimation = true;
		public bool SpawnWithSFX = true;
		public float DelayTime = 0.5f;
		public float SpawnDistance = 8.5f;
		public Vector2 Position = PuzzleStage.WorldCenter;
		public ISpawner SpawnController;

		public SpawnManager( ScenePuzzle scene )
		{
			this.scene = scene;
			colorPercs = new ProbabilityMap<int>();
			// By default every ball starts with zero damage and has a max damage of one.
			StartDamageRange = new RangeInt( 0, 0 );
			MaxDamageRange = new RangeInt( 1, 1 );
			scene.Driver.Updatable.Add( this );
		}

		public void SetColorRatio( int r, int y, int b, int w )
		{
			colorPercs[0] = r;
			colorPercs[1] = y;
			colorPercs[2] = b;
			colorPercs[3] = w;
		}

		public void Randomize( BallScoring ball )
		{
			ball.Color = BallColorTools.ColorOrder[colorPercs.Get( scene.Random )];
			ball.MaxDamage = MaxDamageRange.Random( scene.Random );
			ball.CurrentDamage = StartDamageRange.Random( scene.Random );
			ball.Invincible = Invincible;
		}

		private void Spawn()
		{
			BallScoring ball = BallScoring.Retrieve( scene );
			Randomize( ball );
			ball.Rotation = (float)(scene.Random.NextDouble() * MathHelper.TwoPi);
			ball.WorldPosition = DalvariaMath.RotationVectorAround( (float)(scene.Random.NextDouble() * MathHelper.TwoPi), SpawnDistance, ref Position );
			SpawnIncoming.Retrieve( scene ).Start( ball, DelayTime );
		}

		public void DoSpawnEffects( BallScoring ball )
		{
			// Passes this manager's own animation and sound flags; the static overload lets
			// callers supply them directly.
			DoSpawnEffects( scene, ball, SpawnWithAnimation, SpawnWithSFX );
		}

		public static void DoSpawnEffects( ScenePuzzle scene, BallScoring ball, bool animate, bool sfx )
		{
			if ( animate )
			{
				scene.Stage.Animator.Play( "TargetAnims", "spawn", 1, 0.33f, ball.WorldPosition, ball.Rotation );
			}
			if ( sfx )
			{
				scene.SFXBank.Play( PuzzleStage.SFX_Spawn, 0.333f, 0 );
			}
		}

		public void Update( GameTime gameTime )
		{
			if ( scene.Stage.Frozen || !Active )
			{
				return;
			}

			// SpawnController must be assigned before the manager is Active; a count of zero or
			// less spawns nothing.
			int spawns = SpawnController.ShouldSpawn( gameTime );
			while ( spawns > 0 )
			{
				spawns--;
				Spawn();
			}
		}
	}
}
