using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalvaria.Cursor
{
	#region Top Snapshots

	/// <summary>
	/// A collection of all the target ICursorInteractives the CursorManager reported at the time
	/// of the constructor's call
	/// </summary>
	public class CursorSnapshotTop
	{
		/// <summary>
		/// Holds each top item once, even when several cursors are over it, and never holds null.
		/// </summary>
		private List<ICursorInteractive> tops;
		public CursorSnapshotTop( CursorManager cman )
		{
			tops = new List<ICursorInteractive>();

			//take a snapshot of current top selections
			for( int i = 0; i < cman.GetNumberCursors(); i++ )
			{
				ICursorInteractive top = cman.GetCursorOverTop( i );

				if( top != null && !tops.Contains( top ) )
					tops.Add( top );
			}
		}

		/// <summary>
		/// Gets the hit with the given index in the list
		/// </summary>
		/// <param name="index">Index between 0 and Count - 1</param>
		/// <returns>Corresponding ICursorInteractive</returns>
		public ICursorInteractive this[ int index ]
		{
			get { return tops[ index ]; }
		}

		/// <summary>
		/// Number of unique itemes in this list
		/// </summary>
		public int Count
		{
			get { return tops.Count; }
		}

		/// <summary>
		/// Testsw whether this list contains the given ICursorInteractive item
		/// </summary>
		/// <param name="inter">item to test for</param>
		/// <returns>true or false</returns>
		public bool Contains( ICursorInteractive inter )
		{
			return tops.Contains( inter );
		}

		/// <summary>
		/// Compares to ICursor Lists and sorts the results into the given 
		/// lists pensieve style.
		/// </summary>
		/// <param name="older">older list</param>
		/// <param name="newer">newer list</param>
		/// <param name="newOverList">out: items in newer but not in older</param>
		/// <param name="notOverList">out: items in older but not in newer</param>
		public static bool CompareSnapshots( CursorSnapshotTop older, CursorSnapshotTop newer, List<ICursorInteractive> newOverList, List<ICursorInteractive> notOverList )
		{
			bool changed = false;

			//items in tops but not current tops are removed
			for( int i = 0; i < older.Count; i++ )
			{
				if( !newer.Contains( older[ i ] ) )
				{
					notOverList.Add( older[ i ] );
					changed = true;
				}
			}

			//items in current tops but not tops are new
			for( int i = 0; i < newer.Count; i++ )
			{
				if( !older.Contains( newer[ i ] ) )
				{
					newOverList.Add( newer[ i ] );
					changed = true;
				}
			}

			return changed;
		}
	}

	/// <summary>
	/// Helper class that takes snapshots of CursorManagers to compare what changed between calls to 
	/// the Take() method
	/// </summary>
	public class CursorSnapshotTakerTop
	{
		#region Instance data
		private CursorSnapshotTop lastSnapshot;
		private CursorManager cman;

		private List<ICursorInteractive> newOver;
		private List<ICursorInteractive> notOver;

		#endregion

		#region Initialization

		/// <summary>
		/// Creates a new Taker helper class
		/// </summary>
		/// <param name="cman">CursorManager that is being watched</param>
		public CursorSnapshotTakerTop( CursorManager cman )
		{
			this.cman = cman;

			newOver = new List<ICursorInteractive>();
			notOver = new List<ICursorInteractive>();
		}

		#endregion

		/// <summary>
		/// Returns whether the set of top items changed since the previous call. On the first call
		/// every current top is reported as newly over, and true is returned even when there are
		/// none.
		/// </summary>
		public bool Take()
		{
			CursorSnapshotTop newer = new CursorSnapshotTop( cman );

			// Cleared on every call, so the Count and Get methods describe only the most recent
			// Take.
			newOver.Clear();
			notOver.Clear();

			bool changed;

			if( lastSnapshot == null )
			{
				changed = true;

				for( int i = 0; i < newer.Count; i++ )
					newOver.Add( newer[ i ] );
			}
			else
				changed = CursorSnapshotTop.CompareSnapshots( lastSnapshot, newer, newOver, notOver );

			// This snapshot becomes the baseline for the next comparison.
			lastSnapshot = newer;

			return changed;
		}

		public int CountNewOver()
		{
			return newOver.Count;
		}

		public ICursorInteractive GetNewOver( int index )
		{
			return newOver[ index ];
		}

		public int CountNotOver()
		{
			return notOver.Count;
		}

		public ICursorInteractive GetNotOver( int index )
		{
			return notOver[ index ];
		}
	}

	#endregion
}
