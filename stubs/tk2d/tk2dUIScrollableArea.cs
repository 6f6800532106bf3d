// Stand-in for 2D Toolkit (tk2d): tk2dUIScrollableArea, a vertical list whose content container is
// moved up as the scroll value (0 top to 1 bottom) grows over content longer than the visible area.
using System;
using UnityEngine;

// A null field of this type on a placeholder's component is filled with a blank area (EditorLinked,
// see GameObject).
[EditorLinked]
public class tk2dUIScrollableArea : MonoBehaviour {
	GameObject _contentContainer;
	tk2dUIItem _backgroundUIItem;
	Vector3 contentContainerStartPos;
	float contentLength = 1f;
	float visibleAreaLength = 1f;
	float percent;

	// Share of the content one scroll wheel step moves when there's no scroll bar.
	public float WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 0.1f;

	public event Action<tk2dUIScrollableArea> OnScroll;
	public event Action<tk2dUIScrollableArea> OnContentLengthChange;

	// The object holding the list's content (child "Container").
	public GameObject contentContainer {
		get {
			if (_contentContainer == null) {
				Transform t = transform.Find("Container");
				if (t == null) {
					t = new GameObject("Container").transform;
					t.SetParent(transform, false);
				}
				_contentContainer = t.gameObject;
				contentContainerStartPos = t.localPosition;
			}
			return _contentContainer;
		}
	}

	// The item behind the content (child "Background") that content items take as their parent.
	public tk2dUIItem backgroundUIItem {
		get {
			if (_backgroundUIItem == null) {
				Transform t = transform.Find("Background");
				if (t == null) {
					t = new GameObject("Background").transform;
					t.SetParent(transform, false);
				}
				_backgroundUIItem = t.GetComponent<tk2dUIItem>();
				if (_backgroundUIItem == null) {
					_backgroundUIItem = t.gameObject.AddComponent<tk2dUIItem>();
				}
			}
			return _backgroundUIItem;
		}
	}

	public float ContentLength {
		get { return contentLength; }
		set { ContentLengthVisibleAreaLengthChange(contentLength, value, visibleAreaLength, visibleAreaLength); }
	}

	public float VisibleAreaLength {
		get { return visibleAreaLength; }
		set { ContentLengthVisibleAreaLengthChange(contentLength, contentLength, visibleAreaLength, value); }
	}

	// Scroll position, 0 (top) to 1 (bottom); setting it moves the content and raises OnScroll.
	public float Value {
		get { return Mathf.Clamp01(percent); }
		set {
			value = Mathf.Clamp01(value);
			if (value != percent) {
				percent = value;
				SetContentPosition();
				if (OnScroll != null) {
					OnScroll(this);
				}
			}
		}
	}

	public void SetScrollPercentWithoutEvent(float newScrollPercent) {
		percent = Mathf.Clamp01(newScrollPercent);
		SetContentPosition();
	}

	// Keeps the same part of the content in view when the lengths change.
	void ContentLengthVisibleAreaLengthChange(float prevContentLength, float newContentLength, float prevVisibleAreaLength, float newVisibleAreaLength) {
		float newValue = 0f;
		if (newContentLength - newVisibleAreaLength != 0f) {
			newValue = (prevContentLength - prevVisibleAreaLength) * Value / (newContentLength - newVisibleAreaLength);
		}
		contentLength = newContentLength;
		visibleAreaLength = newVisibleAreaLength;
		Value = newValue;
		SetContentPosition();
		if (OnContentLengthChange != null) {
			OnContentLengthChange(this);
		}
	}

	void SetContentPosition() {
		Transform content = contentContainer.transform;
		Vector3 pos = contentContainerStartPos;
		pos.y += Mathf.Max(0f, (contentLength - visibleAreaLength) * Value);
		content.localPosition = pos;
	}
}
