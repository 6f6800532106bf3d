/*
 * Blur effect whose strength follows the camera zoom. Init loads the shader and subscribes to zoom
 * changes. Each render blits through a lazily built material.
 */
using UnityEngine;

public class VariableBlur : BigPharmaBase
{
	public float blurAmount;

	private Shader blurShader;
	private Material curMaterial;
	private bool disabled;

	Material material
	{
		get {
			if( curMaterial == null ) {
				curMaterial = new Material(blurShader);
				curMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return curMaterial;
	    }
	}
	
	/// <summary>
	/// Must run before the first render because the material is built from blurShader;
	/// MainCamera.Init calls it for each VariableBlur child.
	/// </summary>
	public void Init ()
	{
		blurShader = Shader.Find ("effects/Blur");
		backbone.mainCamera.OnZoomChange += delegate(float zoom) {
			// Zoom 0.2 gives blur 0.4, and zoom 1 gives 0.
			blurAmount = (1 - zoom) / 2;
		};
	}
	
	private void Update ()
	{

	}

	private void OnDisable() {
		// The getter builds a new material if the old one was destroyed, so it is ready when the
		// component is enabled again.
		if( material != null ) {DestroyImmediate( material );}
	}

	private void OnRenderImage (RenderTexture sourceTexture, RenderTexture destTexture)
	{
		if( !disabled ) {
			material.SetFloat( "_BlurAmount", blurAmount );
			
			Graphics.Blit (sourceTexture, destTexture, material, 0);
		}
		else {
			Graphics.Blit (sourceTexture, destTexture);
		}
	}
}
