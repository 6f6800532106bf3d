using UnityEngine;

/// <summary>
/// Holds the staff members shown on the game screen.
/// </summary>
public class DudeManager : BigPharmaBase {
}
