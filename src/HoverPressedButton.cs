/*
 * Swaps a button's background sprite and text colour between normal, hover and pressed looks in
 * response to tk2dUIItem events. Awake wires four handlers that share the hovering flag, so a
 * release returns to the hover look only while the pointer is still over the button.
 */
using UnityEngine;

public class HoverPressedButton : MonoBehaviour 
{
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public Color normalColor;
	public Color hoverColor;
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
	private bool pressed = false;
	private bool noText = false;
	
	private void Awake()
	{
		// With no Text child, noText makes SetTextColor skip the text lookup, which would
		// otherwise call GetComponent on a null transform.
		if (transform.Find("Text") == null)
		{
			noText = true;
		}
		
		tk2dUIItem uiItem = GetComponent<tk2dUIItem>();
		
		uiItem.OnHoverOver += () => {
			background.SetSprite(hoverSprite);
			SetTextColor(hoverColor);
			hovering = true;
		};
		
		// Only id 0 shows the pressed look, but the release handler below reacts to any id.
		uiItem.OnDownWithId += (i) => {
			if (i == 0)
			{
				background.SetSprite(pressedSprite);
				SetTextColor(pressedColor);
				pressed = true;
			}
		};
		
		uiItem.OnUpWithId += (i) => {
			if (hovering)
			{
				background.SetSprite(hoverSprite);
				SetTextColor(hoverColor);
			}
			else
			{
				background.SetSprite(normalSprite);
				SetTextColor(normalColor);
			}
		    pressed = false;
		};
		
		uiItem.OnHoverOut += () => {
			hovering = false;
			background.SetSprite(normalSprite);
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
