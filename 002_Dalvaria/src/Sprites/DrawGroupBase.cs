using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
		
namespace Dalvaria.Sprites {
	/// <summary>
	/// Abstract class representing a grouping of any number of sprites to draw.
	/// </summary>
	public abstract class DrawGroupBase : IDrawGroup, IDisposable {
		/// <summary>
		/// This changes only through ChangeDrawOrder, which also resorts a list.
		/// </summary>
		int order;
		
		/// <summary>
		/// Abstract method for a draw group, intended to only draw
		/// Sprites with the appropriate SpriteManager and Order values.
		/// </summary>
		public abstract void Draw();
		
		/// <summary>
		/// Access to drawing order (opaque to external classes)
		/// </summary>
		public int DrawOrder { get { return order; } }
		
		GameComponentSprites gcs;
		/// <summary>
		/// Access to SpriteManager (opaque to external classes)
		/// </summary>
		public GameComponentSprites SpriteManager { get { return gcs; } }
		
		/// <summary>
		/// Constructor for a DrawGroupBase
		/// </summary>
		/// <param name="order">The order of drawing</param>
		/// <param name="gcs">The associated Sprite Manager</param>
		public DrawGroupBase( int order, GameComponentSprites gcs ) { 
			this.order = order;
			this.gcs = gcs;
		}
		
		/// <summary>
		/// Convenient notify for DrawGroup IDisposable
		/// </summary>
		public virtual void Dispose() {}
		
		/// <summary>
		/// Change the draw order for any list that contains this DrawGroup
		/// </summary>
		/// <param name="neworder">The new drawing order</param>
		/// <param name="parent">The drawing list containing it</param>
		public void ChangeDrawOrder( int neworder, IDrawGroupList parent ) {
			// The new order is stored before SortDrawGroupList runs. Only the given parent is
			// resorted; any other list holding this group is not notified.
			order = neworder;
			
			parent.SortDrawGroupList();
		}
		
	}
}
