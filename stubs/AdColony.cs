// Stand-in for the AdColony video-ad SDK: a configured zone has a rewarded (V4VC) video while online; showing one ends at once in OnV4VCResult.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdColony
{
	// The zone's reward as set up on the ad network's dashboard.
	public const string rewardName = "coins";
	public const int rewardAmount = 10;

	public static HashSet<string> zones = new HashSet<string> ();
	public static Action<bool, string, int> OnV4VCResult;

	public static void Configure (string version, string appId, params string[] zoneIds)
	{
		zones.UnionWith (zoneIds);
		Console.WriteLine ("[ads] adcolony " + version + " configured app " + appId + " zones " + string.Join (",", zoneIds));
	}

	public static bool IsV4VCAvailable (string zoneId)
	{
		return zones.Contains (zoneId) && Application.internetReachability != NetworkReachability.NotReachable;
	}

	public static bool ShowV4VC (bool popup, string zoneId)
	{
		if (!IsV4VCAvailable (zoneId)) {
			Console.WriteLine ("[ads] adcolony: no video in zone " + zoneId);
			return false;
		}
		Console.WriteLine ("[ads] adcolony video played in zone " + zoneId);
		if (OnV4VCResult != null) OnV4VCResult (true, rewardName, rewardAmount);
		return true;
	}

	public static void Reset ()
	{
		zones.Clear ();
		OnV4VCResult = null;
	}
}
