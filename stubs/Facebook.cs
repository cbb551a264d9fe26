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
	public string link, name;
}

public class SPFacebook : SA_Singleton<SPFacebook>
{
	public event Action OnInitCompleteAction;
	public event Action<bool> OnFocusChangedAction;
	public event Action<FBResult> OnAuthCompleteAction, OnPostingCompleteAction;

	string UserId;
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
		if (OnInitCompleteAction != null) OnInitCompleteAction ();
	}

	void FocusChanged (bool focus)
	{
		if (OnFocusChangedAction != null) OnFocusChangedAction (focus);
	}

	public void Login (params string[] scopes)
	{
		// Sign-in here succeeds at once as a fixed user, with no dialog and whatever scopes are
		// asked for, whereas the real Facebook login shows a dialog and can fail or be cancelled.
		UserId = "local-user";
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
			Posts.Add (new FBPost { link = link, name = name });
			result.Text = UserId + "_post" + Posts.Count;
			Console.WriteLine ("[facebook] post " + result.Text + ": " + name + " " + link + " " + picture);
		}
		if (OnPostingCompleteAction != null) OnPostingCompleteAction (result);
	}

	public void AppRequest (string message)
	{
		if (!IsLoggedIn) {
			Console.WriteLine ("[facebook] app request failed: not logged in");
			return;
		}
		AppRequests.Add (message);
		Console.WriteLine ("[facebook] app request: " + message);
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
