using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The reactions part of the machine inspector: a panel beside it listing every effect that will
/// react in this machine, among the drugs the machine holds or has waiting at its inputs, and
/// what it turns into. The panel is at least as tall as the inspector content; with no reactions
/// it is hidden and has no height.
/// </summary>
public class Reactor : BigPharmaBase
{
	private const float WIDTH = 300f;
	private const float LINE_HEIGHT = 30f;
	private const float MARGIN = 20f;

	private tk2dSlicedSprite _background = null;
	public tk2dSlicedSprite background {
		get {
			if (_background == null) {
				_background = transform.Find("Background").GetComponent<tk2dSlicedSprite>();
			}
			return _background;
		}
	}

	private tk2dTextMesh _text = null;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _text;
		}
	}

	/// <summary>
	/// height is the inspector's content height as CleverGUI gives it (zero or negative).
	/// </summary>
	public void SetMachine(Machine machine, float height)
	{
		List<string> lines = new List<string>();
		List<DrugData> held = new List<DrugData>(machine.GetOldInputDrugs().Values);
		foreach (Drug d in machine.GetNewInputDrugs().Values) {
			if (d != null) {
				held.Add(d.data);
			}
		}

		EquipmentSpec spec = machine.equipmentSpec;
		foreach (DrugData data in held) {
			if (data == null) {
				continue;
			}
			foreach (Effect e in data.effects) {
				if (e == null) {
					continue;
				}
				ReactionSpec reaction = e.GetReaction();
				if (reaction != null && !spec.incinerator && reaction.CheckHow(spec.id, data.concentration, spec.outputType, data.effects)) {
					string product = reaction.product.Equals("none") ? SS("&none>") : SS("&" + reaction.product + ">");
					lines.Add(SS("&reactsinto>", SS("&" + e.id + ">"), product));
				}
			}
		}

		if (lines.Count == 0) {
			gameObject.SetActive(false);
			background.dimensions = new Vector2(WIDTH, 0f);
			return;
		}

		gameObject.SetActive(true);
		text.text = SS("&reactions>") + "\n" + string.Join("\n", lines.ToArray());
		float linesHeight = (lines.Count + 1) * LINE_HEIGHT + MARGIN * 2f;
		background.dimensions = new Vector2(WIDTH, Mathf.Max(-height * 100f, linesHeight));
	}
}
