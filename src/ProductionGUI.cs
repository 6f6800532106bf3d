using UnityEngine;
using System;

/// <summary>
/// The production tab of the game screen: the tool picker, the build previews and highlights the
/// tools draw on the floor, and the debug readout (F2).
/// </summary>
public class ProductionGUI : BigPharmaBase, Slideable {

	/// <summary>
	/// How far the tool panel travels when the tab slides in or out.
	/// </summary>
	private static Vector3 SLIDE_AMOUNT = new Vector3(-3f, 0, 0);
	private const float SLIDE_TIME = 0.35f;

	private Vector3 toolPickerStartingPos;

	private ToolPicker _toolPicker = null;
	public ToolPicker toolPicker {
		get {
			if (_toolPicker == null) {
				_toolPicker = transform.Find("ToolPicker").GetComponent<ToolPicker>();
			}
			return _toolPicker;
		}
	}

	private GhostManager _ghostManager = null;
	public GhostManager ghostManager {
		get {
			if (_ghostManager == null) {
				_ghostManager = transform.Find("GhostManager").GetComponent<GhostManager>();
			}
			return _ghostManager;
		}
	}

	private TileHighlightManager _tileHighlightManager = null;
	public TileHighlightManager tileHighlightManager {
		get {
			if (_tileHighlightManager == null) {
				_tileHighlightManager = transform.Find("TileHighlightManager").GetComponent<TileHighlightManager>();
			}
			return _tileHighlightManager;
		}
	}

	/// <summary>
	/// Kept with this GUI but moved into the game scene, since it marks a floor tile.
	/// </summary>
	private Highlighter _highlighter = null;
	public Highlighter highlighter {
		get {
			if (_highlighter == null) {
				_highlighter = transform.Find("Highlighter").GetComponent<Highlighter>();
				backbone.AddToGameplay(backbone.FaceCamera(_highlighter.gameObject));
			}
			return _highlighter;
		}
	}

	private GameObject _debug = null;
	public GameObject debug {
		get {
			if (_debug == null) {
				_debug = transform.Find("Debug").gameObject;
			}
			return _debug;
		}
	}

	private tk2dTextMesh _debugText = null;
	private tk2dTextMesh debugText {
		get {
			if (_debugText == null) {
				_debugText = debug.transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _debugText;
		}
	}

	private void Start() {
		gameObject.name = "ProductionGUI";
		toolPickerStartingPos = toolPicker.transform.localPosition;
	}

	/// <summary>
	/// Runs once the game is set up, after the other tabs' Init.
	/// </summary>
	public void Init() {
		toolPicker.Init();
		highlighter.tileHighlightVisible = false;
		debug.SetActive(false);
	}

	private void Update() {
		if (debug.activeSelf) {
			// Developer readout, as the rest of the debug keys: not translated.
			Vector3 pos = backbone.worldPos;
			debugText.text = "FPS: " + Mathf.RoundToInt(1f / Mathf.Max(Time.deltaTime, 0.0001f))
				+ "\nMouse: " + Mathf.RoundToInt(pos.x) + ", " + Mathf.RoundToInt(pos.z)
				+ "\nVersion: " + backbone.versionNumber;
		}
	}

	public void SlideIn(Action callback) {
		transform.position = GameGUI.IN_VIEW;
		if (backbone.store.globalSave.IsInstantTransition()) {
			return;
		}
		GoTweenConfig config = new GoTweenConfig().position(SLIDE_AMOUNT, true).setEaseType(GoEaseType.CubicOut);
		config.onComplete((t) => {
			if (callback != null) {
				callback();
			}
		});
		Go.from(toolPicker.transform, SLIDE_TIME, config);
	}

	public void SlideOut(Action callback) {
		if (backbone.store.globalSave.IsInstantTransition()) {
			transform.position = GameGUI.BEHIND_CAMERA;
			return;
		}
		GoTweenConfig config = new GoTweenConfig().position(SLIDE_AMOUNT, true).setEaseType(GoEaseType.CubicIn);
		config.onComplete((t) => {
			transform.position = GameGUI.BEHIND_CAMERA;
			toolPicker.transform.localPosition = toolPickerStartingPos;
			if (callback != null) {
				callback();
			}
		});
		Go.to(toolPicker.transform, SLIDE_TIME, config);
	}

	/// <summary>
	/// The GUI is about to be destroyed: stop the tweens still pointing into it.
	/// </summary>
	public void OnRemove() {
		Go.killAllTweensWithTarget(toolPicker.transform);
		toolPicker.popoutSidebar.RemoveTweens();
	}
}
