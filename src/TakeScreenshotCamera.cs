/*
 * Copies the camera image through unchanged. When captureSaveScreen holds a path, it also saves a
 * PNG thumbnail of a 16:9 band centred on the screen, shrunk to 384x216. The path is then cleared
 * so one request gives one file.
 */
using System.IO;
using UnityEngine;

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
			int screenWidth = camera.pixelWidth;
			int screenHeight = camera.pixelHeight;
			int gameWidth = (int)(screenWidth * ASPECT_RATIO);
			// On a 1920x1200 screen, gameWidth is 1080 and offsetY is -60, so rows 60 to 1139 are
			// read.
			int offsetY = (gameWidth - screenHeight)/2;
			
			Texture2D snap = new Texture2D(screenWidth,gameWidth,TextureFormat.ARGB32,false);
			snap.ReadPixels(new Rect(0,-offsetY,screenWidth,gameWidth),0,0);
			
			Texture2D full = snap;
			snap = TWMath.Resize( snap, THUMB_WIDTH, THUMB_HEIGHT );
			Destroy( full );
			
			byte[] bytes = snap.EncodeToPNG();
			Destroy( snap );
			File.WriteAllBytes(captureSaveScreen, bytes);
			
			captureSaveScreen = null;
		}
	}
}
