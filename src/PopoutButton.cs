using UnityEngine;
using System;

/// <summary>
/// One entry of the popout sidebar: an ingredient with its picture and name, or a machine with its
/// name and price.
/// </summary>
public class PopoutButton : BigPharmaBase {

	public Action onClick;

	private tk2dUIItem _uiItem = null;
	public tk2dUIItem uiItem {
		get {
			if (_uiItem == null) {
				_uiItem = GetComponent<tk2dUIItem>();
			}
			return _uiItem;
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

	private tk2dSprite _drugBase = null;
	public tk2dSprite drugBase {
		get {
			if (_drugBase == null) {
				_drugBase = transform.Find("DrugBase").GetComponent<tk2dSprite>();
			}
			return _drugBase;
		}
	}

	private tk2dSprite _drugColor = null;
	public tk2dSprite drugColor {
		get {
			if (_drugColor == null) {
				_drugColor = transform.Find("DrugColor").GetComponent<tk2dSprite>();
			}
			return _drugColor;
		}
	}

	void Awake() {
		uiItem.OnClick += () => onClick();
	}

	public void SetIngredient(DrugSpec spec, Action onClick) {
		this.onClick = onClick;
		gameObject.name = spec.name;
		text.text = spec.name;
		drugBase.gameObject.SetActive(true);
		drugColor.gameObject.SetActive(true);
		string drugPrefix = Drug.NAME_FROM_TYPE[spec.type];
		drugBase.SetSprite(drugPrefix + "_base_highres_0000");
		drugColor.SetSprite(drugPrefix + "_colour_highres_0000");
		drugColor.color = TWMath.CalculateColorFromEffects(spec.effects, spec.concentration);
	}

	/// <summary>
	/// The machine's name and what it costs the player to build; a machine has no drug picture.
	/// </summary>
	public void SetMachine(EquipmentSpec spec, Action onClick) {
		this.onClick = onClick;
		gameObject.name = spec.id;
		text.text = SS(spec.GetTitle()) + " " + SS("&$>" + backbone.currentGame.playerResearch.GetMachineCost(spec));
		drugBase.gameObject.SetActive(false);
		drugColor.gameObject.SetActive(false);
	}
}
