using System.IO;
using UnityEngine;

/// <summary>
/// Thumbnail capture as in DrawInOrderCamera, without layer compositing.
/// </summary>
public class TakeScreenshotCamera : MonoBehaviour
{
	private const float ASPECT_RATIO = 0.5625f; // 9:16 because it becomes the width
	private const int THUMB_WIDTH = 384;
	private const int THUMB_HEIGHT = 216;
	public string captureSaveScreen{get;set;}
	
	private void OnRenderImage (RenderTexture sourceTexture, RenderTexture destTexture)
	{
		Graphics.Blit( sourceTexture, destTexture );
		if( captureSaveScreen != null ) {
			int screenWidth = (int)camera.pixelWidth;
			int screenHeight = (int)camera.pixelHeight;
			// Centred 16:9 crop. At 1920x1200, gameWidth is 1080 and the read starts 60 px up.
			int gameWidth = (int)(screenWidth * ASPECT_RATIO);
			int offsetY = (gameWidth - screenHeight)/2;
			
			Texture2D snap = new Texture2D(screenWidth,gameWidth,TextureFormat.ARGB32,false);
			snap.ReadPixels(new Rect(0,-offsetY,screenWidth,gameWidth),0,0);
			
			int gWidth = THUMB_WIDTH;
			int gHeight = THUMB_HEIGHT;
			Texture2D full = snap;
			snap = TWMath.Resize( snap, gWidth, gHeight );
			Destroy( full );
			
			byte[] bytes = snap.EncodeToPNG();
			Destroy( snap );
			string filename = captureSaveScreen;
			File.WriteAllBytes(filename, bytes);
			
			// Reset so each request produces one file.
			captureSaveScreen = null;
		}
	}
}
