/*
 * Gives a button normal, hover, pressed and selected looks, each with its own sprite, sprite tint
 * and text colour. Pressing with id 0 shows the pressed look and releasing with id 0 switches to
 * the selected look. That look stays until the pointer leaves, when the hover-out handler restores
 * the normal sprite and colours. Text colour changes are skipped for buttons with no Text child.
 */
using UnityEngine;

public class HoverPressedSelectedButton : BigPharmaBase 
{
	public string normalSprite;
	public string hoverSprite;
	public string selectedSprite;
	public string pressedSprite;
	public Color normalSpriteColor;
	public Color hoverSpriteColor;
	public Color selectedSpriteColor;
	public Color pressedSpriteColor;
	public Color normalColor;
	public Color hoverColor;
	public Color selectedColor;
	public Color pressedColor;
	
	public tk2dBaseSprite background {
		get {
			if (_background == null) {
				_background = transform.Find("Background").GetComponent<tk2dBaseSprite>();
			}
			return _background;
		}
	}
	private tk2dBaseSprite _background;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _text;
		}
	}
	private tk2dTextMesh _text;
	
	private bool hovering = false;
	private bool selected = false;
	private bool noText = false;
	
	private void Awake()
	{
		if (transform.Find("Text") == null)
		{
			noText = true;
		}
		
		tk2dUIItem uiItem = GetComponent<tk2dUIItem>();
		
		uiItem.OnHoverOver += () => {
			background.SetSprite(hoverSprite);
			background.color = hoverSpriteColor;
			SetTextColor(hoverColor);
			hovering = true;
		};
		
		uiItem.OnDownWithId += (i) => {
			if (i == 0)
			{
				background.SetSprite(pressedSprite);
				background.color = pressedSpriteColor;
				SetTextColor(pressedColor);
			}
		};
		
		// Release does not check whether the pointer is still over the button; it always switches
		// to the selected look.
		uiItem.OnUpWithId += (i) => {
			if (i == 0)
			{
				background.SetSprite(selectedSprite);
				background.color = selectedSpriteColor;
				SetTextColor(selectedColor);
			}
		};
		
		uiItem.OnHoverOut += () => {
			hovering = false;
			background.SetSprite(normalSprite);
			background.color = normalSpriteColor;
			SetTextColor(normalColor);
		};
	}
	
	private void SetTextColor(Color c)
	{
		if (!noText)
		{
			text.color = c;
		}
	}
}
