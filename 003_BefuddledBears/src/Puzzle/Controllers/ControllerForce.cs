/*
 * Queues linear impulses against bodies and applies the whole queue on the controller's next
 * Update, then empties it. AddPushAway builds each impulse as the unit vector from the source's
 * world position to the hit object's, scaled by power. Entries are applied in the order they were
 * added, and several entries for one body add together.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics;
using FarseerPhysics.DebugViews;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using BefuddledBears.Common;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Dalvaria; using System.IO;
using Dalvaria.Sprites;
using FarseerPhysics.Collision.Shapes;
using BefuddledBears.Puzzle.HUD;
using FarseerPhysics.Controllers;
using BefuddledBears.Puzzle.PhysicsObjects;
using Dalvaria.Utils;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.Players;
using FarseerPhysics.Dynamics.Contacts;

namespace BefuddledBears.Puzzle.Controllers
{
	public class ControllerForce : Controller
	{
		private ScenePuzzle scene;

		/// <summary>
		/// Pairs a body with the impulse vector it will receive when Apply runs.
		/// </summary>
		public struct WaitingForce
		{
			public Body Body;
			public Vector2 Force;
			public WaitingForce(Body body, ref Vector2 force)
			{
				this.Body = body;
				this.Force = force;
			}
			public void Apply()
			{
				Body.ApplyLinearImpulse(ref Force);
			}
		}
		public List<WaitingForce> WaitingForces;

		public ControllerForce(ScenePuzzle scene)
			: base(default(ControllerType))
		{
			this.scene = scene;
			this.WaitingForces = new List<WaitingForce>();
		}

		public void AddPushAway(PhysicsObject source, PhysicsObject hit, float power)
		{
			Vector2 v = hit.WorldPosition - source.WorldPosition;
			v.Normalize();
			// For example, source at (0, 0), hit at (3, 4) and power 10 give the direction (0.6,
			// 0.8) and the impulse (6, 8).
			v *= power;
			WaitingForces.Add(new WaitingForce(hit.Body, ref v));
		}

		public override void Update(float dt)
		{
			int i;
			for (i = 0; i < WaitingForces.Count; ++i)
			{
				// Each entry is applied as an impulse rather than a force, so its effect does not
				// scale with dt.
				WaitingForces[i].Apply();
			}
			// Clearing after the loop means each queued impulse takes effect on exactly one
			// Update.
			WaitingForces.Clear();
		}
	}
}
