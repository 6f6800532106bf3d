using UnityEngine;
using System;

/// <summary>
/// A button floating over the factory floor. Over a socket it shows the ingredient being bought or
/// the product last sold, and a click selects the socket. Made by DrugButtonManager it marks a
/// drug that is held up (an icon over the drug) and goes away once that drug moves on or its
/// owner is destroyed.
/// </summary>
public class DrugButton : BigPharmaBase {

	private const float BUBBLE_HEIGHT = 1.5f;
	private const float FLY_TIME = 0.3f;

	/// <summary>
	/// True once the button has made its entrance. Sockets clear it when they hide the button, so
	/// the next time it shows it flies in again.
	/// </summary>
	public bool flown = false;

	private bool isBubble = false;
	private Drug drug;
	private MonoBehaviour owner;
	private Coord coord;

	private WorldButton _worldButton = null;
	public WorldButton worldButton {
		get {
			if (_worldButton == null) {
				_worldButton = transform.Find("WorldButton").GetComponent<WorldButton>();
			}
			return _worldButton;
		}
	}

	private tk2dSprite _background = null;
	public tk2dSprite background {
		get {
			if (_background == null) {
				_background = transform.Find("WorldButton/Background").GetComponent<tk2dSprite>();
			}
			return _background;
		}
	}

	private tk2dSprite _drugBase = null;
	public tk2dSprite drugBase {
		get {
			if (_drugBase == null) {
				_drugBase = transform.Find("WorldButton/DrugBase").GetComponent<tk2dSprite>();
			}
			return _drugBase;
		}
	}

	private tk2dSprite _drugColor = null;
	public tk2dSprite drugColor {
		get {
			if (_drugColor == null) {
				_drugColor = transform.Find("WorldButton/DrugColor").GetComponent<tk2dSprite>();
			}
			return _drugColor;
		}
	}

	private tk2dSprite _icon = null;
	public tk2dSprite icon {
		get {
			if (_icon == null) {
				_icon = transform.Find("WorldButton/Icon").GetComponent<tk2dSprite>();
			}
			return _icon;
		}
	}

	/// <summary>
	/// Shows the ingredient the socket buys. animate false (loading a save) skips the entrance.
	/// </summary>
	public void SetImportSocket(Socket socket, bool animate) {
		ShowSocketDrug(socket, socket.drugSpec.type, socket.drugSpec.effects, socket.drugSpec.concentration, animate);
	}

	/// <summary>
	/// Shows the product an export socket has just sold.
	/// </summary>
	public void SetSoldDrug(Socket socket, Drug drug) {
		ShowSocketDrug(socket, drug.type, drug.effects, drug.concentration, true);
	}

	public void SetSelected(bool selected) {
		if (selected) {
			background.color = backbone.SELECTED_EQUIPMENT_GREEN;
		} else {
			background.color = Color.white;
		}
	}

	public void RemoveToolCallback() {
		worldButton.SetCallback(null);
	}

	/// <summary>
	/// Used by DrugButtonManager. The icon sits over coord, drawn at iconScale, until the drug
	/// moves on or the owner goes.
	/// </summary>
	public void SetDrugBubble(Drug drug, MonoBehaviour owner, Coord coord, string iconSprite, Color color, Action onClick, float iconScale) {
		isBubble = true;
		this.drug = drug;
		this.owner = owner;
		this.coord = coord;

		transform.position = new Vector3(coord.m, BUBBLE_HEIGHT, coord.n);
		drugBase.gameObject.SetActive(false);
		drugColor.gameObject.SetActive(false);
		icon.gameObject.SetActive(true);
		icon.SetSprite(iconSprite);
		icon.color = color;
		icon.scale = new Vector3(iconScale, iconScale, 1f);
		worldButton.SetCallback(onClick);
		FlyInOnce(true);
	}

	private void Update() {
		if (!isBubble) {
			return;
		}
		// A recycled drug is switched off or taken elsewhere, so either way the bubble has done
		// its job.
		if (owner == null || drug == null || !drug.gameObject.activeInHierarchy
			|| Mathf.RoundToInt(drug.transform.position.x) != coord.m
			|| Mathf.RoundToInt(drug.transform.position.z) != coord.n) {
			isBubble = false;
			worldButton.OnRemove();
			RemoveTweens();
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// The drug over its socket; a click selects the socket.
	/// </summary>
	private void ShowSocketDrug(Socket socket, Drug.Type type, Effect[] effects, int concentration, bool animate) {
		gameObject.SetActive(true);
		string drugPrefix = Drug.NAME_FROM_TYPE[type];
		icon.gameObject.SetActive(false);
		drugBase.gameObject.SetActive(true);
		drugColor.gameObject.SetActive(true);
		drugBase.SetSprite(drugPrefix + "_base_highres_0000");
		drugColor.SetSprite(drugPrefix + "_colour_highres_0000");
		drugColor.color = TWMath.CalculateColorFromEffects(effects, concentration);
		worldButton.SetCallback(delegate {
			backbone.toolPicker.selectTool.selected = socket;
		});
		FlyInOnce(animate);
	}

	/// <summary>
	/// The entrance is made once; animate false marks it made without playing it.
	/// </summary>
	private void FlyInOnce(bool animate) {
		if (animate && !flown) {
			RemoveTweens();
			Go.from(transform, FLY_TIME, new GoTweenConfig().scale(Vector3.zero, false).setEaseType(GoEaseType.QuadOut));
		}
		flown = true;
	}
}
