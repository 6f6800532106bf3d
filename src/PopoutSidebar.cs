using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The panel that slides out beside the tool buttons. For a socket waiting to import it lists the
/// discovered ingredients, and picking one hands it to the tool picker, which gives it to the
/// socket; otherwise it is the build menu, listing the machines research has unlocked, and picking
/// one picks the machine tool for it.
/// </summary>
public class PopoutSidebar : BigPharmaBase {

	private const float SLIDE_DISTANCE = 3f;
	private const float SLIDE_TIME = 0.2f;
	private const float BUTTON_HEIGHT = 0.6f;

	public bool isOut = false;

	private List<PopoutButton> buttons = new List<PopoutButton>();

	/// <summary>
	/// Where the sidebar rests when in: its place in the prefab, taken before it first moves.
	/// </summary>
	private bool positionKnown = false;
	private Vector3 _inPosition;
	private Vector3 inPosition {
		get {
			if (!positionKnown) {
				_inPosition = transform.localPosition;
				positionKnown = true;
			}
			return _inPosition;
		}
	}

	private tk2dUIScrollableArea _scroller = null;
	public tk2dUIScrollableArea scroller {
		get {
			if (_scroller == null) {
				_scroller = transform.Find("Scroller").GetComponent<tk2dUIScrollableArea>();
			}
			return _scroller;
		}
	}

	private tk2dTextMesh _title = null;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

	/// <summary>
	/// Opening it while it is out fills it again, since it may have to change lists.
	/// </summary>
	public void Popout() {
		Fill();
		if (isOut) {
			return;
		}
		isOut = true;
		Slide(inPosition + new Vector3(SLIDE_DISTANCE, 0, 0));
	}

	public void Popin() {
		if (!isOut) {
			return;
		}
		isOut = false;
		Slide(inPosition);
	}

	private void Slide(Vector3 to) {
		RemoveTweens();
		Go.to(transform, SLIDE_TIME, new GoTweenConfig().localPosition(to, false).setEaseType(GoEaseType.QuadOut));
	}

	/// <summary>
	/// One button per discovered ingredient, in ingredient number order. Buttons are reused.
	/// </summary>
	private void Fill() {
		if (backbone.toolPicker.importSocket == null) {
			FillMachines();
			return;
		}
		title.text = SS("&chooseingredient>");

		List<DrugSpec> ingredients = new List<DrugSpec>();
		foreach (DrugSpec spec in backbone.currentGame.ingredientsByNumber.Values) {
			if (spec.IsDiscovered()) {
				ingredients.Add(spec);
			}
		}
		ingredients.Sort((a, b) => a.ingredientNumber.CompareTo(b.ingredientNumber));

		ShowButtons(ingredients.Count, (button, i) => {
			DrugSpec spec = ingredients[i];
			button.SetIngredient(spec, () => backbone.toolPicker.Import(spec));
		});
	}

	/// <summary>
	/// One button per machine research has unlocked, in the order of the equipment data. Each is
	/// named after its machine.
	/// </summary>
	private void FillMachines() {
		title.text = SS("&choosemachine>");

		List<EquipmentSpec> machines = new List<EquipmentSpec>();
		foreach (EquipmentSpec spec in backbone.store.equipmentSpecsById.Values) {
			if (spec.type == "machine" && backbone.currentGame.playerResearch.IsEquipmentUnlocked(spec)) {
				machines.Add(spec);
			}
		}

		ShowButtons(machines.Count, (button, i) => {
			EquipmentSpec spec = machines[i];
			button.SetMachine(spec, () => backbone.toolPicker.PickMachine(spec, button.uiItem));
		});
	}

	/// <summary>
	/// Picks the shown button at index (0 for Slot 1) as a click on it would; past the list's end
	/// nothing happens.
	/// </summary>
	public void PickSlot(int index) {
		if (index < buttons.Count && buttons[index].gameObject.activeSelf) {
			buttons[index].onClick();
		}
	}

	/// <summary>
	/// Shows count buttons one under another, each set up by set(button, index), and hides the
	/// rest. Buttons are made as needed and reused.
	/// </summary>
	private void ShowButtons(int count, Action<PopoutButton, int> set) {
		while (buttons.Count < count) {
			PopoutButton button = backbone.CreatePopoutButton();
			button.transform.parent = scroller.contentContainer.transform;
			buttons.Add(button);
		}
		for (int i = 0; i < buttons.Count; i++) {
			if (i < count) {
				buttons[i].gameObject.SetActive(true);
				buttons[i].transform.localPosition = new Vector3(0, -i * BUTTON_HEIGHT, 0);
				set(buttons[i], i);
			} else {
				buttons[i].gameObject.SetActive(false);
			}
		}
		scroller.ContentLength = count * BUTTON_HEIGHT;
	}
}
