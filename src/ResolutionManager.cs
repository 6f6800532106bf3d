/*
 * Polls the backbone's screen size and raises OnResolutionChange when either dimension differs
 * from the last seen size; the first call only records the size.
 */
using System;
using UnityEngine;

public class ResolutionManager 
{
	private Vector2 lastScreenSize = Vector2.zero;
	
	public event Action OnResolutionChange;
	
	public void CheckResolutionChange(Backbone backbone)
	{
		if(lastScreenSize == Vector2.zero)
		{
			lastScreenSize = new Vector2(backbone.screenWidth,backbone.screenHeight);
		}
		if(lastScreenSize.x != backbone.screenWidth || lastScreenSize.y != backbone.screenHeight)
		{
			lastScreenSize = new Vector2(backbone.screenWidth,backbone.screenHeight);
			if(OnResolutionChange != null)
			{
				OnResolutionChange.Invoke();
			}
		}
	}
}
