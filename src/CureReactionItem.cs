/// <summary>
/// A reaction line of the cure info panel: its own prefab, laid out as ReactionItem.
/// </summary>
public class CureReactionItem : ReactionItem {
}
