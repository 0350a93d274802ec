/*
 * Holds shared constants: HALF_PI, computed in single precision; an AnalyticCategory enum; and
 * string labels in Analytic. The label prefixes GLOBAL_, STORE_, SOCIAL_, INAPP_, STAGE_ and
 * GAMER_ match enum members.
 */
using System;
public class Constants 
{
	//GENERAL
	public const float HALF_PI = 0.5f * (float)Math.PI;
		
	/// <summary>
	/// Member order sets the implicit values 0 through 6 (GLOBAL = 0, ERROR = 6), so reordering
	/// changes any stored or compared numeric value.
	/// </summary>
	public enum AnalyticCategory
	{
		GLOBAL,
		STORE,
		SOCIAL,
		INAPP,
		STAGE,
		GAMER,
		ERROR,
	}
	
	/// <summary>
	/// Values are human-readable labels rather than identifiers, so editing one changes the text
	/// everywhere it is used.
	/// </summary>
	public class Analytic
	{
		public const string GLOBAL_LOADING_TIME = "Loading time";
		public const string GLOBAL_LOW_FPS = "Low FPS";
		public const string GLOBAL_FIRST_LAUNCH_STATISTIC = "First launch stats";
		public const string GLOBAL_SESSION_TIME = "Session time in seconds";
		public const string GLOBAL_TOTAL_STATISTIC = "Session total stats";
		
		public const string STORE_REVIEW = "Store review";
		
		public const string SOCIAL_FACEBOOK_AUTH_SUCCESS = "Facebook auth success";
		public const string SOCIAL_FACEBOOK_AUTH_FAILED = "Facebook auth failed";
		public const string SOCIAL_FACEBOOK_POST = "Facebook post";
		public const string SOCIAL_TWITTER_AUTH_SUCCESS = "Twitter auth success";
		public const string SOCIAL_TWITTER_AUTH_FAILED = "Twitter auth failed";
		public const string SOCIAL_TWITTER_POST = "Twitter post";
		
		public const string INAPP_PURCHASE_SUCCESS = "Purchase success";
		public const string INAPP_PURCHASE_FAILED = "Purchase failed";
		public const string INAPP_BILLING_FAILED = "InApp billing failed";
		public const string INAPP_QUERY_INVENTORY_FAILED = "InApp query inventory failed";
		
		public const string STAGE_COMPLETED_REPEATED = "Stage completed & repeated";
		public const string STAGE_COMPLETED = "Stage completed";
		public const string STAGE_FAILED_REPEATED = "Stage failed & repeated";
		public const string STAGE_FAILED = "Stage failed";
		public const string STAGE_RETRIED = "Stage retried";
		public const string STAGE_STATISTIC = "Stage statistic";

		public const string GAMER_CUSTOMIZE_OPENED_AS_REWARD = "Customize opened as reward";
		public const string GAMER_CUSTOMIZE_OPENED = "Customize opened";
		public const string GAMER_CUSTOMIZE_BOUGHT = "Customize bought";
		public const string GAMER_ACHIEVEMENT_OPENED = "Achievement opened";
	}
}
