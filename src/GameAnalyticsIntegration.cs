/// <summary>
/// A BigPharmaBase component with no members of its own.
/// </summary>
public class GameAnalyticsIntegration : BigPharmaBase
{
}
