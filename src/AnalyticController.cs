/*
 * Sends analytics to two backends, the Flurry client wrapper and Analytics.gua, and echoes each
 * event to the Unity log. The Flurry session starts in Awake and ends when
 * GlobalSequenceController raises OnAppQuit; the handler is unsubscribed in OnDestroy. The static
 * logEvent overloads send each event to both backends: Flurry gets a name with optional
 * parameters, and gua gets a category, name and single label. The remaining helpers only fix the
 * category and the event name for specific cases.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnalyticController : MonoBehaviour
{
	private const string FLURRY_APPLICATION_KEY = "YOUR_FLURRY_API_KEY";
	
	private void Awake()
	{
		StartSession();
		
		GlobalSequenceController.OnAppQuit += EndSession;
	}
	
	private void OnDestroy()
	{
		GlobalSequenceController.OnAppQuit -= EndSession;
	}
	
	private void StartSession()
	{
		GoonFlurryClient.SetCaptureUncaughtExceptions (true);
		GoonFlurryClient.SetLogEnabled (true);
		GoonFlurryClient.SetLogEvents (true);
		// Passes 6000 ms as the window within which a resumed app continues the same Flurry
		// session.
		GoonFlurryClient.SetContinueSessionMillis (6000);
		
		GoonFlurryClient.StartSession(FLURRY_APPLICATION_KEY);
		// Sessions are tied to the device's unique identifier rather than to an account.
		GoonFlurryClient.SetUserId(SystemInfo.deviceUniqueIdentifier);
		GoonFlurryClient.LogPageView();
		
		Debug.Log("AnalyticController.StartSession: success");
	}
	
	private void EndSession()
	{
		GoonFlurryClient.EndSession();
		Debug.Log("AnalyticController.EndSession: success");
	}
	
	public static void logEvent(Constants.AnalyticCategory category, string eventName)
	{
		GoonFlurryClient.LogEvent(eventName, false);

        Analytics.gua.sendEventHit(category.ToString(), eventName);
		
		Debug.Log(eventName);
	}
	
	public static void logEvent(Constants.AnalyticCategory category, string eventName, string eventValue)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// A single value is sent to Flurry as a one-entry dictionary keyed by the event name.
		parameters.Add(eventName, eventValue);
		
		GoonFlurryClient.LogEvent(eventName, parameters, false);

        Analytics.gua.sendEventHit(category.ToString(), eventName, eventValue);
		
		Debug.Log(string.Format("{0}: {1}", eventName, eventValue));
	}
	
	public static void logEvent(Constants.AnalyticCategory category, string eventName, Dictionary<string, string> parameters)
	{
		string parms = string.Empty;
		// The parameters are flattened into one label for gua, for example "lowFps = 12.50 FPS,
		// scene = Menu, ", with a trailing separator.
		foreach (KeyValuePair<string, string> pair in parameters)
		{
			parms += string.Format("{0} = {1}, ", pair.Key, pair.Value);
		}
		
		GoonFlurryClient.LogEvent(eventName, parameters, false);

        Analytics.gua.sendEventHit(category.ToString(), eventName, parms);
		
		Debug.Log(string.Format("{0}: {1}", eventName, parms));
	}
	
	public static void logError(string errorId, string message, System.Type errorType)
	{
		GoonFlurryClient.LogError(errorId, message, errorType.ToString());

        // Errors go to gua under the ERROR category, with the error id as the action and the
        // message as the label.
        Analytics.gua.sendEventHit(Constants.AnalyticCategory.ERROR.ToString(), errorId, message);
		
		Debug.LogError(string.Format("{0}: {1} ({2})", errorId, message, errorType));
	}
	
	public static void logLowFPS(float fps)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("lowFps", string.Format("{0:F2} FPS", fps));
		parameters.Add("scene", Application.loadedLevelName);
		// Reports "-1" when no stage is active, so StageParameters is only read during a stage.
		parameters.Add("stageId", StageController.CurrentStatus != EStageStatus.INACTIVE ? StageController.StageParameters.StageId.ToString() : "-1");
		logEvent(Constants.AnalyticCategory.GLOBAL, "Low FPS", parameters);
	}
	
	public void logPostTwitter(string message)
	{
		logEvent(Constants.AnalyticCategory.SOCIAL, "Twitter post", message);
	}
	
	public static void logPostFacebook(string message)
	{
		logEvent(Constants.AnalyticCategory.SOCIAL, "Facebook post", message);
	}
	
	public static void logPurchaseFailedEvent(string error)
	{
		logEvent(Constants.AnalyticCategory.INAPP, "Purchase failed", error);
	}
	
	public static void logBillingNotSupportedEvent(string error)
	{
		logEvent(Constants.AnalyticCategory.INAPP, "InApp billing failed", error);
	}
	
	public static void logQueryInventoryFailedEvent(string error)
	{
		logEvent(Constants.AnalyticCategory.INAPP, "InApp query inventory failed", error);	
	}
}
