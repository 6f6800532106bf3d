using UnityEngine;

/// <summary>
/// Builds a building for the map generator on an empty floor. Tiles are painted into plots 0 to 9,
/// sockets placed, one plot made the starting plot and the block connections set; the save button writes
/// the building to GameData/Buildings under the typed name. Coordinates are in tiles; a block of the
/// map generator is TILE_SIZE tiles wide.
/// </summary>
public class MapEditor : BigPharmaBase {
	/// <summary>
	/// Width of one map block in tiles. Buildings are offset by whole blocks, so their plots and
	/// sockets move by this many tiles per block.
	/// </summary>
	public const int TILE_SIZE = 12;

	public enum Tool {
		PLOT,
		SOCKET,
		CONNECTION,
		STARTING_PLOT
	}

	private static KeyCode[] PLOT_KEYS = new KeyCode[] {
		KeyCode.Alpha0, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4,
		KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9
	};

	private tk2dTextMesh _info = null;
	public tk2dTextMesh info {
		get {
			if (_info == null) {
				_info = transform.Find("Info").GetComponent<tk2dTextMesh>();
			}
			return _info;
		}
	}

	private tk2dUITextInput _nameInput = null;
	public tk2dUITextInput nameInput {
		get {
			if (_nameInput == null) {
				_nameInput = transform.Find("NameInput").GetComponent<tk2dUITextInput>();
			}
			return _nameInput;
		}
	}

	private tk2dUIItem _saveButton = null;
	public tk2dUIItem saveButton {
		get {
			if (_saveButton == null) {
				_saveButton = transform.Find("SaveButton").GetComponent<tk2dUIItem>();
			}
			return _saveButton;
		}
	}

	public Tool tool = Tool.PLOT;
	public int plotNumber;
	public int side;

	private Building building;

	void Start() {
		saveButton.OnClick += Save;
	}

	/// <summary>
	/// Starts a new building whose first block is painted as plot 0, so the grid has a floor to
	/// size itself by, and puts the camera over it.
	/// </summary>
	public void Setup() {
		Map map = new Map();
		building = new Building();
		// Block 0,0 spans the tiles that round to it, -TILE_SIZE/2 up to TILE_SIZE/2 - 1; one tile
		// is left free on each side for the corridors between buildings.
		int half = TILE_SIZE / 2 - 1;
		for (int m = -half; m <= half; m++) {
			for (int n = -half; n <= half; n++) {
				building.AddPlotTileAt(m, n, 0);
			}
		}
		map.buildings.Add(building);
		backbone.grid.LoadGrid(map);
		backbone.mainCamera.SetPosition(new Coord(0, 0));
		nameInput.Text = "building";
		UpdateInfo();
	}

	void Update() {
		ReadToolKeys();

		int m = Mathf.RoundToInt(backbone.worldPos.x);
		int n = Mathf.RoundToInt(backbone.worldPos.z);
		// A press that an on-screen item (the save button, the name field) took is that item's alone.
		if (tk2dUIManager.Instance.PressedUIItem != null) {
			return;
		}
		if (Input.GetMouseButtonDown(0)) {
			Apply(m, n);
		} else if (Input.GetMouseButtonDown(1)) {
			Remove(m, n);
		}

	}

	/// <summary>
	/// Number keys pick a plot to paint, S sockets, C connections (R turns the side), T the
	/// starting plot.
	/// </summary>
	private void ReadToolKeys() {
		for (int i = 0; i < PLOT_KEYS.Length; i++) {
			if (Input.GetKeyDown(PLOT_KEYS[i])) {
				tool = Tool.PLOT;
				plotNumber = i;
				UpdateInfo();
			}
		}
		if (Input.GetKeyDown(KeyCode.S)) {
			tool = Tool.SOCKET;
			UpdateInfo();
		} else if (Input.GetKeyDown(KeyCode.C)) {
			tool = Tool.CONNECTION;
			UpdateInfo();
		} else if (Input.GetKeyDown(KeyCode.R)) {
			side = (side + 1) % 4;
			UpdateInfo();
		} else if (Input.GetKeyDown(KeyCode.T)) {
			tool = Tool.STARTING_PLOT;
			UpdateInfo();
		}
	}

	private void Apply(int m, int n) {
		Grid grid = backbone.grid;
		switch (tool) {
			case Tool.PLOT:
				// Repainting a tile moves it to the chosen plot.
				if (grid.tiles[m, n] != null) {
					grid.RemovePlotTileAt(m, n);
				}
				grid.AddPlotTileAt(m, n, plotNumber);
				break;
			case Tool.SOCKET:
				if (grid.tiles[m, n] == null && grid.equipment[new Coord(m, n)] == null) {
					grid.AddSocketEditor(m, n);
				}
				break;
			case Tool.CONNECTION:
				grid.SetBuildingConnection(m, n, side);
				break;
			case Tool.STARTING_PLOT:
				grid.SetStartingPlot(m, n);
				break;
		}
		UpdateInfo();
	}

	private void Remove(int m, int n) {
		Grid grid = backbone.grid;
		if (tool == Tool.SOCKET) {
			grid.RemoveSocketEditor(m, n);
		} else if (grid.tiles[m, n] != null) {
			grid.RemovePlotTileAt(m, n);
		}
		UpdateInfo();
	}

	/// <summary>
	/// The size is the span of the painted tiles, rounded up to whole blocks.
	/// </summary>
	private void Save() {
		string name = MapGenerator.MakeStringFileNameSafe(nameInput.Text.Trim());
		if (name.Length == 0) {
			return;
		}
		Grid grid = backbone.grid;
		if (grid.maxTileM >= grid.minTileM) {
			building.sizeM = Mathf.CeilToInt((grid.maxTileM - grid.minTileM + 1) / (float)TILE_SIZE);
			building.sizeN = Mathf.CeilToInt((grid.maxTileN - grid.minTileN + 1) / (float)TILE_SIZE);
		}
		building.CalculatePlotConnections();
		building.Save(name);
		backbone.logger.Log(SS("&buildingsaved>", new string[] { name }));
	}

	private void UpdateInfo() {
		info.text = SS("&editortool." + tool.ToString().ToLower() + ">", new string[] { plotNumber.ToString(), side.ToString() });
	}
}
