using UnityEngine;

/// <summary>
/// One volume slider of the options dialog. type is set on the prefab. Init reads the current
/// volume into the slider; the dialog writes slider.p back through SoundBox when changes apply.
/// </summary>
public class AudioSlider : BigPharmaBase {
	public enum Type {
		MUSIC_VOLUME,
		FACTORY_VOLUME,
		GUI_VOLUME,
		ANNOUNCER_VOLUME
	}

	public Type type;

	private Slider _slider = null;
	public Slider slider {
		get {
			if (_slider == null) {
				_slider = GetComponent<Slider>();
			}
			return _slider;
		}
	}

	private tk2dTextMesh _label = null;
	public tk2dTextMesh label {
		get {
			if (_label == null) {
				_label = transform.Find("Label").GetComponent<tk2dTextMesh>();
			}
			return _label;
		}
	}

	public void Init() {
		label.text = SS("&" + type.ToString().ToLower() + ">");
		slider.p = backbone.soundBox.GetVolumeSetting(type);
		slider.UpdateProgressDisplay();
	}
}
