using UnityEngine;

/// <summary>
/// A heading row in the custom game dialog. It holds no value, so reverting does nothing.
/// </summary>
public class CustomGameDialogLabel : BigPharmaBase, ICustomGameForm {
	const float HEIGHT = 0.4f;
	const float PRE_SPACER = 0.3f;

	private tk2dTextMesh _textMesh = null;
	public tk2dTextMesh textMesh {
		get {
			if (_textMesh == null) {
				_textMesh = transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _textMesh;
		}
	}

	public void RevertToDefaultValue() {
	}

	public float preSpacer {
		get { return PRE_SPACER * backbone.heightScale; }
	}

	public float height {
		get { return HEIGHT * backbone.heightScale; }
	}

	Transform ICustomGameForm.transform {
		get { return transform; }
	}
}
