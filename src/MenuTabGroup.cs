/*
 * On each change of the toggle group, hides every button's MenuTab content and then shows the
 * selected one's, so each toggle button needs a MenuTab.
 */
using UnityEngine;

public class MenuTabGroup : MonoBehaviour
{
	
	private tk2dUIToggleButtonGroup toggleGroup;
	
	void Awake () 
	{
		toggleGroup = GetComponent<tk2dUIToggleButtonGroup>();
		toggleGroup.OnChange += OnChange;
	}
	
	private void OnChange(tk2dUIToggleButtonGroup tg)
	{
		foreach (tk2dUIToggleButton tb in toggleGroup.ToggleBtns)
		{
			tb.GetComponent<MenuTab>().content.SetActive(false);
		}
		tg.SelectedToggleButton.GetComponent<MenuTab>().content.SetActive(true);
	}
}
