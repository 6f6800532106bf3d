/*
 * Builds a quad the size of the scene that shows this camera's target texture. The quad sits
 * LAYER_DEPTH ahead in local space on outputLayer. Its scale follows 1/zoom, so at zoom 0.5 it is
 * scaled by 2.
 */
using UnityEngine;

public class OutputCameraToLayerBackground : BigPharmaBase
{
	public int outputLayer;
	public Shader shader;

	private GameObject plane;
	
	private void Start ()
	{
		plane = new GameObject("Plane");
		MeshFilter meshFilter = (MeshFilter)plane.AddComponent(typeof(MeshFilter));
		meshFilter.mesh = TWMath.CreateSquareMesh( backbone.sceneWidth, backbone.sceneHeight );
		MeshRenderer meshRenderer = plane.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
		meshRenderer.material.shader = shader;
		// The target texture is read once here, so it must already be set when Start runs.
		meshRenderer.material.mainTexture = camera.targetTexture;
		
		plane.transform.parent = this.transform;
		
		plane.transform.localRotation = Quaternion.Euler(0,0,0);
		plane.transform.localPosition = new Vector3(0, 0, MainCamera.LAYER_DEPTH);
		
		plane.layer = outputLayer;
		plane.hideFlags = HideFlags.HideAndDontSave;

		backbone.mainCamera.OnZoomChange += delegate(float zoom) {
			plane.transform.localScale = Vector3.one / zoom;
		};
	}
}
