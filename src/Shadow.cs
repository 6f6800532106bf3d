/*
 * Makes a child text mesh a shadow of its parent's text: Start copies the font and text and moves
 * it to shadowOffset, and UpdateShadow copies the text again when called.
 */
using UnityEngine;

public class Shadow : MonoBehaviour 
{
	public Vector3 shadowOffset;
	
	private tk2dTextMesh parentTextMesh;
	private tk2dTextMesh shadowTextMesh;
	
	[ExecuteInEditMode]
	void Start ()
	{
		parentTextMesh = transform.parent.GetComponent<tk2dTextMesh>();
		shadowTextMesh = GetComponent<tk2dTextMesh>();
		shadowTextMesh.font = parentTextMesh.font;
		shadowTextMesh.text = parentTextMesh.text;
		transform.localPosition = shadowOffset;
	}
	
	public void UpdateShadow()
	{
		shadowTextMesh.text = parentTextMesh.text;
	}
}
