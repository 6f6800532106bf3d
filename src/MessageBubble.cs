using UnityEngine;
using System;

/// <summary>
/// One message waiting in the message queue. Clicking it opens the message's dialog; the dialog
/// keeps a reference back here, so dismissing the dialog can take the bubble out of the queue.
/// A bubble that is not dismissable stays queued until its dialog is dismissed by force (for
/// example a new product stays until it is named).
/// </summary>
public class MessageBubble : BigPharmaBase {

	public bool dismissable = true;
	public DialogType dialogType;
	public ProductData product;

	private Action<MessageDialog> setUpDialog;

	private tk2dUIItem _uiItem = null;
	public tk2dUIItem uiItem {
		get {
			if (_uiItem == null) {
				_uiItem = GetComponent<tk2dUIItem>();
			}
			return _uiItem;
		}
	}

	private tk2dSprite _icon = null;
	public tk2dSprite icon {
		get {
			if (_icon == null) {
				_icon = transform.Find("Icon").GetComponent<tk2dSprite>();
			}
			return _icon;
		}
	}

	/// <summary>
	/// setUpDialog fills the dialog the bubble opens, e.g. dialog => dialog.SetProduct(product).
	/// </summary>
	public void Init(DialogType dialogType, string iconSprite, bool dismissable, Action<MessageDialog> setUpDialog) {
		this.dialogType = dialogType;
		this.dismissable = dismissable;
		this.setUpDialog = setUpDialog;
		icon.SetSprite(iconSprite);
	}

	/// <summary>
	/// Opens this message's dialog. Only one dialog is shown at a time, so nothing happens while
	/// another is up.
	/// </summary>
	public void BringUpDialog() {
		if (backbone.gameGUI.messageDialog != null) {
			return;
		}
		MessageDialog dialog = backbone.CreateMessageDialog(dialogType);
		dialog.bubble = this;
		setUpDialog(dialog);
	}
}
