/// <summary>
/// Tuning values for one AI personality, with a plan array and three leanings defaulting to 5.
/// </summary>
public class AISpec
{
    public string id;
    public int diversificationLeaning = 5;
    public int chasePlayer = 5;
    public int chaseUnique = 5;
    public AIPlan[] plan;
    public int maxConcMove;
    public double sideEffectDevalue;
    public double sellFactor;
    public int patentValueThreshold;
}
