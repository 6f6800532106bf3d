using UnityEngine;

/// <summary>
/// One block of the custom game form. The dialog stacks blocks top to bottom: preSpacer above,
/// then height.
/// </summary>
public interface ICustomGameForm {
	void RevertToDefaultValue();
	float preSpacer { get; }
	float height { get; }
	Transform transform { get; }
}
