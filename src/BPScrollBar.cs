/*
 * Links a vertical scroll bar thumb to a tk2dUIScrollableArea in both directions. Scroll and
 * content-length events from the list resize and place the thumb through UpdatePosition. While the
 * thumb is held, Update writes a new scroll Value back to the list each frame. Pressing the thumb
 * starts the drag and records where it was grabbed, and releasing ends it. Child parts are found
 * by name on first use and cached.
 */
using UnityEngine;

public class BPScrollBar : BigPharmaBase 
{
	/// <summary>
	/// Local z given to the thumb each time UpdatePosition places it.
	/// </summary>
	private const float DEPTH = -0.01f;
	
	/// <summary>
	/// The thumb sprite, found once on the child named Scroller and cached; hover, scrollerUI,
	/// scrollerCollider and background are cached the same way.
	/// </summary>
	public tk2dSlicedSprite scroller {
		get {
			if (_scroller == null) {
				_scroller = transform.Find("Scroller").GetComponent<tk2dSlicedSprite>();
			}
			return _scroller;
		}
	}
	private tk2dSlicedSprite _scroller;
	public tk2dSlicedSprite hover {
		get {
			if (_hover == null) {
				_hover = scroller.transform.Find("Hover").GetComponent<tk2dSlicedSprite>();
			}
			return _hover;
		}
	}
	private tk2dSlicedSprite _hover;
	public tk2dUIItem scrollerUI {
		get {
			if (_scrollerUI == null) {
				_scrollerUI = transform.Find("Scroller").GetComponent<tk2dUIItem>();
			}
			return _scrollerUI;
		}
	}
	private tk2dUIItem _scrollerUI;
	public BoxCollider scrollerCollider {
		get {
			if (_scrollerCollider == null) {
				_scrollerCollider = scroller.GetComponent<BoxCollider>();
			}
			return _scrollerCollider;
		}
	}
	private BoxCollider _scrollerCollider;
	public tk2dSlicedSprite background {
		get {
			if (_background == null) {
				_background = transform.Find("Background").GetComponent<tk2dSlicedSprite>();
			}
			return _background;
		}
	}
	private tk2dSlicedSprite _background;
	
	public tk2dUIScrollableArea scrollList;
	
	private bool dragging = false;
	private Vector3 startDragPos;
	/// <summary>
	/// Pointer position minus thumb position at press time, so the thumb keeps the same grab point
	/// while it is dragged.
	/// </summary>
	private Vector3 offsetToCorner;
	
	void Start () 
	{
		scrollList.OnScroll += HandleOnScroll;
		scrollList.OnContentLengthChange += HandleOnScroll;
		scrollerUI.OnDown += HandleOnDown;
		scrollerUI.OnRelease += HandleOnUp;
		UpdatePosition();
	}

	void Update () 
	{
		if (dragging)
		{
			// Thumb y relative to the bar in world units: 0 is the top and the lowest allowed
			// value is minus the free track length; sprite dimensions are divided by 100 to match
			// these units.
			float localPositionY = backbone.guiPos.y - offsetToCorner.y - transform.position.y;
			if (localPositionY > 0)
			{
				localPositionY = 0;
			}
			if (localPositionY < -(background.dimensions.y - scroller.dimensions.y) / 100)
			{
				localPositionY = -(background.dimensions.y - scroller.dimensions.y) / 100;
			}
			// Equal heights leave no track to move along, so the value is pinned to 0 instead of
			// dividing by zero.
			if (background.dimensions.y == scroller.dimensions.y) 
			{
				scrollList.Value = 0;
			} 
			else 
			{
				// Maps the thumb offset to 0..1: with a 300 background, a 100 thumb and an offset
				// of -1, Value is 1 * 100 / 200 = 0.5.
				scrollList.Value = -localPositionY * 100 / (background.dimensions.y - scroller.dimensions.y);
			}
		}
	}
	
	private void HandleOnDown()
	{
		dragging = true;
		startDragPos = backbone.guiPos;
		offsetToCorner = startDragPos - scroller.transform.position;
	}
	
	private void HandleOnUp()
	{
		dragging = false;
	}
	
	private void HandleOnScroll(tk2dUIScrollableArea a)
	{
		UpdatePosition();
	}
	
	public void UpdatePosition()
	{
		// Thumb height is the visible fraction of the content, clamped to 0.1..1, times the track
		// height: 200 visible of 800 on a 300 track gives 0.25 * 300 = 75.
		scroller.dimensions = new Vector2(scroller.dimensions.x, Mathf.Max(0.1f, Mathf.Min(1, scrollList.VisibleAreaLength / scrollList.ContentLength)) * background.dimensions.y);
		hover.dimensions = scroller.dimensions;
		scrollerCollider.size = new Vector3 (scrollerCollider.size.x, scroller.dimensions.y / 100, scrollerCollider.size.z);
		scrollerCollider.center = new Vector3 (scrollerCollider.center.x, -scrollerCollider.size.y / 2, scrollerCollider.center.z);
		// Inverse of the mapping in Update: Value 0.5 with a 300 track and a 75 thumb puts the
		// thumb at -0.5 * 225 / 100 = -1.125.
		scroller.transform.localPosition = new Vector3(0, -scrollList.Value * (background.dimensions.y - scroller.dimensions.y) / 100, DEPTH);
		// A thumb that fills the track means all content fits, so the bar hides; the list events
		// stay subscribed and show it again once the content grows.
		if (scroller.dimensions == background.dimensions)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
		}
	}
}
