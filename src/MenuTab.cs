/*
 * Holds the content object that MenuTabGroup shows while this tab is selected.
 */
using UnityEngine;

public class MenuTab : MonoBehaviour {

	public GameObject content;	
}
