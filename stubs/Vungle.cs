// Stand-in for the Vungle video-ad SDK: an ad is available while online, and playing one runs it to its end at once.
using System;
using UnityEngine;

public static class Vungle
{
	public const double adSeconds = 30;

	public static event Action onAdStartedEvent, onAdFinishedEvent, onCachedAdAvailableEvent;
	public static event Action<double, double> onAdViewedEvent;

	public static bool isAdvertAvailable ()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public static void playAd ()
	{
		if (!isAdvertAvailable ()) {
			Console.WriteLine ("[ads] vungle: no ad available");
			return;
		}
		Console.WriteLine ("[ads] vungle ad played (" + adSeconds + " s)");
		if (onAdStartedEvent != null) onAdStartedEvent ();
		if (onAdViewedEvent != null) onAdViewedEvent (adSeconds, adSeconds);
		if (onAdFinishedEvent != null) onAdFinishedEvent ();
		// The next ad is fetched and cached after one ends.
		if (onCachedAdAvailableEvent != null) onCachedAdAvailableEvent ();
	}

	public static void Reset ()
	{
		onAdStartedEvent = onAdFinishedEvent = onCachedAdAvailableEvent = null;
		onAdViewedEvent = null;
	}
}
