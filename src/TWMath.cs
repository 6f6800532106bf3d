using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;

/// <summary>
/// Shared helpers: grid directions, modulo, shuffles and copies, colours, the demand formulas,
/// durations and ids. BrimeTec hands on to the helpers both carry.
/// </summary>
public static class TWMath {

	/// <summary>
	/// Neighbour offsets by direction: 0 is +m, 1 is +n, 2 is -m, 3 is -n. Rotating a tile by 90
	/// degrees moves its direction d to d+1.
	/// </summary>
	public static Coord[] adjacents = new Coord[] {
		new Coord(1, 0),
		new Coord(0, 1),
		new Coord(-1, 0),
		new Coord(0, -1)
	};

	private const int DAYS_PER_YEAR = 365;
	private const int DAYS_PER_MONTH = 30;
	private const float COLOR_SATURATION = 0.55f;
	private const float COLOR_BRIGHTNESS = 0.95f;

	/// <summary>
	/// Modulo that is never negative for a positive m: mod(-1, 4) is 3.
	/// </summary>
	public static int mod(int x, int m) {
		int r = x % m;
		return r < 0 ? r + m : r;
	}

	public static float mod(float x, float m) {
		float r = x % m;
		return r < 0 ? r + m : r;
	}

	public static IEnumerator DoInOneFrame(Callback callback) {
		yield return null;
		callback();
	}

	public static IEnumerator DoWithDelay(float delay, Callback callback) {
		yield return new WaitForSeconds(delay);
		callback();
	}

	/// <summary>
	/// Shuffles in place (Fisher-Yates), drawing from UnityEngine.Random so a seed repeats it.
	/// </summary>
	public static void KnuthShuffle<T>(this IList<T> list) {
		for (int i = list.Count - 1; i > 0; i--) {
			int j = UnityEngine.Random.Range(0, i + 1);
			T t = list[i];
			list[i] = list[j];
			list[j] = t;
		}
	}

	/// <summary>
	/// The colour with its hue, saturation and value replaced by those given; a negative one keeps
	/// the colour's own. Alpha is kept.
	/// </summary>
	public static Color GetModifiedColor(this Color color, float hue, float saturation, float value) {
		float h, s, v;
		Color.RGBToHSV(color, out h, out s, out v);
		Color c = Color.HSVToRGB(hue >= 0f ? hue : h, saturation >= 0f ? saturation : s, value >= 0f ? value : v);
		c.a = color.a;
		return c;
	}

	/// <summary>
	/// Puts the object in the placeholder object's place (its parent, local position, rotation and
	/// scale) and destroys the placeholder.
	/// </summary>
	public static void SwapForPlaceholder(this GameObject gameObject, GameObject placeholder) {
		Transform p = placeholder.transform;
		gameObject.transform.SetParent(p.parent, false);
		gameObject.transform.localPosition = p.localPosition;
		gameObject.transform.localRotation = p.localRotation;
		gameObject.transform.localScale = p.localScale;
		UnityEngine.Object.Destroy(placeholder);
	}

	/// <summary>
	/// Compares two numbers for a sort, largest first when descending is true.
	/// </summary>
	public static int CompareTo(this int a, int b, bool descending) {
		return descending ? b.CompareTo(a) : a.CompareTo(b);
	}

	/// <summary>
	/// New dictionary and new lists; the elements themselves are shared.
	/// </summary>
	public static Dictionary<K, List<V>> DeepCopyDictionaryOfLists<K, V>(Dictionary<K, List<V>> dictionary) {
		Dictionary<K, List<V>> copy = new Dictionary<K, List<V>>();
		foreach (KeyValuePair<K, List<V>> pair in dictionary) {
			copy[pair.Key] = new List<V>(pair.Value);
		}
		return copy;
	}

	/// <summary>
	/// Copies through the save format (LitJson), so the copy is what a save and load would give:
	/// public fields and properties are copied, private and non-serialized state starts afresh.
	/// </summary>
	public static T DeepClone<T>(T obj) {
		return JsonMapper.ToObject<T>(JsonMapper.ToJson(obj));
	}

	/// <summary>
	/// Reads 0xRRGGBBAA: 0xFF0000FF is opaque red.
	/// </summary>
	public static Color ColorFromHex(long hex) {
		return new Color(((hex >> 24) & 0xFF) / 255f, ((hex >> 16) & 0xFF) / 255f, ((hex >> 8) & 0xFF) / 255f, (hex & 0xFF) / 255f);
	}

	/// <summary>
	/// An effect's hue in degrees (0..359), fixed by its id.
	/// </summary>
	public static int CalculateColorValue(Effect effect) {
		return Convert.ToInt32(effect.hash.Substring(0, 6), 16) % 360;
	}

	/// <summary>
	/// Mixes the hues of the effects active at this concentration (as a mean direction on the
	/// colour wheel). With no active effect the drug is white.
	/// </summary>
	public static Color CalculateColorFromEffects(Effect[] effects, int concentration) {
		float x = 0;
		float y = 0;
		int n = 0;
		foreach (Effect effect in effects) {
			if (effect != null && effect.IsInRegion(concentration)) {
				float angle = effect.colorValue * Mathf.PI / 180f;
				x += Mathf.Cos(angle);
				y += Mathf.Sin(angle);
				n++;
			}
		}
		if (n == 0) {
			return Color.white;
		}
		float hue = mod(Mathf.Atan2(y, x) * 180f / Mathf.PI, 360f) / 360f;
		return Color.HSVToRGB(hue, COLOR_SATURATION, COLOR_BRIGHTNESS);
	}

	/// <summary>
	/// A formula is a list of polynomial coefficients, constant first: {a, b, c} gives
	/// a + b·x + c·x². No formula gives 0.
	/// </summary>
	public static float CalculateFromFormula(double[] formula, float x) {
		if (formula == null) {
			return 0;
		}
		double result = 0;
		double power = 1;
		foreach (double coefficient in formula) {
			result += coefficient * power;
			power *= x;
		}
		return (float)result;
	}

	/// <summary>
	/// Seasonal wave: mag · sin(2π (tick + offset) / period). No cyclic term gives 0.
	/// </summary>
	public static float CalculateCyclicFromFormula(Cyclic cyclic, int tickNumber) {
		if (cyclic == null) {
			return 0;
		}
		return cyclic.mag * Mathf.Sin(2f * Mathf.PI * (tickNumber + cyclic.offset) / cyclic.period);
	}

	/// <summary>
	/// A number fixed by the text, used as a random seed.
	/// </summary>
	public static int CalculateStringValue(string s) {
		int value = 0;
		foreach (char c in s) {
			value = unchecked(value * 31 + c);
		}
		return value;
	}

	public static int ChooseRandomMaxStrengthForEffect(Effect effect) {
		return UnityEngine.Random.Range(effect.GetLowerBoundary(), effect.GetUpperBoundary() + 1);
	}

	/// <summary>
	/// A flat mesh of the given size centred on the origin, facing -z, with UVs 0..1.
	/// </summary>
	public static Mesh CreateSquareMesh(float width, float height) {
		Mesh mesh = new Mesh();
		float w = width / 2f;
		float h = height / 2f;
		mesh.vertices = new Vector3[] {
			new Vector3(-w, -h, 0),
			new Vector3(w, -h, 0),
			new Vector3(-w, h, 0),
			new Vector3(w, h, 0)
		};
		mesh.uv = new Vector2[] {
			new Vector2(0, 0),
			new Vector2(1, 0),
			new Vector2(0, 1),
			new Vector2(1, 1)
		};
		mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
		mesh.RecalculateNormals();
		return mesh;
	}

	/// <summary>
	/// Lower-case hex MD5 of the text, cut to length characters.
	/// </summary>
	public static string GenerateMD5Hash(string s, int length) {
		byte[] hash;
		using (MD5 md5 = MD5.Create()) {
			hash = md5.ComputeHash(Encoding.UTF8.GetBytes(s));
		}
		StringBuilder sb = new StringBuilder();
		foreach (byte b in hash) {
			sb.Append(b.ToString("x2"));
		}
		return sb.ToString().Substring(0, length);
	}

	/// <summary>
	/// Same effects (in any slot order), concentration, form and owner give the same id, as in
	/// "acne-cough_5_PILL_player".
	/// </summary>
	public static string GenerateUniqueProductId(Effect[] effects, int concentration, Drug.Type type, string player) {
		List<string> ids = new List<string>();
		foreach (Effect effect in effects) {
			if (effect != null) {
				ids.Add(effect.id);
			}
		}
		ids.Sort(StringComparer.Ordinal);
		return string.Join("-", ids.ToArray()) + "_" + concentration + "_" + type + "_" + player;
	}

	/// <summary>
	/// A number of ticks (days) as text: years and months, months and days, or days.
	/// </summary>
	public static string GetDurationValue(int ticks) {
		Backbone backbone = SingletonPrefab<Backbone>.instance;
		int years = ticks / DAYS_PER_YEAR;
		int months = (ticks % DAYS_PER_YEAR) / DAYS_PER_MONTH;
		int days = (ticks % DAYS_PER_YEAR) % DAYS_PER_MONTH;
		if (years != 0) {
			if (months == 0) {
				return backbone.SS("&durationYears>", years.ToString());
			}
			return backbone.SS("&durationYearsMonths>", years.ToString(), months.ToString());
		}
		if (months != 0) {
			if (days == 0) {
				return backbone.SS("&durationMonths>", months.ToString());
			}
			return backbone.SS("&durationMonthsDays>", months.ToString(), days.ToString());
		}
		return backbone.SS("&durationDays>", days.ToString());
	}

	public static T GetRandomValueFromArray<T>(T[] array) {
		return array[UnityEngine.Random.Range(0, array.Length)];
	}

	/// <summary>
	/// No array sums to 0.
	/// </summary>
	public static int GetSumOfIntArray(int[] array) {
		int sum = 0;
		if (array != null) {
			foreach (int i in array) {
				sum += i;
			}
		}
		return sum;
	}

	public static string GetUppercaseFirst(string s) {
		if (string.IsNullOrEmpty(s)) {
			return s;
		}
		return char.ToUpper(s[0]) + s.Substring(1);
	}

	/// <summary>
	/// Scales a texture to a new size by bilinear sampling.
	/// </summary>
	public static Texture2D Resize(Texture2D source, int width, int height) {
		Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, false);
		for (int y = 0; y < height; y++) {
			for (int x = 0; x < width; x++) {
				result.SetPixel(x, y, source.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height));
			}
		}
		result.Apply();
		return result;
	}

	/// <summary>
	/// Rounds to whole pixels, a hundredth of a unit: 0.123 becomes 0.12.
	/// </summary>
	public static float RoundToPixel(float p) {
		return Mathf.Round(p * 100f) / 100f;
	}
}
