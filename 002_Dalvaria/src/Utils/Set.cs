/*
 * A set of unique values, kept as the keys of a dictionary whose bool values are never read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dalvaria.Utils
{
    /// <summary>
    /// This set contains unique ObjTypes
    /// </summary>
    public class Set<ObjType> : ICollection<ObjType>
    {

        private Dictionary<ObjType, bool> hash;

        public int Count { get { return hash.Count; } }

        public Set(int amount)
        {
            hash = new Dictionary<ObjType, bool>();
        }

        public Set() : this(8) { }

        /// <summary>
        /// Duplicates in list collapse, so Count can be less than list.Count.
        /// </summary>
        public Set(IList<ObjType> list) : this(list.Count)
        {
            AddAll(list);
        }

        public Set(Set<ObjType> other) : this(other.Count)
        {
            UnionWith(other);
        }

        public void Add(ObjType obj)
        {
            // Uses indexer assignment, so adding an existing value changes nothing and does not
            // throw. A null value throws ArgumentNullException from the dictionary.
            hash[obj] = true;
        }

        /// <summary>
        /// Returns false when the value was not present.
        /// </summary>
        public bool Remove(ObjType obj)
        {
            return hash.Remove(obj);
        }

        public bool Contains(ObjType obj)
        {
            return hash.ContainsKey(obj);
        }

        public void AddAll(IList<ObjType> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                Add(list[i]);
            }
        }

        public void UnionWith(Set<ObjType> other)
        {
            foreach (ObjType obj in other)
            {
                Add(obj);
            }
        }

        /// <summary>
        /// Picks a uniform index with rand.Next(Count) and walks the keys to it, so the time taken
        /// grows with that index. On an empty set, Next(0) gives 0, the loop visits nothing and
        /// default(ObjType) is returned.
        /// </summary>
        public ObjType Random(Random rand)
        {
            int r = rand.Next(Count);
            int i = 0;
            foreach (ObjType t in this)
            {
                if (r == i) return t;
                i++;
            }
            return default(ObjType);
        }

        /// <summary>
        /// Returns the dictionary's struct enumerator, which foreach over a Set uses directly.
        /// Changing the set while enumerating throws InvalidOperationException.
        /// </summary>
        public Dictionary<ObjType, bool>.KeyCollection.Enumerator GetEnumerator()
        {
            return hash.Keys.GetEnumerator();
        }

        public void Clear()
        {
            hash.Clear();
        }

        /// <summary>
        /// Keys are copied in the dictionary's enumeration order, the same order Random counts
        /// through.
        /// </summary>
        public void CopyTo(ObjType[] array, int arrayIndex)
        {
            hash.Keys.CopyTo(array, arrayIndex);
        }

        public bool IsReadOnly { get { return false; } }

        System.Collections.Generic.IEnumerator<ObjType> System.Collections.Generic.IEnumerable<ObjType>.GetEnumerator()
        {
            return hash.Keys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return hash.Keys.GetEnumerator();
        }
    }
}
