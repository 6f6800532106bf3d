using UnityEngine;

/// <summary>
/// One company's progress on one research project, saved by id. progress is -1 while the project
/// has not been started, counts up in ResearchBox.PROGRESS_PER_DAY steps per day of work, and the
/// project is done once it reaches its duration. upgradeLevel counts the upgrades bought since.
/// </summary>
public class ResearchProgress
{
	public string id;
	public int progress;
	public int upgradeLevel;

	private ResearchSpec spec;

	public ResearchProgress() {
	}

	public ResearchProgress(int progress, string id) {
		this.progress = progress;
		this.id = id;
	}

	public ResearchProgress(int progress, ResearchSpec spec) {
		this.progress = progress;
		this.id = spec.id;
		this.spec = spec;
	}

	/// <summary>
	/// Looked up by id on first use, so loaded progress finds its spec.
	/// </summary>
	public ResearchSpec GetResearchSpec() {
		if (spec == null) {
			spec = SingletonPrefab<Backbone>.instance.store.researchById[id];
		}
		return spec;
	}

	public bool IsResearched() {
		return progress >= 0 && progress >= GetResearchSpec().GetAdjustedDuration() * ResearchBox.PROGRESS_PER_DAY;
	}
}
