/*
 * Tracks one research project the AI may pursue. The full constructor or Init binds the spec,
 * looked up by id, to the company's ResearchProgress. Increment adds the AI's per-tick research
 * rate and reports whether the research is done. CompareTo orders projects by value, highest
 * first.
 */
using System;

public class AIResearch : IComparable<AIResearch>
{
    public int value;

    public bool inProg;

    public string id;

    private ResearchSpec spec;

    private ResearchProgress progress;

    public AIResearch()
    {
    }

    public AIResearch(ResearchSpec research, int value, CompanyData companyData)
    {
        spec = research;
        id = research.id;
        this.value = value;
        progress = companyData.research.GetProgressBySpec(spec);
    }

    /// <summary>
    /// Rebuilds spec and progress from the stored id for an instance made with the empty
    /// constructor; Increment, GetProgress and projectSize need them.
    /// </summary>
    public void Init(CompanyData companyData)
    {
        spec = Backbone.instance.store.researchById[id];
        progress = companyData.research.GetProgressBySpec(spec);
    }

    public void Assign()
    {
        inProg = true;
    }

    /// <summary>
    /// Writes into the shared progress object, so the company's research state advances too.
    /// </summary>
    public bool Increment(string aiName)
    {
        progress.progress += ResearchBox.GetProgressPerTick(aiName);
        if (progress.IsResearched())
        {
            return true;
        }
        return false;
    }

    public ResearchSpec GetResearch()
    {
        return spec;
    }

    public int GetProgress()
    {
        return progress.progress;
    }

    public int projectSize
    {
        get
        {
            return spec.projectSize;
        }
    }

    public int CompareTo(AIResearch other)
    {
        if (value > other.value)
        {
            return -1;
        }
        if (value < other.value)
        {
            return 1;
        }
        return 0;
    }
}
