using System;
using System.Collections.Generic;

namespace Dalvaria.Sprites
{
	/// <summary>
	/// A drawgroup that is rendered in a specific order. Create your own comparator
	/// to specify the order! This will also guarantee that this group is sorted within
	/// its own group at least! Also, you should fire SortDrawGroupList() when you 
	/// change values that your comparator is based on.
	/// </summary>
	public class DrawGroupOrdered : DrawGroupBase, IDrawGroupList
	{
		private List<IDrawGroup> groups;
		private bool needsSort;
		private GameComponentSprites root;

		#region Draw Groups

		/// <summary>
		/// Constructs a new drawgroup
		/// </summary>
		/// <param name="order">The draw order within the root container</param>
		/// <param name="root">The game container this is drawn in</param>
		public DrawGroupOrdered( int order, GameComponentSprites root )
			: base( order, root )
		{
			this.root = root;
			groups = new List<IDrawGroup>();
		}

		public override void Draw()
		{
			// Sorting is deferred to the next Draw, so many adds or comparator changes between
			// frames cost a single sort.
			if( needsSort )
			{
				needsSort = false;
				groups.Sort( GameComponentSprites.Comparer );
			}

			foreach( IDrawGroup g in groups )
				g.Draw();
		}

		#endregion

		#region Draw Group Lists

		public void AddDrawGroup( IDrawGroup group )
		{
			// Ignored while the root is drawing, so Draw never enumerates a list being changed; a
			// dropped add is not retried.
			if( !root.IsDrawing )
			{
				groups.Add( group );
				SortDrawGroupList();
			}
		}

		public void RemoveDrawGroup( IDrawGroup group )
		{
			// Removing keeps the remaining order, so no resort is requested.
			if( !root.IsDrawing )
				groups.Remove( group );
		}

		public void SortDrawGroupList()
		{
			needsSort = true;
		}

		#endregion
	}
}
