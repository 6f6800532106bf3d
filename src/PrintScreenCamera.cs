/*
 * Handles two screenshot keys. The normal key saves the screen through
 * Application.CaptureScreenshot. The no-GUI key only sets a flag, and DrawInOrderCamera handles it
 * on its next render. Both paths name files with GetScreenShotName and log the path one frame
 * later.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class PrintScreenCamera : BigPharmaBase
{
	public static string GetScreenShotName()
	{
		string folder = Backbone.USER_DATA_PATH + "Screenshots";
		if( !Directory.Exists(folder) ) {
			Directory.CreateDirectory( folder );
		}
		// Names carry hour, minute, second and date, so two shots in the same second get the same
		// name.
		return string.Format("{0}/screenshot_{1}.png", folder, DateTime.Now.ToString("HH_mm_ss dd-MM-yy"));
	}

	private void LateUpdate ()
	{
		if( backbone.control.IsKeyDown( Control.Key.PRINT_SCREEN ) ) {
			string filename = GetScreenShotName();
			Application.CaptureScreenshot( filename );
			StartCoroutine( PrintScreenCaptureToLog( filename ) );
		}
		else if( backbone.control.IsKeyDown( Control.Key.PRINT_SCREEN_NO_GUI ) ) {
			backbone.mainCamera.drawInOrderCamera.captureScreenNoGUI = true;
		}
	}
	
	public static IEnumerator PrintScreenCaptureToLog(string filename)
	{
		// Waits one frame before writing the log line.
		yield return null;

		string debugString = string.Format( "Took screenshot to: {0}", filename );
		backbone.logger.Log( debugString );
		Debug.Log( debugString );
	}
}
