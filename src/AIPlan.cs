/// <summary>
/// Plain data for one entry of an AI's plan: a research id, an explore number, upgrade targets and
/// two auto flags.
/// </summary>
public class AIPlan
{
    public class IdValue
    {
        public string id;
        public int value;
    }

    public string research;
    public int explore;
    public IdValue upgradeResearch;
    public int upgradeIngredient;
    public bool autoUpgrade;
    public bool autoExplore;
}
