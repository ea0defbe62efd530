using System;
using System.Collections.Generic;
	
namespace Dalvaria.Utils {
	/// <summary>
	/// Utility class representing a probability mapping using weighting.
	/// </summary>
	/// <typeparam name="Type">Type parameter indicating type of object probability is mapped to</typeparam>
	public class ProbabilityMap<Type> {
		private Dictionary<Type, int> weights;
		/// <summary>
		/// Invariant: this always equals the sum of the values in weights. The sum must fit in an
		/// int.
		/// </summary>
		private int totalWeight;
		
		/// <summary>
		/// Create a new (empty) probability map.
		/// </summary>
		public ProbabilityMap() {
			weights = new Dictionary<Type, int>();
			totalWeight = 0;
		}
		
		/// <summary>
		/// Get or set the weighting of a specific item.
		/// </summary>
		/// <param name="item">The item to find the weighting for</param>
		/// <returns>Weighting, setting to 0 is the same as removal</returns>
		public int this[ Type item ] {
			// Unknown items read as 0 here, whereas Weight throws for them.
			get { return weights.ContainsKey( item ) ? weights[ item ] : 0; }
			set {
				// Setting 0 on an unknown item does nothing, and negative values throw.
				// AddOrAdjust itself does not check the sign.
				if( value == 0 ) {
					if( weights.ContainsKey( item ) ) Remove( item );
				}
				else if( value > 0 ) AddOrAdjust( item, value );
				else throw new ArgumentException( "Weight cannot be negative" );
			}
		}
		
		/// <summary>
		/// Add an item to the map with a weight, but if the item is already being
		/// mapped, change the weighting.
		/// </summary>
		/// <param name="item">The item to add</param>
		/// <param name="weight">The weight to give it</param>
		public void AddOrAdjust( Type item, int weight ) {
			// The old weight is subtracted before the new one is added, so the total stays equal
			// to the sum.
			if( weights.ContainsKey( item ) ) totalWeight -= weights[ item ];
			weights[ item ] = weight;
			totalWeight += weight;
		}
		
		/// <summary>
		/// Remove an item from the map.
		/// </summary>
		/// <param name="item">The item to remove</param>
		public void Remove( Type item ) {
			// A missing item throws KeyNotFoundException before the total is touched.
			totalWeight -= weights[ item ];
			weights.Remove( item );
		}
		
		/// <summary>
		/// Remove all items from the map.
		/// </summary>
		public void Clear() {
			weights.Clear();
			totalWeight = 0;
		}
		
		/// <summary>
		/// Get an item from the map corresponding to a given value.
		/// </summary>
		/// <param name="rand">Random number generator used to pick the item.</param>
		/// <returns>Item corresponding to a value</returns>
		public Type Get( Random rand ) {
			// n lies in 0 to totalWeight - 1. With weights 3 and 1, three of the four values land
			// on the first item enumerated. When the map is empty, Next(0) returns 0 and the loop
			// is skipped. A negative total makes Next throw.
			int n = rand.Next( totalWeight );
			
			foreach( var pair in weights ) {
				n -= pair.Value;
				if( n < 0 ) return pair.Key;
			}
			
			// Reached only when the map is empty.
			return default( Type );
		}
		
		/// <summary>
		/// Get the weight of a given object.
		/// </summary>
		/// <param name="item">Object to find weight of</param>
		/// <returns>Weight, may throw an exception if object not found</returns>
		public int Weight( Type item ) { return weights[ item ]; }
	}
}
