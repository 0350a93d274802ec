// Stand-in for the Google Universal Analytics plugin (Analytics.gua, a GoogleUniversalAnalytics):
// each event hit prints one line, and nothing is sent anywhere.
using UnityEngine;

public static class Analytics
{
	public static GoogleUniversalAnalytics gua = new GoogleUniversalAnalytics();
}

public class GoogleUniversalAnalytics
{
	public void sendEventHit(string eventCategory, string eventAction, string eventLabel = null)
	{
		Debug.Log("Analytics: " + eventCategory + " / " + eventAction + (eventLabel == null ? string.Empty : " / " + eventLabel));
	}
}
