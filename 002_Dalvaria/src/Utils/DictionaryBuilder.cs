using System.Collections.Generic;
using System.Linq;

namespace Dalvaria.Utils {
	/// <summary>
	///	for quickly writing a dictionary of known values, without having to call Add several times
	/// </summary>
	public class DictionaryBuilder {


		/// <summary>
		/// constructs a Dictionary from a list of [key, value] pairs.
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public static Dictionary<TKey, TValue> Build<TKey, TValue>(params object[] p) {
			Dictionary<TKey, TValue> rtn = new Dictionary<TKey, TValue>();
			// A trailing unpaired argument is ignored, so five arguments give two entries.
			for (int i = 0; i + 1 < p.Length; i += 2) {
				// A repeated key keeps its last value; an argument of the wrong type throws
				// InvalidCastException.
				rtn[(TKey)p[i]] = (TValue)p[i + 1];//pair [i] and [i + 1]
			}
			return rtn;
		}
	}
}
