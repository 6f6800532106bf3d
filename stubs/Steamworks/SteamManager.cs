// Stand-in for Steamworks.NET's SteamManager, the MonoBehaviour that starts the Steam client and keeps
// it running. The Steam client isn't part of this build, so it never initialises.
using UnityEngine;

public class SteamManager : MonoBehaviour {
	// True once the Steam client has started; never here.
	public static bool Initialized {
		get { return false; }
	}
}
