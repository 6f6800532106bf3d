using System.Collections.Generic;

/// <summary>
/// Depth links of one Relayered: the objects drawn in front of it (parents) and behind it
/// (children). Grid sorts a set by taking the objects with no parents first and releasing each
/// child once all its parents are taken.
/// </summary>
public class RelayeredInfo {

	private Relayered relayered;
	private HashSet<RelayeredInfo> parents = new HashSet<RelayeredInfo>();
	private HashSet<RelayeredInfo> children = new HashSet<RelayeredInfo>();
	private int parentCounter;

	public RelayeredInfo(Relayered relayered) {
		this.relayered = relayered;
	}

	/// <summary>
	/// Links this object and r both ways according to their order, and returns that order.
	/// </summary>
	public int CompareTo(Relayered r) {
		int result = relayered.CompareTo(r);
		RelayeredInfo other = r.GetRelayeredInfo();
		if (result > 0) {
			children.Add(other);
			other.parents.Add(this);
		} else if (result < 0) {
			parents.Add(other);
			other.children.Add(this);
		}
		return result;
	}

	/// <summary>
	/// Resets the count of parents not yet taken. True when there are none, so this is a root.
	/// </summary>
	public bool SetParentCounter() {
		parentCounter = parents.Count;
		return parentCounter == 0;
	}

	/// <summary>
	/// Called once this object is taken: each child whose parents are now all taken joins root.
	/// </summary>
	public void CycleChildren(List<Relayered> root) {
		foreach (RelayeredInfo child in children) {
			child.parentCounter--;
			if (child.parentCounter == 0) {
				root.Add(child.relayered);
			}
		}
	}

	public void RemoveReferences() {
		foreach (RelayeredInfo child in children) {
			child.parents.Remove(this);
		}
		foreach (RelayeredInfo parent in parents) {
			parent.children.Remove(this);
		}
		children.Clear();
		parents.Clear();
	}
}
