/*
 * Static helpers shared across the game: recursive walks over a GameObject hierarchy, JSON and XML
 * (de)serialization from downloads, text, files and streams, number and money formatting, MD5
 * hashing, and building a stage's goal briefing text. The deserializers mostly log failures and
 * return null or default(T) instead of throwing, so callers must check results. The GetMD5
 * overloads all share one static hasher and one static StringBuilder through ConvertBytesToString,
 * which clears the builder on each call. GetGoalsDescription ties together stage goals, the
 * usable-object dictionary and localized string templates.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using JsonFx.Json;
using static GameEntities;


public enum EMouseInteract
{
    NONE = 0,
    MOVE,
    SCROLL
}

public class Utils
{
    /// <summary>
    /// Yields numbered lines such as "2. text" in GetGoalsDescription.
    /// </summary>
    private const string MULTIPLY_DESCRIPTION_TEMPLATE = "{0}. {1}";

    /// <summary>
    /// One hasher instance is reused by every GetMD5 overload.
    /// </summary>
    static readonly MD5 md5Hash = MD5.Create();
    /// <summary>
    /// Reused by ConvertBytesToString, which clears it at the start of each call, so each result is
    /// taken out with ToString before the next call overwrites it.
    /// </summary>
    static readonly StringBuilder sBuilder = new StringBuilder();

    /// <summary>
    /// Color is a value type, so changing the local copy leaves the caller's value untouched; red
    /// with 0.5 gives half-transparent red.
    /// </summary>
    public static Color ChangeColorAlpha(Color color, float newAlpha)
    {
        Color newColor = color;
        newColor.a = newAlpha;
        return newColor;
    }

    /// <summary>
    /// Wraps text in NGUI colour markup: "ff0000" and "Hi" give "[ff0000]Hi[-]", where "[-]" closes
    /// the colour.
    /// </summary>
    public static string GetColoredNGUIText(string hex, string text)
    {
        return string.Format( "[{0}]{1}[-]", hex, text );
    }

    /// <summary>
    /// Values are layer indices (0–31), not bit masks; they are cast to int and passed where a
    /// layer number is expected, including GameObject.layer.
    /// </summary>
    public enum LayerMaskEnum
    {
        Default = 0,
        TrasparentFX = 1,
        IgnoreRaycast = 2,
        Water = 4,
        NGUI = 8,
        JellySprite = 9,
        Background = 14
    }

    public static Camera FindCameraForLayer(Utils.LayerMaskEnum layerMask)
    {
        return NGUITools.FindCameraForLayer((int)layerMask);
    }

    /// <summary>
    /// ignoreRoot only affects the starting object; the recursive calls use the default, so every
    /// descendant is set.
    /// </summary>
    public static void SetActiveRecursively(GameObject rootObject, bool active, bool ignoreRoot = false)
    {
        if (!ignoreRoot)
        {
            rootObject.SetActive(active);
        }

        // Enumerating a Transform visits its direct children; recursion reaches the deeper levels.
        foreach (Transform childTransform in rootObject.transform)
        {
            SetActiveRecursively(childTransform.gameObject, active);
        }
    }

    public static void SetSpriteRenderVisibilityRecursively(GameObject rootObject, bool value, bool ignoreRoot = false)
    {
        // Objects without a renderer are skipped, but their children are still visited.
        if (!ignoreRoot && rootObject.renderer != null)
        {
            rootObject.renderer.enabled = value;
        }

        foreach (Transform childTransform in rootObject.transform)
        {
            SetSpriteRenderVisibilityRecursively(childTransform.gameObject, value);
        }
    }

    public static void SetCollidersEnabledRecursively(GameObject rootObject, bool value, bool ignoreRoot = false)
    {
        // Same walk as the renderer version: missing colliders are skipped, children are always
        // visited.
        if (!ignoreRoot && rootObject.collider != null)
        {
            rootObject.collider.enabled = value;
        }

        foreach (Transform childTransform in rootObject.transform)
        {
            SetCollidersEnabledRecursively(childTransform.gameObject, value);
        }
    }

    public static class TagMask
    {
		public const string UNTAGGED = "Untagged";
        public const string GAMER = "Blob";
        public const string STAGE_OBJECT = "StageObject";
        public const string STAGE = "Stage";
        public const string CLICK_ALLOWED = "ClickAllowed";
    }

    public static void SetTagRecursively(GameObject rootObject, string tag, bool ignoreRoot = false)
    {
        // As with the other recursive setters, ignoreRoot applies only to the starting object.
        if (!ignoreRoot)
        {
            rootObject.tag = tag;
        }

        foreach (Transform childTransform in rootObject.transform)
        {
            SetTagRecursively(childTransform.gameObject, tag);
        }
    }

    public static void SetLayerMaskRecursively(GameObject rootObject, Utils.LayerMaskEnum layerMask, bool ignoreRoot = false)
    {
        if (!ignoreRoot)
        {
            rootObject.layer = (int)layerMask;
        }

        foreach (Transform childTransform in rootObject.transform)
        {
            SetLayerMaskRecursively(childTransform.gameObject, layerMask);
        }
    }

    /// <summary>
    /// Collects depth-first: the root's own components first, then each child's whole subtree in
    /// transform order; recursive calls always include the child itself, and the result is an empty
    /// list when nothing matches.
    /// </summary>
    public static List<T> GetScriptsInChilds<T>(GameObject rootObject, bool ignoreRoot = false) where T : UnityEngine.Component
    {
        List<T> scriptsList = new List<T>();

        if (!ignoreRoot)
        {
            Component[] scripts = rootObject.GetComponents(typeof(T));
            foreach (Component script in scripts)
            {
                scriptsList.Add((T)script);
            }
        }

        foreach (Transform childTransform in rootObject.transform)
        {
            List<T> childList = GetScriptsInChilds<T>(childTransform.gameObject);
            scriptsList.AddRange(childList);
        }

        return scriptsList;
    }

    /// <summary>
    /// Searches only the root and its direct children, not deeper levels, returning the first match
    /// in that order or null.
    /// </summary>
    public static T FindChildComponent<T>(Transform root) where T : Component
    {
        if (root.GetComponent<T>() != null)
        {
            return root.GetComponent<T>();
        }

        foreach (Transform t in root.transform)
        {
            if (t.GetComponent<T>() != null)
            {
                return t.GetComponent<T>();
            }
        }

        return null;
    }

    public static T FindChildComponent<T>(Transform root, string name) where T : Component
    {
        // Returns null when no child of that name exists; otherwise the result is that child's
        // component, which can still be null.
        Transform resultTransform = root.FindChild(name);
        if (resultTransform != null)
        {
            return resultTransform.GetComponent<T>();
        }

        return null;
    }

    /// <summary>
    /// Produces e.g. "[1, 2, 3]", "[]" for an empty array and "null" for a null array; the
    /// separator is skipped after the last element.
    /// </summary>
    public static string ArrayToString(object[] array)
    {
        if (array == null)
        {
            return "null";
        }

        StringBuilder sb = new StringBuilder("[");
        int length = array.Length;
        for (int i = 0; i < length; i++)
        {
            sb.Append(array[i].ToString());
            if (i != length - 1)
            {
                sb.Append(", ");
            }
        }

        sb.Append("]");
        return sb.ToString();
    }

    /// <summary>
    /// Uses the default comparer for T, so IEquatable&lt;T&gt; is used when implemented and null
    /// arguments compare without throwing.
    /// </summary>
    public static bool GenericCompare<T>(T obj1, T obj2)
    {
        return EqualityComparer<T>.Default.Equals(obj1, obj2);
    }

	#region Number utilites

	/// <summary>
	/// Only ASCII '0' to '9' count, by comparing character codes; other Unicode digits return
	/// false.
	/// </summary>
	public static bool IsNumeric(char c)
	{
		const int zero = '0';
		const int nine = '9';

		int cInt = c;

		if (zero <= cInt && cInt <= nine)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Means "parses as a 32-bit int": "-12" and " 7 " pass under TryParse's default integer style,
	/// while "1.5" or values beyond the Int32 range fail.
	/// </summary>
	public static bool IsNumeric(string str)
	{
        int value = -1;
        return Int32.TryParse(str, out value);
    }

	#endregion

    #region File utilites


    public static bool IsFileExist(string path)
    {
        return false;
    }

    #endregion

    #region JSON utilites

    /// <summary>
    /// JsonFx builds T from the text; a null result is only logged, so callers must handle a null
    /// or default value.
    /// </summary>
    public static T GetDataFromJSON<T>(string json)
    {
        T data = JsonReader.Deserialize<T>(json);
        if (data == null)
        {
            Debug.Log(typeof(T) + " data null");
        }

        return data;
    }

    /// <summary>
    /// Same as the overload above but with caller-supplied reader settings.
    /// </summary>
    public static T GetDataFromJSON<T>(string json, JsonReaderSettings settings)
    {
        JsonReader jsonReader = new JsonReader(json, settings);
        T data = jsonReader.Deserialize<T>();
        if (data == null)
        {
            Debug.Log(typeof(T) + " data null");
        }

        return data;
    }

    /// <summary>
    /// A null argument yields an empty string rather than the JSON literal null.
    /// </summary>
    public static string GetJSONFromData<T>(T data)
    {
        return data != null ? JsonWriter.Serialize(data) : string.Empty;
    }

    #endregion

    #region XML utilites

    /// <summary>
    /// Get data resource defined tag type in T parameter
    /// </summary>
    /// <param name="wwwData">Recived data from the server</param>
    /// <param name="callerName">use name of your current context for info messages</param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static T GetDataFromWWWXML<T>(WWW wwwData, string callerName)
    {
        if (wwwData != null)
        {
            // A new serializer is created for each call, bound to T.
            XmlSerializer serializer = new XmlSerializer(typeof (T));
            using (MemoryStream ms = new MemoryStream(wwwData.bytes))
            {
                XmlTextReader reader = new XmlTextReader(ms);
                // Clearing the resolver stops the reader from loading external DTDs or entities
                // referenced by the downloaded document.
                reader.XmlResolver = null;
                T retObj = default(T);

                // Any deserialization failure is logged with the caller's name and default(T)
                // comes back, so a failure looks the same to the caller as a document that
                // produced default.
                try
                {
                    retObj = (T)serializer.Deserialize(reader);
                }
                catch (Exception e)
                {
                    Debug.LogError(callerName + " cant deserialize data. " + e.Message + " " + e.StackTrace);
                }

                // Returning inside the using block still disposes the memory stream.
                return retObj;
            }
        }

        Debug.LogError(callerName + " wwwData==null !");
        return default(T);
    }

    /// <summary>
    /// Text counterpart of GetDataFromWWWXML: null text logs and returns default(T), and parse
    /// errors are logged, not thrown.
    /// </summary>
    public static T GetDataFromTextXML<T>(string xmlText, string callerName)
    {
        if (xmlText != null)
        {
            XmlSerializer serializer = new XmlSerializer(typeof (T));
            StringReader reader = new StringReader(xmlText);
            T retObj = default(T);

            try
            {
                retObj = (T)serializer.Deserialize(reader);
            }
            catch (Exception e)
            {
                Debug.LogError(callerName + " cant deserialize data. " + e.Message + " " + e.StackTrace);
            }

            return retObj;
        }

        Debug.LogError(callerName + " wwwData==null !");
        return default(T);
    }

    /// <summary>
    /// With throwOnError the error surfaces as a generic Exception; otherwise it is only logged. A
    /// missing file throws from the StreamReader constructor, outside the try.
    /// </summary>
    public static T GetDataFromXMLFile<T>(string fileName, string callerName, bool throwOnError = false)
    {     
        // An empty error string after the branches means success; a non-empty one decides between
        // throwing and logging.
        string error = string.Empty;
        T retObj = default(T);
        if (!string.IsNullOrEmpty(fileName))
        {
            var serializer = new XmlSerializer(typeof(T));

            using (StreamReader reader = new StreamReader(fileName))
            {
                try
                {
                    retObj = (T)serializer.Deserialize(reader);
                }
                catch (Exception e)
                {
                    error = callerName + " cant deserialize data. " + e.Message + " " + e.StackTrace;
                }
            }
        }
        else
        {
            error = callerName + " fileName==null !";
        }

        if (!string.IsNullOrEmpty(error))
        {
            if (throwOnError)
            {
                throw new Exception(error);
            }
            Debug.LogError(error);
        }

        return retObj;
    }

    public static void SaveDataToXMLFile<T>(T data, string fileName, string callerName, bool overwrite = false, bool throwOnError = false)
    {

        // Single error path: with throwOnError it throws, so the return after each call runs only
        // when the error was just logged.
        Action<string> invokeError = (error) =>
        {
            if (throwOnError)
            {
                throw new Exception(error);
            }
            else
            {
                Debug.LogError(error);
            }
        };

        if (string.IsNullOrEmpty(fileName))
        {
            invokeError(callerName + " fileName==null !");
            return;
        }

        if (IsFileExist(fileName) && !overwrite)
        {
            invokeError(callerName + ": file " + fileName + " already exists. Overwrite == false");
            return;
        }

        XmlSerializer serializer = new XmlSerializer(typeof(T));

        try
        {
            // Passing append = false truncates any existing file and replaces its content.
            using (StreamWriter writer = new StreamWriter(fileName, false))
            {
                serializer.Serialize(writer, data);
            }
        }
        catch (Exception e)
        {
            // With throwOnError, the exception thrown here from inside the catch replaces the
            // original one, carrying its message and stack trace only as text.
            invokeError(callerName + " cant serialize data. " + e.Message + " " + e.StackTrace);
            return;
        }
    }

    /// <summary>
    /// Runtime-type version for streams: reads from the stream's current position, does not dispose
    /// the stream, and on failure logs the whole exception and returns null.
    /// </summary>
    public static object GetDataFromXMLStream( Stream inputStream, Type dataType )
    {
        if ( inputStream == null )
        {
            Debug.LogError("inputStream == null!");
            return null;
        }

        XmlSerializer serializer = new XmlSerializer(dataType);
        object retObj = null;

        try
        {
            retObj = serializer.Deserialize(inputStream);
        }

        catch (Exception e)
        {
            Debug.LogError("Can't deserialize data. " + e.ToString());
        }

        return retObj;
    }

    /// <summary>
    /// Runtime-type version of GetDataFromTextXML; null text or a failed parse returns null after
    /// logging.
    /// </summary>
    public static object GetDataFromTextXML( string xmlText, Type dataType, string callerName )
    {
        if ( xmlText == null )
        {
            Debug.LogError( callerName + " wwwData==null !" );
            return null;
        }

        XmlSerializer serializer = new XmlSerializer( dataType );
        StringReader reader = new StringReader( xmlText );
        object retObj = null;

        try
        {
            retObj = serializer.Deserialize( reader );
        }

        catch ( Exception e )
        {
            Debug.LogError( callerName + " cant deserialize data. " + e.Message + " " + e.StackTrace );
        }

        return retObj;
    }

    #endregion

    #region Hashmap utilites

    /// <summary>
    /// Reflects over the type's public fields and public properties, static ones included, and maps
    /// each name to its ToString text; null property values become an empty string.
    /// </summary>
    public static Dictionary<string, string> GetHashmapFromObject(object obj)
    {
        Dictionary<string, string> retHash = new Dictionary<string, string>();

        Type t = obj.GetType();
        //get fields
        foreach (FieldInfo field in t.GetFields())
        {
            string name = field.Name;
            string value = field.GetValue(obj).ToString();
            retHash.Add(name, value);
        }
        //get properties
        foreach (PropertyInfo property in t.GetProperties())
        {
            string name = property.Name;
            object valueAsObj = property.GetValue(obj, null);
            string value = valueAsObj == null ? string.Empty : valueAsObj.ToString();
            retHash.Add(name, value);
        }
        return retHash;
    }

    #endregion

    #region Conversions

    /// <summary>
    /// Pads one-digit values to two digits: 7 gives "07", -3 gives "-03", while 12 and -15 come
    /// back unchanged.
    /// </summary>
    public static string ConvertIntToXXFormatString(int value)
    {
        if (0 <= value && value < 10)
        {
            return string.Format("0{0}", value);
        }
        else if (-10 < value && value < 0)
        {
            return string.Format("-0{0}", System.Math.Abs(value));
        }
        return value.ToString();
    }

    /// <summary>
    /// Left-pads non-negative values to four characters: 5 gives "0005", 42 "0042", 999 "0999", and
    /// 12345 stays "12345".
    /// </summary>
    public static string ConvertMoneyToString(int value)
    {
        string result = string.Empty;

        if (value < 10)
        {
            result = string.Format("000{0}", value);
        }
        else if (value >= 10 && value < 100)
        {
            result = string.Format("00{0}", value);
        }
        else if (value >= 100 && value < 1000)
        {
            result = string.Format("0{0}", value);
        }
        else
        {
            result = value.ToString();
        }

        return result;
    }

    /// <summary>
    /// Below 10000 it uses the four-digit padding; from 10000 on it shows whole thousands plus one
    /// truncated tenth after a comma: 12345 gives "12,3K", 10950 "10,9K", 12000 "12K".
    /// </summary>
    public static string ConvertMoneyToShortString(int value)
    {
        string result = string.Empty;

        if (value < 10000)
        {
            result = ConvertMoneyToString(value);
        }

        if (value >= 10000)
        {
            int intPart = value / 1000;
            // Keeps only the hundreds digit of the remainder: 345 / 100 = 3; lower digits are
            // dropped, not rounded.
            int remainder = (value % 1000) / 100;

            if (remainder != 0)
            {
                result = string.Format("{0},{1}K", intPart, remainder);
            }
            else
            {
                result = string.Format("{0}K", intPart);
            }
        }

        return result;
    }

    #endregion

    #region Math

    /// <summary>
    /// Rotates world forward (0, 0, 1) by the Euler angles; (0, 90, 0) gives roughly (1, 0, 0).
    /// </summary>
    public static Vector3 EulerAngleToForwardVector(Vector3 eulerAngles)
    {
        return Quaternion.Euler(eulerAngles) * Vector3.forward;
    }

    #endregion

    #region Crypto

    public static string GetMD5(string inputStr)
    {
        // The text is UTF-8 encoded first, so the digest matches any MD5 taken over the same UTF-8
        // bytes.
        return GetMD5(Encoding.UTF8.GetBytes(inputStr));
    }

    public static string GetMD5( Stream stream )
    {
        // Hashes from the stream's current position to its end.
        byte[] data = md5Hash.ComputeHash( stream );
        return  ConvertBytesToString( data );
    }

    public static string GetMD5( byte[] bytes )
    {
        byte[] data = md5Hash.ComputeHash( bytes );
        return ConvertBytesToString( data );
    }

    /// <summary>
    /// Each byte becomes two lowercase hex digits, e.g. 10 gives "0a", so a 16-byte MD5 digest
    /// gives 32 characters.
    /// </summary>
    public static string ConvertBytesToString( byte[] bytes )
    {
        int dataLength = bytes.Length;
        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        sBuilder.Length = 0;
        // Loop through each byte of the hashed data
        // and format each one as a hexadecimal string.
        for (int i = 0; i < dataLength; i++)
        {
            sBuilder.Append(bytes[i].ToString("x2"));
        }
        // Return the hexadecimal string.
        return sBuilder.ToString();
    }

    #endregion

    #region Browser

    public static void OpenLinkInDefaultBrowser(string url)
    {
        Application.OpenURL(url);
    }

    #endregion

    #region Stage

    /// <summary>
    /// Builds a numbered multi-line briefing: the yummies goal first, then one line per distinct
    /// toy, then the attempts goal; a null stage or null goals return fixed marker text instead.
    /// </summary>
    public static string GetGoalsDescription( StageEntity stageEntity )
    {
        if ( stageEntity == null )
        {
            return "STAGE IS NULL";
        }

        StageGoals goals = stageEntity.GetGoals();

        if ( goals == null )
        {
            return "GOALS IS NULL";
        }

        string description = string.Empty;
        int lineIndex = 1;

        // The yummies line is always present and always numbered 1.
        description = string.Format(MULTIPLY_DESCRIPTION_TEMPLATE, lineIndex++, LocaleResources.GetStringByName("map_briefing_window_goal_yummies_label_string"));

        if ( goals.Toys.Length > 0 )
        {
            // Counts duplicates: toy ids [5, 5, 9] become {5: 2, 9: 1}, so each id gets one line
            // with "(x2)" appended where the count exceeds one.
            Dictionary<long, int> toysGoals = new Dictionary<long, int>();

            for ( int i = 0; i < goals.Toys.Length; i++ )
            {
                long usabelObjEntityId = goals.Toys[ i ];

                if ( !toysGoals.ContainsKey( usabelObjEntityId ) )
                {
                    toysGoals.Add( usabelObjEntityId, 1 );
                }

                else
                {
                    toysGoals[ usabelObjEntityId ] = toysGoals[ usabelObjEntityId ] + 1;
                }
            }

            foreach ( KeyValuePair<long, int> item in toysGoals )
            {
                long id = item.Key;
                UsableObjectEntity entity = GameDictionaries.GetUsableObjectById( id );

                // Unknown ids are logged and add no line, and lineIndex advances only for written
                // lines, so the numbering has no gaps.
                if ( entity != null )
                {
                    // The localized template takes the toy's name as its argument, and the result
                    // is then prefixed with its line number.
                    description += Environment.NewLine + string.Format(MULTIPLY_DESCRIPTION_TEMPLATE, lineIndex++, string.Format(LocaleResources.GetStringByName("map_briefing_window_goal_toys_label_string"), entity.GetName()));

                    if ( item.Value > 1 )
                    {
                        description += " (x" + item.Value + ")";
                    }
                }
                else
                {
                    Debug.LogError( string.Format( "Can't find toy usable object id = {0} for stage id = {1}", id, stageEntity.Id ) );
                }
            }
        }

        //add attempt goal
        description += Environment.NewLine + string.Format(MULTIPLY_DESCRIPTION_TEMPLATE, lineIndex, string.Format(LocaleResources.GetStringByName("map_briefing_window_goal_attempts_label_string"), goals.AttemptsCount + 1));

        return description;
    }

	#endregion

    #region LOCALIZATION UTILITY

    /// <summary>
    /// Puts each character on its own line, with a newline after every character including the
    /// last: "AB" gives "A", "B" and a trailing newline, and an empty string gives an empty result.
    /// </summary>
    public static string ConvertToVerticalString(string source)
    {
        char[] charArr = source.ToCharArray();
        string result = string.Empty;

        for ( int i = 0; i < charArr.Length; i++ )
        {
            result += source[ i ] + Environment.NewLine;
        }

        return result;
    }


    #endregion
}
