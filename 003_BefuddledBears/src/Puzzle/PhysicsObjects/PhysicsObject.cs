/*
 * Abstract base for puzzle objects that take part in the Farseer simulation, pairing an optional
 * Body with a cached position and an Active flag that starts false. Swapping the body keeps the
 * object in place, and WorldPosition reads and writes the body when one is attached and the cache
 * otherwise.
 */
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using BefuddledBears.Puzzle.Stage;

namespace BefuddledBears.Puzzle.PhysicsObjects
{
	public abstract class PhysicsObject : IDeactivatable
	{
		/// <summary>
		/// General object that participates in the physics simulation.
		/// </summary>

		public Body Body
		{
			get { return body; }
			protected set
			{
				// The outgoing body's position is saved and its back-link cleared, then the new
				// body receives the link and that position, so a body at (3, 2) replaced by a
				// fresh one leaves the new body at (3, 2).
				if (body != null)
				{
					body.UserData = null;
					pos = body.Position;
				}

				body = value;

				if (body != null)
				{
					body.UserData = this;
					body.Position = pos;
				}
			}
		}

		public bool Active { get; private set; }

		public virtual Vector2 WorldPosition
		{
			get
			{
				if (Body != null)
					return body.Position;
				return pos;
			}
			set
			{
				pos = value;

				if (Body != null)
					Body.Position = pos;
			}
		}

		protected ScenePuzzle Scene { get; private set; }

		protected PuzzleStage Stage { get { return Scene.Stage; } }

		private Body body;
		private Vector2 pos;

		public PhysicsObject(ScenePuzzle scene)
		{
			Scene = scene;

			Active = false;
		}

		public virtual void Activate()
		{
			Active = true;
		}

		public virtual void Deactivate()
		{
			Active = false;
		}
	}
}
