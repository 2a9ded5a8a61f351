// Stand-in for Facebook's side of the Facebook SDK for Unity: the account on the device, the users, my friends and the scores
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FBHost
	{
		internal static string UserId;
		internal static readonly Dictionary<string, string> Names = new Dictionary<string, string>();
		internal static readonly List<string> Friends = new List<string>();
		internal static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

		public static void Reset()
		{
			UserId = null;
			Names.Clear();
			Friends.Clear();
			Scores.Clear();
			FB.IsInitialized = false;
			AccessToken.CurrentAccessToken = null;
		}

		public static void SetUser(string id, string name)
		{
			UserId = id;
			Names[id] = name;
		}

		public static void AddFriend(string id, string name, int score)
		{
			Names[id] = name;
			if (!Friends.Contains(id)) Friends.Add(id);
			Scores[id] = score;
		}
	}
}
