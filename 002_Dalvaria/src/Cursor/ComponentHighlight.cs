using Dalvaria.Cursor;
using Dalvaria.Sprites;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;


namespace Dalvaria.Cursor
{
	/// <summary>
	/// Subclass of ComponentSheet that adds highlighting state, revealing indexes and frame names
	/// that change based on the highlight state
	/// </summary>
	public class ComponentHighlight : ComponentSheet, IHighlightable
	{
		#region Instance data

		/// <summary>
		/// Either flag being set selects the highlit frame, so Highlit can be cleared while
		/// FreezeHighlit keeps the highlight on.
		/// </summary>
		private bool highlit;
		private bool permlit;

		private int normalIndex;
		private int highlitIndex;

		private string normalName;
		private string highlitName;

		#endregion

		#region Properties

		/// <summary>
		/// Is this tagged for highlighting?
		/// </summary>
		public bool Highlit
		{
			get { return highlit; }
			set
			{
				highlit = value;
				UpdateHighlight();
			}
		}

		/// <summary>
		/// Is this under an unbreakable, constant highlight?
		/// </summary>
		public bool FreezeHighlit
		{
			get { return permlit; }
			set
			{
				permlit = value;
				UpdateHighlight();
			}
		}

		/// <summary>
		/// The frame index corresponding to the standard state
		/// </summary>
		public int NormalIndex
		{
			get { return normalIndex; }
			set 
			{
				normalIndex = value;
				// An index and a name for the same state are exclusive: setting the index drops
				// the name.
				normalName = null;
				UpdateHighlight();
			}
		}

		/// <summary>
		/// The frame index corresponding to the highlit state
		/// </summary>
		public int HighlitIndex
		{
			get { return highlitIndex; }
			set 
			{
				highlitIndex = value;
				highlitName = null;
				UpdateHighlight();
			}
		}

		/// <summary>
		/// The normal frame name
		/// </summary>
		public string NormalName
		{
			get { return normalName; }
			set 
			{
				normalName = value;
				// -1 marks the index as unresolved, so UpdateHighlight looks the name up on the
				// sheet once a sheet is present.
				normalIndex = -1;
				UpdateHighlight();
			}
		}

		/// <summary>
		/// The highlight frame name
		/// </summary>
		public string HighlitName
		{
			get { return highlitName; }
			set
			{
				highlitName = value;
				highlitIndex = -1;
				UpdateHighlight();
			}
		}

		/// <summary>
		/// Re-evaluates the highlight status when the sheet is changed.
		/// </summary>
		public SpriteSheet Sheet
		{
			get { return base.Sheet; }
			set 
			{
				// Changing the sheet lets names set before any sheet existed resolve now.
				base.Sheet = value;
				UpdateHighlight();
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// The frame is only changed when both states have a usable index; otherwise the current
		/// frame is left as it is.
		/// </summary>
		private void UpdateHighlight()
		{
			//if a name wasn't directly set, find the index of the name on the sheet
			if( Sheet != null )
			{
				if( highlitIndex < 0 && highlitName != null )
					highlitIndex = Sheet.GetIndex( highlitName );

				if( normalIndex < 0 && normalName != null )
					normalIndex = Sheet.GetIndex( normalName );

				if( normalIndex >= 0 && highlitIndex >= 0 )
				{
					if( highlit || permlit )
						this.SetIndexAndName( highlitIndex, highlitName );

					else
						this.SetIndexAndName( normalIndex, normalName );
				}
			}
		}

		#endregion
	}
}
