using System.Collections.Generic;
using System.Linq;

namespace Dalvaria.Sprites
{
	/// <summary>
	/// A drawgroup that is rendered in the order placed in the list, as distinct 
	/// from being ordered by a comparator
	/// </summary>
	public class DrawGroupInordered : DrawGroupBase, IDrawGroupList
	{
		private List<IDrawGroup> groups;
		private GameComponentSprites root;

		#region Draw Groups

		/// <summary>
		/// Constructs a new drawgroup
		/// </summary>
		/// <param name="order">The draw order within the root container</param>
		/// <param name="root">The game container this is drawn in</param>
		public DrawGroupInordered( int order, GameComponentSprites root )
			: base( order, root )
		{
			this.root = root;
			groups = new List<IDrawGroup>();
		}

		public override void Draw()
		{
			foreach( IDrawGroup g in groups )
				g.Draw();
		}

		#endregion

		#region Draw Group Lists

		public void AddDrawGroup( IDrawGroup group )
		{
			// Adds and removes are dropped, not queued, while the root is drawing, so the list
			// never changes during the Draw enumeration.
			if( !root.IsDrawing )
				groups.Add( group );
		}

		public void RemoveDrawGroup( IDrawGroup group )
		{
			if( !root.IsDrawing )
				groups.Remove( group );
		}

		/// <summary>
		/// Draw order is insertion order, so there is nothing to sort.
		/// </summary>
		public void SortDrawGroupList()
		{
			//nope
		}

		#endregion
	}
}
