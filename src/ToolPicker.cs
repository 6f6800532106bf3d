using UnityEngine;

/// <summary>
/// The tool buttons of the production screen and the mouse over the factory floor. Every frame on
/// the production tab it reads the cursor's tile and the mouse buttons that no on-screen item took
/// and hands them to the picked tool, or to selectTool when none is picked. The sidebar buttons, the
/// build menu button and the build menu keys open the popout sidebar: it lists the ingredients an
/// empty socket can import, or else the machines the machine tool can build; the Slot keys pick
/// from it.
/// </summary>
public class ToolPicker : BigPharmaBase {

	/// <summary>
	/// The socket waiting for the player to choose what it imports, if any.
	/// </summary>
	[HideInInspector]
	public Socket importSocket;

	/// <summary>
	/// Button of the picked tool; null when no tool is picked.
	/// </summary>
	[HideInInspector]
	public tk2dUIItem selectedToolButton;

	public SelectTool selectTool = new SelectTool();
	private BeltTool beltTool = new BeltTool();
	private DeleteTool deleteTool = new DeleteTool();
	private MachineTool machineTool = new MachineTool();
	private PaintTool paintTool = new PaintTool();
	private MouseTool selectedTool;

	/// <summary>
	/// The keys that open the build menu. The equipment data gives machines no menu of their own,
	/// so each opens the one list of the machines research has unlocked.
	/// </summary>
	private static Control.Key[] BUILD_MENU_KEYS = new Control.Key[] {
		Control.Key.BASIC, Control.Key.ADVANCED, Control.Key.AUXILIARY, Control.Key.MAKERS
	};

	private bool leftDown = false;
	private bool rightDown = false;
	private bool dragging = false;
	private int downM;
	private int downN;
	private Vector3 downPos;

	private tk2dUIItem _beltToolButton = null;
	public tk2dUIItem beltToolButton {
		get {
			if (_beltToolButton == null) {
				_beltToolButton = transform.Find("BeltTool").GetComponent<tk2dUIItem>();
			}
			return _beltToolButton;
		}
	}

	private tk2dUIItem _deleteToolButton = null;
	public tk2dUIItem deleteToolButton {
		get {
			if (_deleteToolButton == null) {
				_deleteToolButton = transform.Find("DeleteTool").GetComponent<tk2dUIItem>();
			}
			return _deleteToolButton;
		}
	}

	private tk2dUIItem _paintToolButton = null;
	public tk2dUIItem paintToolButton {
		get {
			if (_paintToolButton == null) {
				_paintToolButton = transform.Find("PaintTool").GetComponent<tk2dUIItem>();
			}
			return _paintToolButton;
		}
	}

	private tk2dUIItem _buildMenuButton = null;
	public tk2dUIItem buildMenuButton {
		get {
			if (_buildMenuButton == null) {
				_buildMenuButton = transform.Find("BuildMenu").GetComponent<tk2dUIItem>();
			}
			return _buildMenuButton;
		}
	}

	private tk2dUIToggleButtonGroup _toggleGroup = null;
	public tk2dUIToggleButtonGroup toggleGroup {
		get {
			if (_toggleGroup == null) {
				_toggleGroup = transform.Find("SidebarButtons").GetComponent<tk2dUIToggleButtonGroup>();
			}
			return _toggleGroup;
		}
	}

	private PopoutSidebar _popoutSidebar = null;
	public PopoutSidebar popoutSidebar {
		get {
			if (_popoutSidebar == null) {
				_popoutSidebar = transform.Find("PopoutSidebar").GetComponent<PopoutSidebar>();
			}
			return _popoutSidebar;
		}
	}

	public void Init() {
		beltToolButton.OnClick += () => PickTool(beltTool, beltToolButton);
		deleteToolButton.OnClick += () => PickTool(deleteTool, deleteToolButton);
		paintToolButton.OnClick += () => PickTool(paintTool, paintToolButton);
		paintToolButton.gameObject.SetActive(!backbone.currentGame.gameSettings.paintDisabled);
		buildMenuButton.OnClick += OpenBuildMenu;
		// Any sidebar button opens the sidebar; clearing the group (index -1) closes it.
		toggleGroup.OnChange += (tk2dUIToggleButtonGroup group) => {
			if (group.SelectedIndex >= 0) {
				popoutSidebar.Popout();
			} else {
				popoutSidebar.Popin();
			}
		};
	}

	/// <summary>
	/// Picking the tool already picked puts it down again.
	/// </summary>
	public void PickTool(MouseTool tool, tk2dUIItem button) {
		if (selectedTool == tool) {
			DeselectTool();
			return;
		}
		ClearToolGraphics();
		ResetMouse();
		selectedTool = tool;
		selectedToolButton = button;
	}

	/// <summary>
	/// Picks the machine tool for the spec, once research has unlocked it. With the machine tool
	/// already in hand it takes up the new machine, so a pick from the build menu never puts the
	/// tool down.
	/// </summary>
	public void PickMachine(EquipmentSpec spec, tk2dUIItem button) {
		if (!backbone.currentGame.playerResearch.IsEquipmentUnlocked(spec)) {
			return;
		}
		machineTool.SetSubtype(spec.id);
		if (selectedTool == machineTool) {
			selectedToolButton = button;
			return;
		}
		PickTool(machineTool, button);
	}

	/// <summary>
	/// Opens the sidebar on the machines that can be built; no socket waits for an import then.
	/// </summary>
	public void OpenBuildMenu() {
		importSocket = null;
		popoutSidebar.Popout();
	}

	public void DeselectTool() {
		ClearToolGraphics();
		ResetMouse();
		selectedTool = null;
		selectedToolButton = null;
	}

	/// <summary>
	/// Opens the sidebar for choosing what an empty socket imports.
	/// </summary>
	public void ChooseImport(Socket socket) {
		importSocket = socket;
		popoutSidebar.Popout();
		// Shows the sidebar's first button as the one pressed.
		if (toggleGroup.SelectedIndex < 0) {
			toggleGroup.SelectedIndex = 0;
		}
	}

	/// <summary>
	/// The chosen ingredient goes to the socket waiting for one, and the sidebar closes.
	/// </summary>
	public void Import(DrugSpec spec) {
		if (importSocket != null) {
			importSocket.SetDrugSpec(spec);
			importSocket = null;
		}
		popoutSidebar.Popin();
		toggleGroup.SelectedIndex = -1;
	}

	/// <summary>
	/// Removes the piece and pays back half its build cost, as the delete tool does.
	/// </summary>
	public void SellEquipment(Equipment e) {
		if (selectTool.selected == e) {
			selectTool.selected = null;
		}
		backbone.DeleteEquipment(e);
		int refund = e.equipmentSpec.GetAdjustedBuildCost() / 2;
		backbone.money.AddMoney(refund, new Vector3(e.masterTile.m, 0, e.masterTile.n) - e.equipmentSpec.GetToolOffset(e.angle));
		backbone.currentGame.AddCapitalRefund(refund);
		if (e.IsOfTypeOrSubtype(typeof(Belt))) {
			backbone.soundBox.PlaySound("delete_belt", 1f);
		} else {
			backbone.soundBox.PlaySound("delete_machine", 1f);
		}
	}

	private void Update() {
		if (backbone.gameGUI == null || backbone.gameGUI.currentTab != GameGUI.Tab.PRODUCTION_TAB
			|| backbone.gameGUI.messageDialog != null) {
			return;
		}

		if (backbone.control.IsKeyDown(Control.Key.BELT_TOOL)) {
			PickTool(beltTool, beltToolButton);
		} else if (backbone.control.IsKeyDown(Control.Key.DELETE_TOOL)) {
			PickTool(deleteTool, deleteToolButton);
		} else if (!backbone.currentGame.gameSettings.paintDisabled && backbone.control.IsKeyDown(Control.Key.PAINT_TOOL)) {
			PickTool(paintTool, paintToolButton);
		}
		foreach (Control.Key key in BUILD_MENU_KEYS) {
			if (backbone.control.IsKeyDown(key)) {
				OpenBuildMenu();
			}
		}
		// While the sidebar is out, Slot N picks its Nth item.
		if (popoutSidebar.isOut) {
			for (int i = 0; i < Control.POSITIONS.Count; i++) {
				if (backbone.control.IsKeyDown(Control.POSITIONS[i])) {
					popoutSidebar.PickSlot(i);
				}
			}
		}

		MouseTool tool = selectedTool != null ? selectedTool : selectTool;
		if (backbone.control.IsKeyDown(Control.Key.ROTATE_CLOCKWISE)) {
			tool.RotateTool(1f);
		} else if (backbone.control.IsKeyDown(Control.Key.ROTATE_ANTICLOCKWISE)) {
			tool.RotateTool(-1f);
		}
		// With the RotateMouseWheel option on, the wheel turns the piece in hand as the rotate keys
		// do; with it off, or nothing in hand that turns, the wheel zooms.
		float wheel = Input.GetAxis(Control.ROTATE_ZOOM_WHEEL);
		if (wheel != 0f && (!backbone.control.rotateWithMouseWheel || !tool.RotateTool(wheel))) {
			backbone.mainCamera.Zoom(wheel);
		}
		Vector3 pos = backbone.worldPos + tool.GetToolOffset();
		int m = Mathf.RoundToInt(pos.x);
		int n = Mathf.RoundToInt(pos.z);

		// A drag starts once the cursor leaves the tile the press began on, and is reported
		// before this frame's graphics so the tool draws the drag at once.
		if (leftDown && !dragging && (m != downM || n != downN)) {
			dragging = true;
			tool.OnDragStart(downPos, downM, downN);
		}

		tool.UpdateGraphics(pos, m, n);

		// A press that an on-screen item took is that item's alone: the tool sees neither it nor
		// its release.
		bool onFloor = tk2dUIManager.Instance.PressedUIItem == null;
		if (Input.GetMouseButtonDown(0) && onFloor) {
			leftDown = true;
			dragging = false;
			downM = m;
			downN = n;
			downPos = pos;
			tool.OnLeftDown();
		}
		// Only a release whose press this picker saw counts, so the click that picked the tool
		// is not handed to it.
		if (Input.GetMouseButtonUp(0) && leftDown) {
			leftDown = false;
			tool.OnLeftUp();
			if (dragging) {
				dragging = false;
				tool.OnDragEnd(pos, m, n);
			} else {
				tool.OnLeftClick();
			}
		}

		if (Input.GetMouseButtonDown(1) && onFloor) {
			rightDown = true;
			tool.OnRightDown();
		}
		if (Input.GetMouseButtonUp(1) && rightDown) {
			rightDown = false;
			tool.OnRightUp();
			tool.OnRightClick();
		}
	}

	private void ResetMouse() {
		leftDown = false;
		rightDown = false;
		dragging = false;
	}

	private void ClearToolGraphics() {
		ProductionGUI productionGUI = backbone.gameGUI.productionGUI;
		productionGUI.ghostManager.HideExtraGhosts(0);
		productionGUI.highlighter.tileHighlightVisible = false;
		productionGUI.tileHighlightManager.ClearTiles();
	}
}
