using System.Collections.Generic;

/// <summary>
/// A dictionary whose indexer gives the default value (null for classes) for a missing key instead
/// of throwing. Setting works as in Dictionary.
/// </summary>
public class NullDictionary<K, V> : Dictionary<K, V> {

	public new V this[K key] {
		get {
			V value;
			TryGetValue(key, out value);
			return value;
		}
		set {
			base[key] = value;
		}
	}
}
