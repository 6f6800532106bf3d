// Stand-in for 2D Toolkit (tk2d): tk2dCamera (a pixel-exact orthographic camera with a zoom factor),
// its settings, tk2dCameraAnchor and tk2dUICamera.
using UnityEngine;

public class tk2dCameraSettings {
	// How many screen pixels one world unit covers at zoom 1.
	public float orthographicPixelsPerMeter = 100f;
}

// Keeps its Camera's orthographic size at half its pixel height in units, divided by the zoom. Every
// camera of this game is one, so a Camera a placeholder adds on request comes with a tk2dCamera
// (AddedWith, see GameObject).
[RequireComponent(typeof(Camera))]
[AddedWith(typeof(Camera))]
public class tk2dCamera : MonoBehaviour {
	tk2dCameraSettings cameraSettings = new tk2dCameraSettings();
	float zoomFactor = 1f;

	public tk2dCameraSettings CameraSettings {
		get { return cameraSettings; }
	}

	// Above 1 shows the world larger.
	public float ZoomFactor {
		get { return zoomFactor; }
		set {
			zoomFactor = Mathf.Max(0.01f, value);
			UpdateCameraMatrix();
		}
	}

	void Awake() {
		UpdateCameraMatrix();
	}

	// The screen or target size may change from frame to frame.
	void LateUpdate() {
		UpdateCameraMatrix();
	}

	void UpdateCameraMatrix() {
		Camera c = camera;
		c.orthographicSize = c.pixelHeight / 2f / cameraSettings.orthographicPixelsPerMeter / zoomFactor;
	}
}

// Pins its object to a point of a camera's view; the game only sets the camera.
public class tk2dCameraAnchor : MonoBehaviour {
	Camera anchorCamera;

	public Camera AnchorCamera {
		get { return anchorCamera; }
		set { anchorCamera = value; }
	}
}

// Marks a camera whose view tk2d's UI items are clicked through.
public class tk2dUICamera : MonoBehaviour {
}
