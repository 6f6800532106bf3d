// Stand-in for the SparseCollections helper library: Sparse2DMatrix, a value per pair of keys that
// stores only the cells set to something other than the default value.
using System.Collections.Generic;

namespace SparseCollections {
	public class Sparse2DMatrix<TKey0, TKey1, TValue> {
		readonly Dictionary<KeyValuePair<TKey0, TKey1>, TValue> cells = new Dictionary<KeyValuePair<TKey0, TKey1>, TValue>();

		// The default value where unset; setting the default value clears the cell.
		public TValue this[TKey0 key0, TKey1 key1] {
			get {
				TValue value;
				return cells.TryGetValue(new KeyValuePair<TKey0, TKey1>(key0, key1), out value) ? value : default(TValue);
			}
			set {
				KeyValuePair<TKey0, TKey1> key = new KeyValuePair<TKey0, TKey1>(key0, key1);
				if (EqualityComparer<TValue>.Default.Equals(value, default(TValue))) {
					cells.Remove(key);
				} else {
					cells[key] = value;
				}
			}
		}

		// The values of the set cells.
		public IEnumerable<TValue> Values {
			get { return cells.Values; }
		}
	}
}
