/*
 * Wraps a List with an indexer whose setter grows the list on demand, plus helpers for the last
 * item, wholesale copying and ranged replacement.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dalvaria.Utils {
	
	public class MalleableList<IType> {
		
		private List<IType> list;
		
		public MalleableList() : base() {
			list = new List<IType>();
		}
		
		public MalleableList( IEnumerable<IType> start ) : base() {
			list = new List<IType>( start );
		}
		
		public IType this[ int index ] { 
			get { return list[ index ]; } 
			set { 
				while( list.Count <= index ) list.Add( default(IType) );
				list[ index ] = value; 
			}
		}
		
		public void Add( IType value ) {
			list.Add( value );
		}
		
		public void Remove( IType value ) {
			list.Remove( value );
		}
		
		public void RemoveAt( int index ) {
			list.RemoveAt( index );
		}
		
		public int Count { get { return list.Count; } }
		
		public IType[] ToArray() {
			return list.ToArray();
		}
		
		public IType Last { 
			get {
				// An empty list yields the default value instead of throwing.
				if( list.Count > 0 ) return list[ list.Count - 1 ];
				return default(IType);
			} 
		}
		
		public void Copy( IEnumerable<IType> collection ) { 
			list.Clear();
			list.AddRange( collection );
		}
		
		public void Replace( IList<IType> rlist, int start ) {
			// Writes through the indexer, so a range running past the end extends the list.
			for( int i = 0; i < rlist.Count; ++i ) this[ start + i ] = rlist[ i ];
		}
		
	}
}
