// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): login, the Graph API, app requests and invites, on a local graph
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public static class FB
	{
		public static bool IsInitialized { get; internal set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
		/// <summary>
		/// A fixed value in this stub, where the SDK returns the app id set in the project's
		/// Facebook settings.
		/// </summary>
		public static string AppId { get { return "1234567890"; } }

		public static void Init(InitDelegate onInitComplete = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		/// <summary>
		/// Does nothing here; the SDK logs an app activation event.
		/// </summary>
		public static void ActivateApp()
		{
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		// Grants the asked permissions to the host's user, on top of those already granted to that user; the answer comes a frame later
		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			FBCallbacks.Later(() =>
			{
				var result = new FBResult();
				var token = AccessToken.CurrentAccessToken;
				if (FBHost.UserId == null)
					result.Error = "Login failed: no Facebook account on this device";
				else
				{
					var granted = (permissions ?? new string[0]).ToList();
					if (token != null && token.UserId == FBHost.UserId)
						granted = token.Permissions.Union(granted).ToList();
					result.AccessToken = AccessToken.CurrentAccessToken = new AccessToken(FBHost.UserId, granted);
				}
				if (callback != null) callback(result);
			});
		}

		/// <summary>
		/// Answered from FBHost's local data through Graph instead of a request to the Graph API,
		/// so any query Graph does not handle comes back as an error.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, WWWForm formData = null)
		{
			FBCallbacks.Later(() =>
			{
				var result = Graph(query, method, formData);
				if (callback != null) callback(result);
			});
		}

		static FBResult Graph(string query, HttpMethod method, WWWForm formData)
		{
			var result = new FBResult();
			var token = AccessToken.CurrentAccessToken;
			var path = query.Split('?')[0].Trim('/').Split('/');
			var id = token != null && path[0] == "me" ? token.UserId : path[0];
			var edge = path.Length > 1 ? path[1] : "";
			if (token == null)
				result.Error = "An active access token must be used to query information about the current user.";
			else if (method == HttpMethod.GET && edge == "" && FBHost.Names.ContainsKey(id))
				result.ResultDictionary = User(id);
			else if (method == HttpMethod.GET && edge == "friends" && id == token.UserId)
				result.ResultDictionary = Data(FBHost.Friends.Select(User));
			else if (method == HttpMethod.GET && edge == "scores")
			{
				var users = id == AppId ? new[] { token.UserId }.Concat(FBHost.Friends) : new[] { id };
				result.ResultDictionary = Data(users.Where(FBHost.Scores.ContainsKey).OrderByDescending(u => FBHost.Scores[u])
					.Select(u => new Dictionary<string, object> { { "score", FBHost.Scores[u] }, { "user", User(u) } }));
			}
			else if (method == HttpMethod.POST && edge == "scores" && id == token.UserId)
			{
				if (!token.Permissions.Contains("publish_actions"))
					result.Error = "(#200) Requires extended permission: publish_actions";
				else
				{
					FBHost.Scores[id] = long.Parse(FormField(formData, "score"));
					result.ResultDictionary = new Dictionary<string, object> { { "success", true } };
				}
			}
			else
				result.Error = "Unsupported " + method + " request: " + query;
			return result;
		}

		/// <summary>
		/// No dialog is shown: only the message is recorded, the other arguments are ignored and
		/// the callback gets an empty result, unlike the SDK's, which reports the request and its
		/// recipients.
		/// </summary>
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
			IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
			FacebookDelegate<IAppRequestResult> callback = null)
		{
			Engine.Record("fb request " + message);
			if (callback != null) FBCallbacks.Later(() => callback(new FBResult { ResultDictionary = new Dictionary<string, object>() }));
		}

		static Dictionary<string, object> User(string id)
		{
			return new Dictionary<string, object> { { "id", id }, { "name", FBHost.Names[id] } };
		}

		static Dictionary<string, object> Data(IEnumerable<Dictionary<string, object>> items)
		{
			return new Dictionary<string, object> { { "data", items.Cast<object>().ToList() } };
		}

		// The form's url-encoded body, as WWWForm.data holds it
		static string FormField(WWWForm form, string name)
		{
			foreach (var pair in System.Text.Encoding.UTF8.GetString(form.data).Split('&'))
			{
				var kv = pair.Split('=');
				if (Uri.UnescapeDataString(kv[0]) == name)
					return Uri.UnescapeDataString(kv[1].Replace('+', ' '));
			}
			return "0";
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				Engine.Record("fb invite " + appLinkUrl);
				if (callback != null) FBCallbacks.Later(() => callback(new FBResult { ResultDictionary = new Dictionary<string, object>() }));
			}
		}
	}
}

namespace Facebook.Unity
{
	// The SDK's own object in the scene: results reach the game on a later frame, as the device's answers do
	internal class FBCallbacks : MonoBehaviour
	{
		private static FBCallbacks _instance;
		private readonly Queue<Action> _pending = new Queue<Action>();

		internal static void Later(Action action)
		{
			if (!_instance)
			{
				var go = new GameObject("Facebook");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<FBCallbacks>();
			}
			_instance._pending.Enqueue(action);
		}

		void Update()
		{
			for (int n = _pending.Count; n > 0; n--)
				_pending.Dequeue()();
		}
	}
}
