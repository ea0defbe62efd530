/*
 * Abstract base for character-select subscenes that holds the owning scene and an active flag,
 * which Activate and Inactivate toggle. It declares hooks for layout, unlock refresh, sprite
 * updates, triggered input, player activation changes and cursor offset. An override that replaces
 * Activate or Inactivate without calling base leaves IsActive unchanged.
 */
using System;
using Dalvaria.Cursor;
using Microsoft.Xna.Framework;
using Dalvaria.Sprites;
using Microsoft.Xna.Framework.Graphics;

using BefuddledBearsSettings;
using BefuddledBears.Common;
using BefuddledBears.Puzzle.Driver;

namespace BefuddledBears.Selection
{
	public abstract class SCSSubsceneBase : IDisposable
	{
		protected SceneCharSelect Scene;
		private bool active;
		public bool IsActive
		{
			get
			{
				return active;
			}
		}

		public SCSSubsceneBase(SceneCharSelect scene)
		{
			Scene = scene;
		}

		public virtual void Activate()
		{
			active = true;
		}

		public virtual void Inactivate()
		{
			active = false;
		}

		public abstract void Dispose();

		public abstract void RefreshSpritePositions(ResizableRect screenBounds, ResizableRect sceneBounds);
		public abstract void RefreshUnlockables();
		public abstract void UpdateSprites();
		public abstract void HandleTriggeredInput(PlayerIndex playerIndex, SceneCharSelectButton button, Vector2 cursorPosition, CursorHandle cursorOver);
		public abstract void HandlePlayerActivationChange(PlayerIndex playerIndex, bool active);

		public abstract void UpdateCursorOffset(Vector2 offset);
	}
}
