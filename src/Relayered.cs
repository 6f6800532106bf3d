using System;
using System.Collections.Generic;

/// <summary>
/// Something on the floor that is drawn in depth order with its neighbours. CompareTo gives 1 when
/// the other lies behind this one, -1 when it lies in front, and 0 when they are not ordered.
/// </summary>
public interface Relayered : IComparable<Relayered> {
	List<Coord> GetCoords();
	void SetOrder(int order);
	RelayeredInfo GetRelayeredInfo();
	void AssignRelayeredInfo(RelayeredInfo newInfo);
}
