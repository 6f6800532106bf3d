/// <summary>
/// Kinds of message dialog. Each name is also the name of the dialog prefab that shows it.
/// </summary>
public enum DialogType {
	NEW_PRODUCT,
	NEW_AI_PRODUCT,
	PATENTED_PRODUCT,
	PATENT_WARNING,
	PATENT_COMPLETE_PLAYER,
	PATENT_COMPLETE_AI,
	PATENT_CANCELLED,
	TRIAL_COMPLETE,
	RESEARCH,
	INGREDIENT,
	EVENT
}
