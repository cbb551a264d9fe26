// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): an ad is ready while online, and showing one ends at once with its result.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool IsReady (string zoneId = null)
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}

		public static void Show (string zoneId = null, ShowOptions options = null)
		{
			ShowResult result = IsReady (zoneId) ? ShowResult.Finished : ShowResult.Failed;
			Console.WriteLine ("[ads] unity ad " + (zoneId ?? "default") + ": " + result);
			if (options != null && options.resultCallback != null) options.resultCallback (result);
		}
	}
}
