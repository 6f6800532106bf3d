using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The research chart: a box per project at the spec's x and y. Clicking a project selects it and,
/// when it can start, puts the idle researchers it needs to work on it.
/// </summary>
public class ResearchMap : BigPharmaBase {
	private const float DEPTH = -0.01f;

	private Transform _container;
	public Transform container {
		get {
			if (_container == null) {
				_container = transform.Find("Boxes");
			}
			return _container;
		}
	}

	private List<ResearchBox> boxes = new List<ResearchBox>();
	private ResearchBox selectedBox;

	/// <summary>
	/// Projects the game disables get no box. Each box is named after its project, and the first
	/// starts selected.
	/// </summary>
	public void Init() {
		foreach (ResearchSpec spec in backbone.store.researchById.Values) {
			if (backbone.currentGame.disabledResearch != null && backbone.currentGame.disabledResearch.Contains(spec.id)) {
				continue;
			}
			ResearchBox box = backbone.CreateResearchBox();
			box.name = spec.id;
			box.transform.parent = container;
			box.transform.localPosition = new Vector3(spec.GetX(), spec.GetY(), DEPTH);
			box.SetSpec(spec, this);
			boxes.Add(box);
		}
		if (boxes.Count > 0) {
			Select(boxes[0], false);
		}
	}

	public void Select(ResearchBox box, bool start = true) {
		if (selectedBox != null) {
			selectedBox.SetSelected(false);
		}
		selectedBox = box;
		box.SetSelected(true);
		if (start) {
			StartResearch(box.spec);
		}
	}

	public ResearchSpec GetSelectedSpec() {
		return selectedBox != null ? selectedBox.spec : null;
	}

	/// <summary>
	/// Starts a project that is available and not yet under way, if enough researchers are idle.
	/// </summary>
	public void StartResearch(ResearchSpec spec) {
		CompanyData player = backbone.currentGame.playerData;
		ResearchProgress progress = player.research.GetProgressBySpec(spec);
		if (progress.progress >= 0 || !ResearchBox.IsAvailable(player, spec)) {
			return;
		}
		if (backbone.gameGUI.workforceManager.GetIdle(WorkforceType.RESEARCHER) < spec.projectSize) {
			backbone.notificationBox.SetText(SS("&notenoughresearchers>", spec.projectSize.ToString()));
			return;
		}
		progress.progress = 0;
		backbone.gameGUI.researchGUI.workforceHirer.UpdateValues();
		UpdateValues();
	}

	/// <summary>
	/// Finishes a project at once, whatever its state (the debug unlock). It gets the progress that
	/// ResearchData.NewGame gives starting research.
	/// </summary>
	public void DiscoverResearchExternal(ResearchSpec spec) {
		ResearchProgress progress = backbone.currentGame.playerData.research.GetProgressBySpec(spec);
		progress.progress = 1000000;
		OnResearchComplete(spec);
		backbone.gameGUI.researchGUI.workforceHirer.UpdateValues();
	}

	/// <summary>
	/// Applies the project's yields to the player and posts the message.
	/// </summary>
	public void OnResearchComplete(ResearchSpec spec) {
		backbone.currentGame.playerData.research.UnlockResearch(spec);
		backbone.gameGUI.messageQueue.AddResearchMessage(spec);
		UpdateValues();
	}

	public void UpdateValues() {
		foreach (ResearchBox box in boxes) {
			box.UpdateValues();
		}
	}
}
