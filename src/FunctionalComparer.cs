using System;
using System.Collections.Generic;

/// <summary>
/// An IComparer made from a comparison function, so a sort order can be written inline.
/// </summary>
public class FunctionalComparer<T> : IComparer<T> {

	private Func<T, T, int> comparer;

	public FunctionalComparer(Func<T, T, int> comparer) {
		this.comparer = comparer;
	}

	public int Compare(T x, T y) {
		return comparer(x, y);
	}
}
