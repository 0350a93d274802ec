using System;
using System.Collections.Generic;
using UnityEngine;
using static GameEntities;

/// <summary>
/// Localized strings of the current language, read from Resources/Locale/&lt;language&gt;.json, a
/// flat JSON object of key to string (a string may be a format template with {0}, {1}...). A
/// language without its own file falls back to en_US.
/// </summary>
public static class LocaleResources
{
	private const string LOCALE_PATH = "Locale/";
	private const ELanguage DEFAULT_LANGUAGE = ELanguage.en_US;

	/// <summary>
	/// Key prefixes of the collision and combo texts StageGUIController picks from at random.
	/// </summary>
	private const string COLLISION_KEY_PREFIX = "stage_score_window_tooltip_collision_";
	private const string COMBO_SCORE_KEY_PREFIX = "stage_score_window_tooltip_combo_score_";

	private static Dictionary<string, string> strings = null;

	/// <summary>
	/// Raised by Rebuild, after the strings of the new language are loaded.
	/// </summary>
	public static Action OnLanguageChanged;

	/// <summary>
	/// Locale keys (not texts) of the collision tooltips, in key order.
	/// </summary>
	public static List<string> localizationCollisions = new List<string>();

	/// <summary>
	/// Locale keys (not texts) of the combo tooltips, in key order; each text takes {0} score and
	/// {1} combo.
	/// </summary>
	public static List<string> localizationComboScore = new List<string>();

	/// <summary>
	/// Loads the strings of the gamer's language (en_US while the gamer settings are not loaded).
	/// </summary>
	public static void Initialization()
	{
		ELanguage language = DEFAULT_LANGUAGE;
		if (GamerController.gamer != null && GamerController.gamer.GamerSettings != null)
		{
			language = GamerController.gamer.GamerSettings.Language;
		}

		Dictionary<string, string> table = LoadTable(language);
		if (table == null && language != DEFAULT_LANGUAGE)
		{
			Debug.LogWarning(string.Format("LocaleResources: no strings for {0}, using {1}", language, DEFAULT_LANGUAGE));
			language = DEFAULT_LANGUAGE;
			table = LoadTable(language);
		}
		if (table == null)
		{
			Debug.LogError("LocaleResources: no strings for " + DEFAULT_LANGUAGE);
			table = new Dictionary<string, string>();
		}

		strings = table;
		Debug.Log(string.Format("LocaleResources: {0} strings loaded for {1}", strings.Count, language));
	}

	/// <summary>
	/// Fills the collision and combo key lists from the loaded strings.
	/// </summary>
	public static void BuildDictionaries()
	{
		if (strings == null)
		{
			Initialization();
		}

		localizationCollisions.Clear();
		localizationComboScore.Clear();

		foreach (string key in strings.Keys)
		{
			if (key.StartsWith(COLLISION_KEY_PREFIX, StringComparison.Ordinal))
			{
				localizationCollisions.Add(key);
			}
			else if (key.StartsWith(COMBO_SCORE_KEY_PREFIX, StringComparison.Ordinal))
			{
				localizationComboScore.Add(key);
			}
		}

		localizationCollisions.Sort(StringComparer.Ordinal);
		localizationComboScore.Sort(StringComparer.Ordinal);
	}

	/// <summary>
	/// Reloads the strings after a language change and raises OnLanguageChanged.
	/// </summary>
	public static void Rebuild()
	{
		Initialization();
		BuildDictionaries();

		if (OnLanguageChanged != null)
		{
			OnLanguageChanged();
		}
	}

	/// <summary>
	/// A missing key returns the key itself.
	/// </summary>
	public static string GetStringByName(string key)
	{
		if (strings == null)
		{
			Initialization();
		}

		string value;
		if (key != null && strings.TryGetValue(key, out value) && value != null)
		{
			return value;
		}

		Debug.LogWarning("LocaleResources: no string for key " + key);
		return key;
	}

	/// <summary>
	/// The string used as a format template for args; a template that does not fit args is
	/// returned unformatted.
	/// </summary>
	public static string GetStringByName(string key, object[] args)
	{
		string template = GetStringByName(key);
		if (args == null || args.Length == 0 || template == null)
		{
			return template;
		}

		try
		{
			return string.Format(template, args);
		}
		catch (FormatException e)
		{
			Debug.LogWarning(string.Format("LocaleResources: bad template for key {0}: {1}", key, e.Message));
			return template;
		}
	}

	/// <summary>
	/// Null when the language has no file or the file can't be read.
	/// </summary>
	private static Dictionary<string, string> LoadTable(ELanguage language)
	{
		TextAsset asset = Resources.Load<TextAsset>(LOCALE_PATH + language.ToString());
		if (asset == null || string.IsNullOrEmpty(asset.text))
		{
			return null;
		}

		try
		{
			return JsonFx.Json.JsonReader.Deserialize<Dictionary<string, string>>(asset.text);
		}
		catch (Exception e)
		{
			Debug.LogError(string.Format("LocaleResources: can't read strings for {0}\n{1}", language, e));
			return null;
		}
	}
}
