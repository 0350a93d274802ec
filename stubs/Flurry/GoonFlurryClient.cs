// Stand-in for the Flurry analytics plugin's GoonFlurryClient: each call prints one line saying
// what it was given, and nothing is sent anywhere.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GoonFlurryClient
{
	static void Print(string what) { Debug.Log("Flurry: " + what); }

	public static void SetCaptureUncaughtExceptions(bool capture) { Print("SetCaptureUncaughtExceptions " + capture); }
	public static void SetLogEnabled(bool enabled) { Print("SetLogEnabled " + enabled); }
	public static void SetLogEvents(bool logEvents) { Print("SetLogEvents " + logEvents); }
	public static void SetContinueSessionMillis(long millis) { Print("SetContinueSessionMillis " + millis); }
	public static void StartSession(string apiKey) { Print("StartSession " + apiKey); }
	public static void EndSession() { Print("EndSession"); }
	public static void SetUserId(string userId) { Print("SetUserId " + userId); }
	public static void LogPageView() { Print("LogPageView"); }
	/// <summary>
	/// The timed flag is ignored, and nothing reaches Flurry. The plugin passes these events on to
	/// the Flurry SDK.
	/// </summary>
	public static void LogEvent(string eventName, bool timed) { Print("LogEvent " + eventName); }
	public static void LogEvent(string eventName, Dictionary<string, string> parameters, bool timed)
	{
		string text = parameters == null ? string.Empty : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
		Print("LogEvent " + eventName + " {" + text + "}");
	}
	public static void LogError(string errorId, string message, string errorClass) { Print("LogError " + errorId + ": " + message + " (" + errorClass + ")"); }
}
