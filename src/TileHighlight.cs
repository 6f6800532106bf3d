using UnityEngine;

/// <summary>
/// A coloured square laid over one tile, e.g. to mark the tiles a drag will delete.
/// </summary>
public class TileHighlight : BigPharmaBase
{
}
