// Stand-in for Steamworks.NET's SteamUserStats (the Steam client's stats and achievements). There is
// no Steam client here: every call fails (returns false) and nothing is kept or unlocked.
namespace Steamworks {
	public static class SteamUserStats {
		public static bool RequestCurrentStats() {
			return false;
		}

		public static bool GetStat(string pchName, out int pData) {
			pData = 0;
			return false;
		}

		public static bool SetStat(string pchName, int nData) {
			return false;
		}

		public static bool SetAchievement(string pchName) {
			return false;
		}

		public static bool StoreStats() {
			return false;
		}
	}
}
