/*
 * Moves and zooms the camera rig that shows the production floor. Init finds the four layer
 * cameras by child name and points them at screen-sized render textures that DrawInOrderCamera
 * blends. Update projects the mouse and the four viewport corners onto the ground plane and
 * handles drag panning. FixedUpdate handles edge scrolling, key scrolling and key zoom, mostly
 * only on the production tab. Each movement path ends in PinCamera, which keeps the ground point
 * under the view centre within the grid's tile bounds plus a margin that grows as the view zooms
 * out. Zoom changes go to every tk2d child camera and to OnZoomChange listeners.
 */
using System;
using System.Linq;
using UnityEngine;

public class MainCamera : BigPharmaBase {

	/// <summary>
	/// Local depth at which OutputCameraToLayerBackground places its quad.
	/// </summary>
	public const float LAYER_DEPTH = 350;
	public const float STARTING_ZOOM = 0.7f;
	/// <summary>
	/// While a zoom key is held, each fixed step calls Zoom(±0.025), and zoomSpeed 0.8 turns that
	/// into a change of 0.02.
	/// </summary>
	private const float KEY_ZOOM_FACTOR = 0.025f;

	/// <summary>
	/// Raised by SetZoom only when the clamped zoom differs from the current one.
	/// </summary>
	public event Action<float> OnZoomChange;

	//Grid viewing stuff
	public float maxZoom = 1;
	public float minZoom = 0.2f;
	private float panSensitivity = 1.5f;
	private float zoomSensitivity = 0.003f;
	private float zoomSpeed = 0.8f;

	/// <summary>
	/// A fraction of the viewport: 0.005 of a 1920-wide screen is about 10 pixels.
	/// </summary>
	private float scrollBorder = 0.005f;
	/// <summary>
	/// Index 0 is left, 1 right, 2 down and 3 up, the same as keyScrollSpeed.
	/// </summary>
	private float[] edgeScrollSpeed = new float[4] { 0, 0, 0, 0 };
	private float edgeMaxScrollSpeed;
	private float[] keyScrollSpeed = new float[4] { 0, 0, 0, 0 };
	private float keyMaxScrollSpeed;
	private bool scrollOnEdge = true;
	private float scrollTimer = 0;
	/// <summary>
	/// Seconds the pointer must stay at an edge before edge scrolling starts. Read from settings in
	/// Init, default 0.
	/// </summary>
	private float scrollDelay;
	/// <summary>
	/// Margin in grid units used by IsGridCoordOnScreen.
	/// </summary>
	private const int OUTSIDE_SCREEN_BUFFER = 2;

	private Camera underShadow;
	private Camera shadow;
	private Camera overShadow;
	private Camera worldGUI;
	private tk2dUICamera worldGUIUICamera;
	private OutputCameraToLayerBackground shadowBaseLayerCamera;
	private OutputCameraToLayerBackground overShadowBaseLayerCamera;
	public DrawInOrderCamera drawInOrderCamera;
	
	//Camera Movement
	bool panning;
	Vector3 startMousePan;
	/// <summary>
	/// The drag offset already applied, so each frame passes only the new part to Pan.
	/// </summary>
	Vector3 panSoFar;

	//Camera Movement
	bool zooming;
	Vector3 startMouseZoom;
	Vector3 zoomedSoFar;

	//Camera Screenshots
	int sshotnum = 0;

	// positions
	public Vector3 centerPosOnGrid;
	private Vector3 topLeftCorner;
	private Vector3 topRightCorner;
	private Vector3 bottomLeftCorner;
	private Vector3 bottomRightCorner;
	
	[HideInInspector]
	public GameObject centerGridContainer;
	public float zoomFactor;

	/// <summary>
	/// The first child camera stands for all of them in pixel sizes and rays, so at least one
	/// tk2dCamera child is needed.
	/// </summary>
	public float orthographicPixelsPerMeter {
		get {
			return childCameras[0].CameraSettings.orthographicPixelsPerMeter;
		}
	}

	public Ray ViewportPointToRay(Vector3 screenPos) {
		return childCameras[0].camera.ViewportPointToRay(screenPos);
	}

	public float pixelWidth {
		get { return childCameras[0].camera.pixelWidth; }
	}

	public float pixelHeight {
		get { return childCameras[0].camera.pixelHeight; }
	}
	
	/// <summary>
	/// Extra margin past the tile bounds that PinCamera allows. At zoom 1 it is 0. At zoom 0.2 on a
	/// screen of native height it is 0.8 * 15 = 12 units.
	/// </summary>
	private float extraScroll
	{
		get {
			return (1-zoomFactor) * 15 * backbone.screenHeight / Backbone.NATIVE_SCREEN_HEIGHT; //mutliply by screenHeight/1080 to keep it proportionate to the screen
		}
	}

	//cameras

	private tk2dCamera[] _childCameras;
	/// <summary>
	/// Filled on first access and kept, so tk2dCamera children added later are not included.
	/// </summary>
	public tk2dCamera[] childCameras
	{
		get {
			if( _childCameras == null ) {
				_childCameras = GetComponentsInChildren<tk2dCamera>();
			}
			return _childCameras;
		}
	}
	
	/// <summary>
	/// Each layer camera renders into its own ARGB32 texture with a 16-bit depth buffer, sized to
	/// the screen when Init runs. DrawInOrderCamera then stacks these textures.
	/// </summary>
	public void Init() {
		underShadow = this.transform.Find("UnderShadow").GetComponent<Camera>();
		shadow = this.transform.Find("Shadow").GetComponent<Camera>();
		overShadow = this.transform.Find("OverShadow").GetComponent<Camera>();
		worldGUI = this.transform.Find("WorldGUI").GetComponent<Camera>();
		worldGUIUICamera = worldGUI.GetComponent<tk2dUICamera>();
		drawInOrderCamera = this.transform.Find("DrawInOrderCamera").GetComponent<DrawInOrderCamera>();

		drawInOrderCamera.underShadowTexture = new RenderTexture( Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32 );
		drawInOrderCamera.shadowTexture = new RenderTexture( Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32 );
		drawInOrderCamera.overShadowTexture = new RenderTexture( Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32 );
		drawInOrderCamera.worldGUITexture = new RenderTexture( Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32 );

		underShadow.targetTexture = drawInOrderCamera.underShadowTexture;
		shadow.targetTexture = drawInOrderCamera.shadowTexture;
		overShadow.targetTexture = drawInOrderCamera.overShadowTexture;
		worldGUI.targetTexture = drawInOrderCamera.worldGUITexture;
		scrollDelay = backbone.store.GetFloatSetting( "CONTROLS", "EDGE_SCOLL_DELAY", 0);

		foreach(VariableBlur blur in this.GetComponentsInChildren<VariableBlur>()) {
			blur.Init();
		}
		UpdateEdgeScrollingSetting();
	}

	/// <summary>
	/// Called from Init and can be called again to take up changed control settings.
	/// </summary>
	public void UpdateEdgeScrollingSetting() {
		scrollOnEdge = backbone.control.edgeScrolling;
		edgeMaxScrollSpeed = (float)backbone.store.globalSave.GetGenericSetting<double>("edgeScrollSensitivity");
		keyMaxScrollSpeed = (float)backbone.store.globalSave.GetGenericSetting<double>("keyScrollSensitivity");
	}
	public bool isScrollEnabled = true;
	public bool isDragScrollEnabled = true;
	
	private float depth = 250;
	
	void Update () {
		UpdateWorldPosition();
		// Corner positions are refreshed every frame for IsGridCoordOnScreen.
		UpdateCornerPositions();
		DragPan();
	}

	/// <summary>
	/// A drag with the pan button held (Control.panButton, -1 for none) pans on the production
	/// floor. The drag so far, in pixels over the pixels per meter, goes to Pan a frame's part at a
	/// time.
	/// </summary>
	private void DragPan() {
		int button = backbone.control.panButton;
		if (button < 0 || backbone.gameGUI == null || backbone.gameGUI.currentTab != GameGUI.Tab.PRODUCTION_TAB) {
			panning = false;
			return;
		}
		if (Input.GetMouseButtonDown(button)) {
			panning = true;
			startMousePan = Input.mousePosition;
			panSoFar = Vector3.zero;
		} else if (!Input.GetMouseButton(button)) {
			panning = false;
		}
		if (panning) {
			// Example: the drag started at (500,300), the mouse is now at (450,300) and there are
			// 50 pixels per meter, so drag is (1,0,0). If panSoFar was (0.6,0,0), Pan gets
			// (0.4,0,0).
			Vector3 drag = (startMousePan - Input.mousePosition) / orthographicPixelsPerMeter;
			Pan(drag - panSoFar);
			panSoFar = drag;
		}
	}

	/// <summary>
	/// Turns the mouse pixel into viewport space, casts it onto the y = 0 plane and stores the hit
	/// in backbone.worldPos.
	/// </summary>
	private void UpdateWorldPosition() {
		Vector3 pixelPosition = Input.mousePosition;
		pixelPosition.x /= pixelWidth;
		pixelPosition.y /= pixelHeight;
		Ray ray = ViewportPointToRay( pixelPosition );

		Plane groundPlane = new Plane(Vector3.up, Vector3.zero);
		float rayDistance;
		groundPlane.Raycast(ray, out rayDistance);

		backbone.worldPos = ray.GetPoint(rayDistance);
	}

	/// <summary>
	/// Dividing by zoomFactor makes the same drag move further when zoomed out: (0.4,0,0) / 1.5 /
	/// 0.5 gives about 0.53 along local x.
	/// </summary>
	public void Pan (Vector3 panThisFrame)
	{
		if (isScrollEnabled && isDragScrollEnabled) {
			//cancel pan if it's 0
			if (panThisFrame == Vector3.zero) {
				return;
			}
			//pan camera
			gameObject.transform.Translate( panThisFrame / panSensitivity / zoomFactor );
			//pin camera
			PinCamera();
		}
	}


	//CAMERA SETTINGS
	void FixedUpdate() {
		// Each check ORs into doPin with its call placed first, so every check runs and PinCamera
		// is called at most once per step.
		bool doPin = false;
		if (isScrollEnabled) {
			//Camera Scrolling
			if (scrollOnEdge && backbone.gameGUI != null && backbone.gameGUI.currentTab == GameGUI.Tab.PRODUCTION_TAB) {
				doPin = EdgeScroll() || doPin;
			}
			if ( ( backbone.gameGUI != null && backbone.gameGUI.currentTab == GameGUI.Tab.PRODUCTION_TAB ) || backbone.mapEditor != null ) {
				doPin = KeyScroll() || doPin;
			}
			if (backbone.gameGUI != null && backbone.gameGUI.currentTab == GameGUI.Tab.PRODUCTION_TAB) {
				doPin = KeyZoom() || doPin;
			}
		}
		//bounding to grid
		if ( doPin ) { PinCamera(); }
	}

	public bool Zoom (float rotateZoom)
	{
		// Zoom(0.025) at zoom 0.7 asks for 0.72. The camera is pinned only if SetZoom reports a
		// change.
		float newZoomFactor = zoomFactor + zoomSpeed * rotateZoom;
		if( SetZoom( newZoomFactor ) ) {
			PinCamera();
			return true;
		}
		return false;
	}

	public bool SetZoom( float newZoom )
	{
		// Clamps to [minZoom, maxZoom]: 1.1 becomes 1 and 0.1 becomes 0.2.
		newZoom = Mathf.Min( Mathf.Max(newZoom, minZoom), maxZoom );
		if (newZoom != zoomFactor) {
			zoomFactor = newZoom;
			foreach( tk2dCamera cam in childCameras ) {
				cam.ZoomFactor = newZoom;
			}

			if (OnZoomChange != null) {
				OnZoomChange(newZoom);
			}
			return true;
		}
		return false;
	}

	public void EnableAllCameras() {
		foreach(tk2dCamera cam in childCameras) {
			cam.camera.enabled = true;
		}
	}

	public void DisableAllCameras() {
		foreach(tk2dCamera cam in childCameras) {
			cam.camera.enabled = false;
		}
	}

	public void FadeOut( float d )
	{
		// The cameras are turned off only after the fade completes, but world GUI input stops at
		// once.
		drawInOrderCamera.FadeOut( d, DisableAllCameras );
		worldGUIUICamera.enabled = false;
	}
	
	public void FadeIn( float d )
	{
		// Cameras are enabled first so there is an image to fade in.
		EnableAllCameras();
		drawInOrderCamera.FadeIn( d );
		worldGUIUICamera.enabled = true;
	}

	//Screen touching edge camera movement
	private bool EdgeScroll ()
	{
		bool doPin = false;
		Vector3 pixelPosition = Input.mousePosition;
		pixelPosition.x /= childCameras[0].camera.pixelWidth;
		pixelPosition.y /= childCameras[0].camera.pixelHeight;

		if ((pixelPosition.x < scrollBorder) && (pixelPosition.x >= 0)) {
			scrollTimer += Time.deltaTime;
			if (scrollTimer> scrollDelay) {
				if (edgeScrollSpeed[0] < edgeMaxScrollSpeed) {
					edgeScrollSpeed[0] += edgeMaxScrollSpeed/15;
				}
				gameObject.transform.Translate( -edgeScrollSpeed[0] / zoomFactor, 0, 0);
				doPin=true;
			}
		}

		if ((pixelPosition.x > 1-scrollBorder) && (pixelPosition.x <= 1)) {
			scrollTimer += Time.deltaTime;
			if (scrollTimer> scrollDelay) {
				if (edgeScrollSpeed[1] < edgeMaxScrollSpeed) {
					edgeScrollSpeed[1] += edgeMaxScrollSpeed/15;
				}
				gameObject.transform.Translate( edgeScrollSpeed[1] / zoomFactor, 0, 0);
				doPin=true;
			}
		}

		if ((pixelPosition.y < scrollBorder) && (pixelPosition.y >= 0)) {
			scrollTimer += Time.deltaTime;
			if (scrollTimer> scrollDelay) {
				if (edgeScrollSpeed[2] < edgeMaxScrollSpeed) {
					edgeScrollSpeed[2] += edgeMaxScrollSpeed/15;
				}
				gameObject.transform.Translate( 0, -edgeScrollSpeed[2] / zoomFactor, 0);
				doPin=true;
			}
		}

		if ((pixelPosition.y > 1 - scrollBorder) && (pixelPosition.y <= 1)) {
			scrollTimer += Time.deltaTime;
			if (scrollTimer > scrollDelay) {
				if (edgeScrollSpeed[3] < edgeMaxScrollSpeed) {
					edgeScrollSpeed[3] += edgeMaxScrollSpeed/15;
				}
				gameObject.transform.Translate( 0, edgeScrollSpeed[3] / zoomFactor, 0);
				doPin = true;
			}
		}
		
		if ( pixelPosition.y < 1 - scrollBorder && pixelPosition.y > scrollBorder && pixelPosition.x < 1 - scrollBorder && pixelPosition.x > scrollBorder) {
			scrollTimer = 0;
			for ( int i = 0; i < edgeScrollSpeed.Length; i++ ) {
				edgeScrollSpeed[i] = 0;
			}
		}

		return doPin;
	}

	/// <summary>
	/// Same ramp as edge scrolling but with no delay, and each key's speed drops to 0 when it is
	/// released.
	/// </summary>
	private bool KeyScroll () {
		bool doPin = false;
		//arrow key scroll;
		if (backbone.control.IsKey(Control.Key.LEFT)) {
			if (keyScrollSpeed[0] < keyMaxScrollSpeed) {
				keyScrollSpeed[0] += keyMaxScrollSpeed/15;
			}
			gameObject.transform.Translate( -keyScrollSpeed[0] / zoomFactor, 0, 0);
			doPin = true;
		} else {
			keyScrollSpeed[0] = 0;
		}
		if (backbone.control.IsKey(Control.Key.RIGHT)) {
			if (keyScrollSpeed[1] < keyMaxScrollSpeed) {
				keyScrollSpeed[1] += keyMaxScrollSpeed/15;
			}
			gameObject.transform.Translate( keyScrollSpeed[1] / zoomFactor, 0, 0);
			doPin = true;
		} else {
			keyScrollSpeed[1] = 0;
		}
		if (backbone.control.IsKey(Control.Key.DOWN)) {
			if (keyScrollSpeed[2] < keyMaxScrollSpeed) {
				keyScrollSpeed[2] += keyMaxScrollSpeed/15;
			}
			gameObject.transform.Translate( 0, -keyScrollSpeed[2] / zoomFactor, 0);
			doPin = true;
		} else {
			keyScrollSpeed[2] = 0;
		}
		if (backbone.control.IsKey(Control.Key.UP)) {
			if (keyScrollSpeed[3] < keyMaxScrollSpeed) {
				keyScrollSpeed[3] += keyMaxScrollSpeed/15;
			}
			gameObject.transform.Translate( 0, keyScrollSpeed[3] / zoomFactor, 0 );
			doPin = true;
		} else {
			keyScrollSpeed[3] = 0;
		}
		return doPin;
	}
	private bool KeyZoom () {
		bool doPin = false;
		if( backbone.control.IsKey(Control.Key.ZOOM_IN) ) {
			doPin = backbone.mainCamera.GetComponent<MainCamera>().Zoom(KEY_ZOOM_FACTOR);
		}
		if( backbone.control.IsKey(Control.Key.ZOOM_OUT) ) {
			doPin = backbone.mainCamera.GetComponent<MainCamera>().Zoom(-KEY_ZOOM_FACTOR) || doPin;
		}
		return doPin;
	}

	//Camera's position on grid
	public void FindCenterPosition(){
		Ray cameraRay = underShadow.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		Plane cameraPlane = new Plane(Vector3.up, Vector3.zero);
		float rayDistance;
		cameraPlane.Raycast(cameraRay, out rayDistance);
		centerPosOnGrid = cameraRay.GetPoint(rayDistance);

		if( centerGridContainer == null ) {
			centerGridContainer = new GameObject();
			centerGridContainer.name = "centerGridContainer";
			centerGridContainer.transform.parent = this.transform;
		}

		centerGridContainer.transform.position = centerPosOnGrid;
	}

	/// <summary>
	/// Projects the four viewport corners of the under-shadow camera onto y = 0.
	/// </summary>
	void UpdateCornerPositions(){
		Ray cameraRayTopLeft = underShadow.ViewportPointToRay(new Vector3(0, 1, 0));
		Plane cameraPlaneTopLeft = new Plane(Vector3.up, Vector3.zero);
		float rayDistanceTopLeft;
		cameraPlaneTopLeft.Raycast(cameraRayTopLeft, out rayDistanceTopLeft);
		topLeftCorner = cameraRayTopLeft.GetPoint(rayDistanceTopLeft);
		
		Ray cameraRayTopRight = underShadow.ViewportPointToRay(new Vector3(1, 1, 0));
		Plane cameraPlaneTopRight = new Plane(Vector3.up, Vector3.zero);
		float rayDistanceTopRight;
		cameraPlaneTopRight.Raycast(cameraRayTopRight, out rayDistanceTopRight);
		topRightCorner = cameraRayTopRight.GetPoint(rayDistanceTopRight);
		
		Ray cameraRayBottomLeft = underShadow.ViewportPointToRay(new Vector3(0, 0, 0));
		Plane cameraPlaneBottomLeft = new Plane(Vector3.up, Vector3.zero);
		float rayDistanceBottomLeft;
		cameraPlaneBottomLeft.Raycast(cameraRayBottomLeft, out rayDistanceBottomLeft);
		bottomLeftCorner = cameraRayBottomLeft.GetPoint(rayDistanceBottomLeft);
		
		Ray cameraRayBottomRight = underShadow.ViewportPointToRay(new Vector3(1, 0, 0));
		Plane cameraPlaneBottomRight = new Plane(Vector3.up, Vector3.zero);
		float rayDistanceBottomRight;
		cameraPlaneBottomRight.Raycast(cameraRayBottomRight, out rayDistanceBottomRight);
		bottomRightCorner = cameraRayBottomRight.GetPoint(rayDistanceBottomRight);
	}

	public bool IsGridCoordOnScreen( Coord c ) {
		return IsGridCoordOnScreen( c.m, c.n );
	}

	public bool IsGridCoordOnScreen( Vector3 v ) {
		// x and z are rounded to the nearest grid m and n.
		return IsGridCoordOnScreen( Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.z) );
	}

	/// <summary>
	/// m is checked against the x of the top-right and bottom-left corners, and n against the z of
	/// the top-left and bottom-right corners. A tile up to 2 units past an edge still counts as on
	/// screen.
	/// </summary>
	public bool IsGridCoordOnScreen( int m, int n ) {
		//adding buffer so that things don't just pop off when they're partly off screen
		return m - OUTSIDE_SCREEN_BUFFER < topRightCorner.x && m + OUTSIDE_SCREEN_BUFFER > bottomLeftCorner.x && n - OUTSIDE_SCREEN_BUFFER < topLeftCorner.z && n + OUTSIDE_SCREEN_BUFFER > bottomRightCorner.z;
	}

	//keeping camera on the grid
	public void PinCamera(){
		FindCenterPosition();
		float m = Mathf.Min( backbone.grid.maxTileM + extraScroll, Mathf.Max( backbone.grid.minTileM - extraScroll, centerPosOnGrid.x ) );
		float n = Mathf.Min( backbone.grid.maxTileN + extraScroll, Mathf.Max( backbone.grid.minTileN - extraScroll, centerPosOnGrid.z ) );

		if( m != centerPosOnGrid.x || n != centerPosOnGrid.z ) {
			SetPosition(new Vector3(m, 0, n));
			FindCenterPosition();
		}
	}

	#region Movement/Position functions
	
	public Vector3 GetCameraPositionForCoord( Vector3 gridPos ) {
		// Moves back 250 units along the forward axis rotated by Euler(45,45,0) from the ground
		// point.
		gridPos = new Vector3(gridPos.x, 0, gridPos.z); //removing random height values that can happen, otherwise position calculation is much much messier.

		gridPos += Quaternion.Euler( 45, 45, 0 ) * new Vector3( 0, 0, -depth );
		return gridPos;
	}
	
	public void SetPosition( Coord cameraPos ) {
		SetPosition( new Vector3( cameraPos.m, 0, cameraPos.n ) );
	}
	
	public void SetPosition(Vector3 pos) {
		gameObject.transform.position = GetCameraPositionForCoord( pos );
	}
	
	#endregion
	
	/// <summary>
	/// Only the tk2d UI input camera is turned off; the world GUI layer still renders.
	/// </summary>
	public void DisableGUI() {
		worldGUIUICamera.enabled = false;
	}
}
