/*
 * Works like TextToRes, but it clamps the screen dimension between min and max before scaling and
 * uses a single factor. With no upper scale limit, fonts can grow as well as shrink. Awake records
 * each child text mesh's starting font and then fits them all. The static helpers apply the same
 * size rounding to one mesh or read its current size.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextToResPlus : BigPharmaBase
{
    public bool byWidth;

    public int min;
    /// <summary>
    /// Applies to width too when byWidth is set. A 1920 width clamps to 1080, giving scale 0.5625
    /// with factor 1.
    /// </summary>
    public int max = 1080;

    public const int NATIVE_HEIGHT = 1080;
    public const int NATIVE_WIDTH = 1920;

	private static List<int> availableSizes = new List<int>
	{
		10, 11, 12, 14, 16, 18, 20, 22, 26, 30, 40, 50, 60
	};


	private Dictionary<tk2dTextMesh, tk2dFontData> startingFonts;

	public float factor = 1.0f;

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
	    float scale = 0;
	    if (!byWidth)
	    {
		    // A height of 540 with min 0 and max 1080 stays 540, giving scale 1 + (0.5 - 1) = 0.5.
		    float clampedHeight = Mathf.Max(min, Mathf.Min(max,backbone.screenHeight));
            scale = 1.0f + ((clampedHeight/NATIVE_HEIGHT)-1) * factor;
	    }
        else
        {
            float clampedWidth = Mathf.Max(min, Mathf.Min(max,backbone.screenWidth));
            scale = 1.0f + ((clampedWidth/NATIVE_WIDTH)-1) * factor;
        }
		// Without a scale guard, larger ratios step fonts up, for example 30 * 1.5 = 45 rounding
		// to 50.
		foreach (tk2dTextMesh t in startingFonts.Keys)
		{
			string[] nameParts;
			try
			{
				// The name's first four characters split on '-' into size and FontType name.
				// Shorter names are logged and skipped.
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
				// Steps upward at most 20 times to the next listed size. A failed lookup is caught
				// and logged below.
				for (int i = 0; !availableSizes.Contains(newSize) && i < 20; newSize++, i++) { };
				// An unchanged size keeps the original font.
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
	/// Uses the same rounding with at most 10 steps. It assigns even when the size is unchanged.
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
    /// Returns the size parsed from the font name, or 12 when the name cannot be read.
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
