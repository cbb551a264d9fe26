// Stand-in for the Facebook and Twitter sharing plugin: a local user signs in; posts, app requests and tweets are recorded and printed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SA_Singleton<T> where T : class, new()
{
	static T current;
	public static T instance {
		get { return current ?? (current = new T ()); }
	}

	public static void Reset ()
	{
		current = null;
	}
}

public class FBResult
{
	public string Error;
	public string Text;
}

public class FBPost
{
	public string id, toId, link, name, caption, description, picture, actionName, actionLink, reference;
}

public class SPFacebook : SA_Singleton<SPFacebook>
{
	public event Action OnInitCompleteAction;
	public event Action<bool> OnFocusChangedAction;
	public event Action<FBResult> OnAuthCompleteAction, OnPostingCompleteAction, OnAppRequestCompleteAction;

	public bool IsInited;
	public string UserId;
	public string[] Scopes = new string[0];
	public List<FBPost> Posts = new List<FBPost> ();
	public List<string> AppRequests = new List<string> ();

	// Drops the signed-in user, the records and every handler.
	public static new void Reset ()
	{
		Application.focusChanged -= instance.FocusChanged;
		SA_Singleton<SPFacebook>.Reset ();
	}

	public bool IsLoggedIn {
		get { return UserId != null; }
	}

	public void Init ()
	{
		Application.focusChanged -= FocusChanged;
		Application.focusChanged += FocusChanged;
		IsInited = true;
		if (OnInitCompleteAction != null) OnInitCompleteAction ();
	}

	void FocusChanged (bool focus)
	{
		if (OnFocusChangedAction != null) OnFocusChangedAction (focus);
	}

	public void Login (params string[] scopes)
	{
		UserId = "local-user";
		Scopes = scopes;
		Console.WriteLine ("[facebook] logged in as " + UserId + " (" + string.Join (",", scopes) + ")");
		if (OnAuthCompleteAction != null) OnAuthCompleteAction (new FBResult { Text = "{\"user_id\":\"" + UserId + "\"}" });
	}

	public void Logout ()
	{
		UserId = null;
		Console.WriteLine ("[facebook] logged out");
	}

	public void Post (string toId, string link, string name, string caption, string description, string picture, string actionName, string actionLink, string reference)
	{
		FBResult result = new FBResult ();
		if (!IsLoggedIn) {
			result.Error = "not logged in";
		} else {
			FBPost post = new FBPost { id = UserId + "_post" + (Posts.Count + 1), toId = toId, link = link, name = name, caption = caption,
				description = description, picture = picture, actionName = actionName, actionLink = actionLink, reference = reference };
			Posts.Add (post);
			result.Text = post.id;
			Console.WriteLine ("[facebook] post " + post.id + ": " + name + " " + link + " " + picture);
		}
		if (OnPostingCompleteAction != null) OnPostingCompleteAction (result);
	}

	public void AppRequest (string message)
	{
		FBResult result = new FBResult ();
		if (!IsLoggedIn) {
			result.Error = "not logged in";
		} else {
			AppRequests.Add (message);
			result.Text = "request" + AppRequests.Count;
			Console.WriteLine ("[facebook] app request: " + message);
		}
		if (OnAppRequestCompleteAction != null) OnAppRequestCompleteAction (result);
	}
}

public static class SPShareUtility
{
	public static List<string> Tweets = new List<string> ();

	public static void TwitterShare (string message, Texture2D image = null)
	{
		Tweets.Add (message);
		Console.WriteLine ("[twitter] " + message + (image != null ? " (with image)" : ""));
	}
}
