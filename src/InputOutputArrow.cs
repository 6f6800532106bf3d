using UnityEngine;

/// <summary>
/// The arrow drawn over a port of a piece of equipment, showing which way drugs go through it.
/// </summary>
public class InputOutputArrow : BigPharmaBase {
}
