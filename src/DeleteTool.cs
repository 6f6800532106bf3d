using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// On release, deletes everything deletable along the dragged line. With MANUAL_BELT held it only
/// clears drugs and gives no refund.
/// </summary>
public class DeleteTool : MouseTool {

	private bool mouseDown = false;
	private Tile toDelete;
	private int startM;
	private int startN;
	private List<Coord> dragTiles = new List<Coord>();

	public override string GetId() {
		return "DeleteTool";
	}

	public override void UpdateGraphics(Vector3 toolWorldPos, int m, int n) {
		//front end highlighting
		toDelete = backbone.grid.tiles[m, n];
		if(mouseDown) {
			//algorithm comparing all the previous ones to the current and picking out changes
			dragTiles.Clear(); //sort of opposite solution to what I use in belt tool

			// Rebuilt every frame from the drag start to the cursor.
			List<Coord> dragPath =  BrimeTec.GetCoordsBetweenTwoPoints(new Coord(startM, startN), new Coord(m, n));
			List<Coord> toClear = new List<Coord>(dragPath);
			foreach(Coord c in dragPath) {
				Equipment eq = backbone.grid.equipment[c];
				if(IsValid(eq)) {
					dragTiles.Add(c);
					toClear.Remove(c);
				}
			}
			
			backbone.highlighter.tileHighlightVisible = false;
			// Non-deletable tiles are cleared and highlighted white first, then deletable ones are
			// added. In the reverse order the clear would wipe the deletable highlight.
			backbone.gameGUI.productionGUI.tileHighlightManager.ClearAndAddHighlightToCoords(toClear, Color.white);
			Color highlightColor;
			if(backbone.control.IsKey(Control.Key.MANUAL_BELT)) {
				highlightColor = Color.yellow;
			} else {
				highlightColor = backbone.BLOCKED_HIGHLIGHT;
			}
			backbone.gameGUI.productionGUI.tileHighlightManager.AddHighlightToCoords(dragTiles, highlightColor);	
		} else {
			if(toDelete == null || !toDelete.isPurchased) {
				backbone.highlighter.tileHighlightVisible = false;
			} else {
				backbone.highlighter.tileHighlightVisible = true;
				backbone.highlighter.gameObject.transform.position = new Vector3(m, 0, n);
				if(IsValid(toDelete.equipment)) {
					if(backbone.control.IsKey(Control.Key.MANUAL_BELT)) {
						backbone.highlighter.sprite.color = Color.yellow;
					} else {
						backbone.highlighter.sprite.color = backbone.BLOCKED_HIGHLIGHT;
					}
				} else {
					backbone.highlighter.sprite.color = Color.white;
				}
			}
		}
	}

	public override void OnLeftDown() {
		//works when machine there shows look of choice
		if(toDelete != null && toDelete.isPurchased) {
			startM = toDelete.m;
			startN = toDelete.n;
			mouseDown = true;
		}
	}
	public override void OnLeftUp() {
		//delete machines here
		backbone.StartCoroutine(Delete());
		mouseDown = false;
		dragTiles.Clear();
		backbone.gameGUI.productionGUI.tileHighlightManager.ClearTiles();
	}
	public override void OnRightDown() {}
	public override void OnRightUp() {}

	public override void OnLeftClick() {
		
	}

	public override void OnRightClick() {
		mouseDown = false;
		dragTiles.Clear();
		backbone.toolPicker.DeselectTool();
		backbone.gameGUI.productionGUI.tileHighlightManager.ClearTiles();
	}

	public override void OnDragStart(Vector3 startPos, int m, int n) {}
	public override void OnDragEnd(Vector3 endPos, int m, int n) {}

	public override void SetSubtype(string subtype) { }
	public override bool RotateTool(float direction) { return false; }
	public override Vector3 GetToolOffset() {
		return Vector3.zero;
	}

	private IEnumerator Delete() {
		List<Coord> tempList = new List<Coord>(dragTiles);
		int counter = 0;
		bool drugsOnly = backbone.control.IsKey(Control.Key.MANUAL_BELT);
		foreach(Coord c in tempList) {
			// counter counts only handled machines, so sounds play on the 1st, 6th, 11th and so
			// on. Each handled machine takes one frame.
			if(Delete(c.m, c.n, (counter % 5 == 0), drugsOnly)) {
				counter++;
				yield return null;
			}	
		}
	}

	private bool Delete(int m, int n, bool playSound, bool drugsOnly) {
		Equipment equipment = backbone.grid.equipment[new Coord(m, n)];
		if(IsValid(equipment)) {
			if(drugsOnly) {
				//only clear the drugs, leave the machine in place
				equipment.DeleteDrugs();
			} else {
				backbone.DeleteEquipment(equipment);
				//edge case - clicking on the tool child object will mean it isn't passed a 'master tile' in delete equipment
				//so the global position of it won't work, as it's in local coordinates. Getting the master tile and calculating
				//the position normally helps get around that
				int refund = equipment.equipmentSpec.GetAdjustedBuildCost() / 2;
				backbone.money.AddMoney(refund, new Vector3(equipment.masterTile.m, 0, equipment.masterTile.n) - 
				                        equipment.equipmentSpec.GetToolOffset(equipment.angle));
				backbone.currentGame.AddCapitalRefund(refund);
				if(playSound) {
					//some more clicking sound effects
					if(equipment.IsOfTypeOrSubtype(typeof(Belt))) {
						backbone.soundBox.PlaySound("delete_belt", 1f);
					} else {
						// The volume is the tile count, so a machine covering 4 tiles passes 4.
						backbone.soundBox.PlaySound("delete_machine", equipment.GetTiles().Count);
					}
				}
			}
			return true;
		}
		return false;
	}

	private bool IsValid(Equipment e) {
		// Sockets are never deleted or cleared.
		return (e != null && e.GetType() != typeof(Socket));
	}
}
