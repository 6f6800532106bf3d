// Stand-in for the engine (UnityEngine.SocialPlatforms): the social API's namespace, which Store
// imports; nothing in it is called.
namespace UnityEngine.SocialPlatforms {
	public enum UserScope {
		Global = 0, FriendsOnly = 1
	}
}
