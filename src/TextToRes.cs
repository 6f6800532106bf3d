/*
 * Scales the fonts of child text meshes down for screens smaller than 1920x1080. Awake records
 * each mesh's starting font and computes a scale from the screen-to-native ratios. It parses size
 * and type from the first four characters of each font name and picks the next available size in
 * backbone.fonts. The static helpers apply the same rounding to one mesh or read its current size.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextToRes : BigPharmaBase
{
	/// <summary>
	/// Chooses which dimension factor weights; the other dimension uses otherFactor.
	/// </summary>
	public bool byWidth;

	public const int NATIVE_HEIGHT = 1080;
	public const int NATIVE_WIDTH = 1920;

	/// <summary>
	/// Font sizes assumed to exist in backbone.fonts. Computed sizes round up to one of these.
	/// </summary>
	private static List<int> availableSizes = new List<int>
	{
		10, 11, 12, 14, 16, 18, 20, 22, 26, 30, 40, 50, 60
	};


	private Dictionary<tk2dTextMesh, tk2dFontData> startingFonts;

	public float factor = 1.0f;
	public float otherFactor;

	void Awake() 
	{
		GetStartingValues();
		Fit();
	}

	void GetStartingValues()
	{
		startingFonts = new Dictionary<tk2dTextMesh, tk2dFontData>();
		tk2dTextMesh[] ts = transform.GetComponentsInChildren<tk2dTextMesh>();
		foreach (tk2dTextMesh t in ts)
		{
			startingFonts[t] = t.font;
		}
	}

	void Fit()
	{
		float scale;
		if (!byWidth)
		{
		    // A height ratio of 0.5 with factor 1 and otherFactor 0 gives scale 1 + (0.5 - 1) =
		    // 0.5.
		    scale = 1.0f + ((backbone.screenHeight/NATIVE_HEIGHT)-1) * factor + ((backbone.screenWidth/NATIVE_WIDTH) - 1) * otherFactor;
		}
		else
		{
    		scale = 1.0f + ((backbone.screenWidth/NATIVE_WIDTH)-1) * factor + ((backbone.screenHeight/NATIVE_HEIGHT) - 1) * otherFactor;
		}

		// Only shrinking applies; any scale above 1 leaves every font unchanged.
		if (scale > 1)
		{
			return;
		}

		foreach (tk2dTextMesh t in startingFonts.Keys)
		{
			string[] nameParts;
			try
			{
				// The name's first four characters split on '-' into size and FontType name.
				// Shorter names throw and are logged and skipped.
				nameParts = startingFonts[t].name.Substring(0,4).Split('-');
			}
			catch (System.Exception)
			{
				Debug.LogError("Native font not recognised on GameObject: " + t.gameObject.name);
				continue;
			}

			try
			{
				int oldSize = int.Parse(nameParts[0]);
				FontType type = (FontType)System.Enum.Parse(typeof(FontType), nameParts[1]);
				int newSize = (int)(oldSize * scale);
				// Steps upward at most 20 times to the next listed size. For example, 26 * 0.5 =
				// 13 becomes 14, while 20 * 0.5 = 10 is already listed.
				for (int i = 0; !availableSizes.Contains(newSize) && i < 20; newSize++, i++) { };
				if (newSize == oldSize) continue;
				t.font = backbone.fonts[newSize][type];
			}
			catch (System.Exception err)
			{
				Debug.LogError("Could not swap text to a correct font." + err.ToString());
			}
		}
	}

	/// <summary>
	/// Uses the same rounding with at most 10 steps and no scale guard. It assigns even when the
	/// size is unchanged.
	/// </summary>
	public static void FitExternal(tk2dTextMesh t, int oldSize, float scale, FontType type)
	{
		try
		{
			int newSize = (int)(oldSize * scale);
			for (int i = 0; !availableSizes.Contains(newSize) && i < 10; newSize++, i++) { };
			t.font = backbone.fonts[newSize][type];
		}
		catch (System.Exception)
		{
			Debug.LogError("Could not swap text to a correct font.");
		}
	}

    /// <summary>
    /// Falls back to 12 when the name cannot be split or parsed.
    /// </summary>
    public static int GetCurrentSize(tk2dTextMesh t)
    {
        string[] nameParts;
        try
        {
            nameParts = t.font.name.Substring(0, 4).Split('-');
        }
        catch (System.Exception)
        {
            Debug.LogError("Native font not recognised on GameObject: " + t.gameObject.name);
            return 12;
        }

        try
        {
            return int.Parse(nameParts[0]);
        }
        catch (System.Exception)
        {
            Debug.LogError("Could not swap text to a correct font.");
            return 12;
        }
    }
}
