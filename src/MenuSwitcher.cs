/*
 * Asks a MenuNavigator to show a given MenuAppear, when SwitchToMenu is called or, with
 * activateOnClick set, on a click with id 0.
 */
using UnityEngine;

public class MenuSwitcher : BigPharmaBase 
{
	public bool activateOnClick = false;
	public MenuAppear menuAppear;
	public MenuNavigator container;
	
	public void Awake()
	{
		if (activateOnClick) 
		{
			GetComponent<tk2dUIItem>().OnClickWithId += (id) => {
				if (id == 0)
				{
					SwitchToMenu();
				}	
			};
		}
	}
	
	public void SwitchToMenu() 
	{
		container.SwitchToMenu(menuAppear);
	}
}
