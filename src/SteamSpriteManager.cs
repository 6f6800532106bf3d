using UnityEngine;

/// <summary>
/// Makes the steam puffs of the factory floor: the construction puffs round a piece being built or
/// removed, and the puffs a machine lets off while it works (its spec's steamInfo).
/// </summary>
public class SteamSpriteManager : BigPharmaBase {

	/// <summary>
	/// Same as the steam sprite collection's pixels per metre, so spec offsets are in sprite pixels.
	/// </summary>
	private const float PIXELS_PER_METER = 150f;
	private const float CONSTRUCTION_DRIFT = 0.8f;
	private const float CONSTRUCTION_MAX_DELAY = 0.15f;

	private static string[] CLIPS = new string[] {
		"steam_comp01",
		"steam_comp02",
		"steam_comp03",
		"steam_comp04"
	};

	/// <summary>
	/// A puff on the edge of tile c on side d (0 +m, 1 +n, 2 -m, 3 -n), blowing outwards.
	/// </summary>
	public void CreateSteamAtCoordInDirection(Coord c, int d) {
		Vector2 edge = TWMath.adjacents[d] * 0.5f;
		Steam steam = backbone.CreateSteam();
		steam.transform.position = new Vector3(c.m + edge.x, 0, c.n + edge.y);
		steam.Play(CLIPS[Random.Range(0, CLIPS.Length)], Color.white,
			new Vector3(edge.x, 0, edge.y) * CONSTRUCTION_DRIFT, Random.Range(0, CONSTRUCTION_MAX_DELAY));
	}

	/// <summary>
	/// Entries are given per rotation of the piece: only those whose angle matches the
	/// equipment's are played. x and y are pixel offsets on screen from the piece, delay is in
	/// milliseconds, rotate turns the puff in degrees, and r, g, b are 0 to 255 (all 0, the
	/// default, means plain white).
	/// </summary>
	public void PlayEquipmentSteams(EquipmentSpec.SteamInfo[] steamInfo, Equipment equipment) {
		foreach (EquipmentSpec.SteamInfo info in steamInfo) {
			if (info.angle != equipment.angle) {
				continue;
			}
			Steam steam = backbone.CreateSteam();
			// The steam faces the camera, so its own right and up are the screen's.
			steam.transform.position = equipment.transform.position
				+ steam.transform.rotation * new Vector3(info.x, info.y, 0) / PIXELS_PER_METER;
			steam.transform.rotation = steam.transform.rotation * Quaternion.Euler(0, 0, info.rotate);
			Color color = Color.white;
			if (info.r + info.g + info.b > 0) {
				color = new Color(info.r / 255f, info.g / 255f, info.b / 255f, 1f);
			}
			steam.Play(CLIPS[Random.Range(0, CLIPS.Length)], color, Vector3.zero, info.delay / 1000f);
		}
	}
}
