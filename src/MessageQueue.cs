using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Row of message bubbles at the top left. Each message opens its dialog when its bubble is
/// clicked; the dialog then dismisses or deselects the bubble through this queue. The newest
/// bubble is on the right.
/// </summary>
public class MessageQueue : BigPharmaBase {
	private const float DEPTH = -0.1f;
	private const float SPACER = 0.05f;
	private const float BUBBLE_WIDTH = 0.6f;

	private List<MessageBubble> bubbles = new List<MessageBubble>();
	private MessageBubble selectedBubble;

	/// <summary>
	/// A new product stays queued until it is named, so its dialog cannot dismiss it.
	/// </summary>
	public MessageBubble AddNewProductMessage(ProductData product) {
		MessageBubble bubble = AddMessage(DialogType.NEW_PRODUCT, "message_new_product", false, dialog => dialog.SetProduct(product));
		bubble.product = product;
		return bubble;
	}

	public MessageBubble AddProductPatentedMessage(ProductData product, Patent patent) {
		MessageBubble bubble = AddMessage(DialogType.PATENTED_PRODUCT, "message_patented_product", true, dialog => dialog.SetCannotSellPatentedProduct(product, patent));
		bubble.product = product;
		return bubble;
	}

	public MessageBubble AddNewAIProductMessage(ProductData product) {
		return AddMessage(DialogType.NEW_AI_PRODUCT, "message_new_ai_product", true, dialog => dialog.SetNewAiProduct(product));
	}

	public MessageBubble AddDemandChangeEvent(EventSpec eventSpec, bool eventEnded) {
		return AddMessage(DialogType.EVENT, "message_event", true, dialog => dialog.SetEvent(eventSpec, eventEnded));
	}

	public MessageBubble AddPatentComplete(Patent patent) {
		if (patent.GetPlayer() == GameState.PLAYER) {
			return AddMessage(DialogType.PATENT_COMPLETE_PLAYER, "message_patent", true, dialog => dialog.SetPatentCompletePlayer(patent));
		}
		return AddMessage(DialogType.PATENT_COMPLETE_AI, "message_patent_ai", true, dialog => dialog.SetPatentCompleteAI(patent));
	}

	/// <summary>
	/// patent is the competitor's completed patent that cancelled the player's draft.
	/// </summary>
	public MessageBubble AddPatentCancelledMessage(Patent patent) {
		return AddMessage(DialogType.PATENT_CANCELLED, "message_patent_ai", true, dialog => dialog.SetPatentCancelled(patent));
	}

	public MessageBubble AddTrialCompleteMessage(TrialData trial) {
		return AddMessage(DialogType.TRIAL_COMPLETE, "message_trial", true, dialog => dialog.SetTrialCompletePlayer(trial));
	}

	public MessageBubble AddResearchMessage(ResearchSpec spec) {
		return AddMessage(DialogType.RESEARCH, "message_research", true, dialog => dialog.SetResearchSpec(spec));
	}

	public MessageBubble AddIngredientMessage(DrugSpec spec) {
		return AddMessage(DialogType.INGREDIENT, "message_ingredient", true, dialog => dialog.SetIngredientSpec(spec));
	}

	private MessageBubble AddMessage(DialogType type, string icon, bool dismissable, Action<MessageDialog> setUpDialog) {
		MessageBubble bubble = backbone.CreateMessageBubble();
		bubble.transform.parent = transform;
		bubble.Init(type, icon, dismissable, setUpDialog);
		bubble.uiItem.OnClick += () => {
			Select(bubble);
			bubble.BringUpDialog();
		};
		SetSelectedLook(bubble, false);
		bubbles.Add(bubble);
		Layout();
		return bubble;
	}

	/// <summary>
	/// Returns the first queued bubble about the product, or null.
	/// </summary>
	public MessageBubble GetProductBubble(ProductData product) {
		foreach (MessageBubble bubble in bubbles) {
			if (bubble.product == product) {
				return bubble;
			}
		}
		return null;
	}

	private void Select(MessageBubble bubble) {
		if (selectedBubble != null) {
			SetSelectedLook(selectedBubble, false);
		}
		selectedBubble = bubble;
		SetSelectedLook(bubble, true);
	}

	public void Deselect(MessageBubble bubble) {
		SetSelectedLook(bubble, false);
		if (selectedBubble == bubble) {
			selectedBubble = null;
		}
	}

	/// <summary>
	/// Takes the bubble out of the queue. The bubbles to its right move left to close the gap,
	/// sliding when animated.
	/// </summary>
	public void Dismiss(MessageBubble bubble, bool animate) {
		Deselect(bubble);
		bubbles.Remove(bubble);
		bubble.RemoveTweens();
		Destroy(bubble.gameObject);
		Layout(animate);
	}

	private void Layout(bool animate = false) {
		for (int i = 0; i < bubbles.Count; i++) {
			Vector3 position = new Vector3(i * (BUBBLE_WIDTH + SPACER), 0, DEPTH);
			if (animate && bubbles[i].transform.localPosition != position) {
				Go.to(bubbles[i].transform, 0.2f, new GoTweenConfig().localPosition(position, false).setEaseType(GoEaseType.QuadOut));
			} else {
				bubbles[i].transform.localPosition = position;
			}
		}
	}

	private void SetSelectedLook(MessageBubble bubble, bool on) {
		bubble.transform.Find("Selected").gameObject.SetActive(on);
	}
}
