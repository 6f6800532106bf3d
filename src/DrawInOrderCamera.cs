/*
 * Draws the camera's own image and then four layer render textures over it each frame. The layers
 * share one alpha value, which the fades tween, and the shadow layer is also scaled by
 * shadowAlpha. Setting one of the two capture properties asks for a capture on the next render.
 * One request saves a 16:9 thumbnail to a given path, and the other saves a full-size PNG without
 * the world GUI layer. Each request is cleared once it is handled, so it runs a single time.
 */
using System.IO;
using UnityEngine;

public class DrawInOrderCamera : BigPharmaBase
{
	/// <summary>
	/// Screen width times this gives the height of the captured band: a 1920-wide screen gives 1080
	/// rows, held below in gameWidth.
	/// </summary>
	private const float ASPECT_RATIO = 0.5625f; // 9:16 because it becomes the width
	private const int THUMB_WIDTH = 384;
	private const int THUMB_HEIGHT = 216;

	public float shadowAlpha;

	public RenderTexture underShadowTexture;
	public RenderTexture shadowTexture;
	public RenderTexture overShadowTexture;
	public RenderTexture worldGUITexture;
	
	private Shader shader;
	private Material curMaterial;
	/// <summary>
	/// The tweens find alphaAmount by its string name, so renaming that property would break FadeIn
	/// and FadeOut.
	/// </summary>
	private GoTweenConfig fadeOut = new GoTweenConfig().floatProp("alphaAmount", 0 ).setEaseType( GoEaseType.QuadInOut );
	private GoTweenConfig fadeIn = new GoTweenConfig().floatProp("alphaAmount", 1 ).setEaseType( GoEaseType.QuadInOut );
	
	public float alphaAmount{get;set;}
	
	/// <summary>
	/// The shader is looked up on every access, but the material is built only while curMaterial is
	/// null. It is then kept for reuse and is hidden and not saved with the scene.
	/// </summary>
	Material material
	{
		get {
			shader = Shader.Find("effects/ChangeAlpha");
			if( curMaterial == null ) {
				curMaterial = new Material(shader);
				curMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return curMaterial;
	    }
	}
	
	private void Start ()
	{
		// Null makes this camera draw to the screen. Alpha starts at 1 so the layers are fully
		// visible until a fade runs.
		camera.targetTexture = null;
		alphaAmount = 1;
	}
	
	private void OnRenderImage (RenderTexture sourceTexture, RenderTexture destTexture)
	{
		// The blit order sets the stacking: source, under-shadow, shadow, over-shadow, world GUI.
		// The shadow layer uses alphaAmount * shadowAlpha, so with alpha 1 and shadowAlpha 0.4 it
		// is drawn at 0.4, and the alpha is then put back for the later layers.
		material.SetFloat( "_AlphaAmount", alphaAmount);
		Graphics.Blit( sourceTexture, destTexture);
		Graphics.Blit( underShadowTexture, destTexture, material );
		material.SetFloat( "_AlphaAmount", alphaAmount * shadowAlpha);
		Graphics.Blit( shadowTexture, destTexture, material );
		material.SetFloat( "_AlphaAmount", alphaAmount);
		Graphics.Blit( overShadowTexture, destTexture, material );
		Graphics.Blit( worldGUITexture, destTexture, material );
		
		// Reads a 16:9 band centred on the screen. On a 1920x1200 screen, gameWidth is 1080 and
		// offsetY is (1080-1200)/2 = -60, so the read starts 60 rows up and takes 1080 rows. The
		// band is shrunk to 384x216 and written as PNG.
		if( captureSaveScreen != null ) {
			int screenWidth = camera.pixelWidth;
			int screenHeight = camera.pixelHeight;
			int gameWidth = (int)(screenWidth * ASPECT_RATIO);
			int offsetY = (gameWidth - screenHeight)/2;
			
			Texture2D snap = new Texture2D(screenWidth,gameWidth,TextureFormat.ARGB32,false);
			snap.ReadPixels(new Rect(0,-offsetY,screenWidth,gameWidth),0,0);
			
			Texture2D full = snap;
			snap = TWMath.Resize( snap, THUMB_WIDTH, THUMB_HEIGHT );
			Destroy( full );
			
			byte[] bytes = snap.EncodeToPNG();
			Destroy( snap );
			File.WriteAllBytes(captureSaveScreen, bytes);
			
			// Cleared so only one thumbnail is written per request.
			captureSaveScreen = null;
		}
		
		// Recomposites the camera's own image and every layer except worldGUITexture into a
		// temporary texture. RenderTexture.active must point at it before ReadPixels.
		if( captureScreenNoGUI ) {
			int screenWidth = camera.pixelWidth;
			int screenHeight = camera.pixelHeight;
			
			Texture2D snap = new Texture2D(screenWidth,screenHeight,TextureFormat.ARGB32,false);
			RenderTexture tex = RenderTexture.GetTemporary(screenWidth, screenHeight);
			
			Graphics.Blit( sourceTexture, tex );
			Graphics.Blit( underShadowTexture, tex, material );
			material.SetFloat( "_AlphaAmount", alphaAmount * shadowAlpha);
			Graphics.Blit( shadowTexture, tex, material );
			material.SetFloat( "_AlphaAmount", alphaAmount);
			Graphics.Blit( overShadowTexture, tex, material );
			RenderTexture.active = tex;
			snap.ReadPixels(new Rect(0,0,screenWidth,screenHeight),0,0);
			RenderTexture.ReleaseTemporary(tex);
		
			byte[] bytes = snap.EncodeToPNG();
			Destroy( snap );
			string filename = PrintScreenCamera.GetScreenShotName();
			File.WriteAllBytes(filename, bytes);
		
			// Cleared so one key press gives one file. The log line is written one frame later by
			// the coroutine.
			captureScreenNoGUI = false;
			StartCoroutine(PrintScreenCamera.PrintScreenCaptureToLog(filename));
		}
	}
	
	/// <summary>
	/// Tweens alphaAmount to 0 over d seconds. The callback runs only when the tween completes.
	/// </summary>
	public void FadeOut( float d, Callback callback )
	{
		GoTween src = Go.to( this, d, fadeOut );
		src.setOnCompleteHandler( delegate(AbstractGoTween tween) {
			callback.Invoke();
		});
	}
	
	public void FadeIn( float d )
	{
		Go.to( this, d, fadeIn );
	}
	
	public string captureSaveScreen{get;set;}
	public bool captureScreenNoGUI{get;set;}
}
