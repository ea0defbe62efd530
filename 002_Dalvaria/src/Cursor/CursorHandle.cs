using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
		using ResizableRect=Dalvaria.Sprites.ResizableRect;

namespace Dalvaria.Cursor {
	/// <summary>
	/// Represents a handle on the screen which the cursor can interact with.
	/// </summary>
	public class CursorHandle : ResizableRect, ICursorInteractive, IDisposable {
		public IHighlightable Highlightable;
		/// <summary>
		/// Provide access to the cursor location.
		/// </summary>
		/// <value>The cursor rect.</value>
		public Rectangle CursorRect { get { return Rectangle; } }
		
		int order;
		CursorManager cman;
		/// <summary>
		/// Indicates the level of overlap priority for this interactive.
		/// </summary>
		/// <value>The order of overlap.</value>
		public int CursorOrder { 
			get { return order; }
			set { 
				order = value; 
				// Only an active handle is registered with the manager, so an inactive one changes
				// the field without telling it.
				if( active ) cman.NotifyInteractiveOrderChange( this ); 
			}
		}
		
		int forCursor = -1;
		/// <summary>
		/// "Unique identifier" for this handle, may appear on more than one.
		/// </summary>
		/// <value>The cursor unique.</value>
		public int CursorUnique {
			get { return forCursor; }
			set {
				forCursor = value; 
				// As with CursorOrder, the manager is told only while the handle is registered.
				if( active ) cman.NotifyInteractiveForCursorChange( this );
			}
		}
		
		bool active;
		/// <summary>
		/// True if this component must be managed, false otherwise.
		/// </summary>
		/// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
		public bool Active { 
			get { return active; } 
			set { 
				// The guard means the manager never sees two Add or two Remove calls in a row for
				// the same handle.
				if( active != value ) {
					active = value; 
					if( active ) cman.Add( this );
					else cman.Remove( this );
				}
			}
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Cursor.CursorHandle"/> class.
		/// </summary>
		/// <param name="hl">The Highlightable cursor feature associated with this Handle.</param>
		/// <param name="cman">The cursor manager handling this Handle.</param>
		public CursorHandle( IHighlightable hl, CursorManager cman ) : this( cman ) {
			Highlightable = hl;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Cursor.CursorHandle"/> class.
		/// </summary>
		/// <param name="cman">The cursor manager handling this Handle.</param>
		public CursorHandle( CursorManager cman ) {
			this.cman=cman;
		}
		
		protected override void RectChanged() {
			// ResizableRect calls this on every recompute or assignment. The manager hears about
			// it only while the handle is active.
			if( active ) cman.NotifyInteractiveRectChange( this );
		}
		
		public void Dispose() {
			// Going through Active deregisters the handle first. This must happen before cman is
			// nulled, because the setter uses it.
			Active = false;
			cman = null;
			Highlightable = null;
		}
	}
}
