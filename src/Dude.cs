using UnityEngine;

/// <summary>
/// A staff member shown on the game screen.
/// </summary>
public class Dude : BigPharmaBase {
}
