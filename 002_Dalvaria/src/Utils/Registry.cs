using System.Collections.Generic;
using System.Linq;

namespace Dalvaria.Utils {
	/// <summary>
	/// Maps ids from an ever-increasing counter to objects, so a removed id is never handed out
	/// again.
	/// </summary>
	public class Registry<ObjType> {
		Dictionary<int, ObjType> hash;

		int counter;
		public int Count { get { return hash.Count; } }

		/// <summary>
		/// An id that was never added or was removed throws KeyNotFoundException.
		/// </summary>
		public ObjType this[int index] { get { return hash[index]; } }
		
		/// <summary>
		/// initializes an empty object of type Dictionary<TKey, TValue>
		/// </summary>
		public Registry() {
			hash = new Dictionary<int, ObjType>();
			counter = 0;
		}

		/// <summary>
		/// adds an object to the table.  If the object is later removed, it will have an ID that is never used again.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns>a handle to use for obj</returns>
		public int Add(ObjType obj) {
			hash[counter] = obj;
			counter++;
			// Ids start at 0 and return the value just stored.
			return counter - 1;
		}
		/// <summary>
		/// removes the object with the given id from the table
		/// </summary>
		/// <param name="id"></param>
		/// <returns>true if the element identified by id was in the table, and now isn't; false if it wasn't</returns>
		public bool RemoveID(int id) {
			return hash.Remove(id);
		}
		/// <summary>
		/// searches for the specified id
		/// </summary>
		/// <param name="id"></param>
		/// <returns>true if the id is in the table, false otherwise</returns>
		public bool ContainsID(int id) {
			return hash.ContainsKey(id);
		}

		/// <summary>
		/// Enumeration yields the objects, not their ids; adding or removing during a foreach
		/// throws InvalidOperationException.
		/// </summary>
		public Dictionary<int, ObjType>.ValueCollection.Enumerator GetEnumerator() {
			return hash.Values.GetEnumerator();
		}
	}
}
