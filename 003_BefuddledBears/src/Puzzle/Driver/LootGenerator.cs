/*
 * Spawns loot balls on a timer while the puzzle stage is not frozen, and registers itself for
 * per-frame updates on construction. Each spawn lands at a random angle on a circle of Radius
 * around the world center, with a random rotation and a type picked uniformly from Types. It is
 * then queued for activation through the change manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalvaria;
using Dalvaria.Utils;
using Dalvaria.Sprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BefuddledBears.Puzzle;
using BefuddledBears.Puzzle.Players;
using BefuddledBears.Puzzle.PhysicsObjects;
using BefuddledBears.Puzzle.Stage;

namespace BefuddledBears.Puzzle.Driver
{
	class LootGenerator : IUpdateEachFrame
	{
		public readonly List<LootType> Types;
		public double Period;

		ScenePuzzle scene;
		/// <summary>
		/// Starts at zero, so the first unfrozen update spawns at once unless Start has loaded
		/// Period.
		/// </summary>
		double remaining;
		public float Radius = 1;

		public LootGenerator(ScenePuzzle scene)
		{
			Types = new List<LootType>();
			this.scene = scene;
			scene.Driver.Updatable.Add( this );
		}

		public void Start()
		{
			remaining = Period;
		}

		public void Update(GameTime gameTime)
		{
			if ( scene.Stage.Frozen )
			{
				return;
			}

			remaining -= gameTime.ElapsedGameTime.TotalSeconds;
			if ( remaining <= 0 )
			{
				// Reset to Period rather than added to it, so any overshoot past zero is dropped.
				remaining = Period;
				// Types must hold at least one entry by the time this fires.
				BallLoot newLoot = scene.LootManager.Spawn(
					DalvariaMath.RotationVectorAround( (float)(scene.Random.NextDouble() * MathHelper.TwoPi), Radius, PuzzleStage.WorldCenter ),
					(float)( scene.Random.NextDouble() * MathHelper.TwoPi ),
					Types[scene.Random.Next( Types.Count )] );
				scene.ChangeManager.Activate.Add( newLoot );
			}
		}
	}
}
