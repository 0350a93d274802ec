/*
 * Moves data between XML and game objects through the T holder: loading deserializes text into T
 * and hands T.ToGameData() to a callback, while saving builds a new T, fills it with FromGameData
 * and writes it with XmlSerializer. The callback field is shared state, set by
 * LoadFromResourcesXML and read by OnLoadFromXML.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using System;

public class XMLDataLoader<T> where T : IXMLDataHolder, new()
{
	private string xmlShortFileName = string.Empty;
	private string fileResourcesName = string.Empty;
	private XMLDataLoadedCallback callback;
	
	public delegate void XMLDataLoadedCallback(object data, string error);
	
	/// <summary>
	/// The callback runs synchronously. On a missing or unreadable asset it receives null data and an
	/// error text; on success the error text is empty.
	/// </summary>
	public void LoadFromResourcesXML(string _fileResourcesName, XMLDataLoadedCallback _callback)
	{
		callback = _callback;
		fileResourcesName = _fileResourcesName;
		// Resources.Load takes a path under a Resources folder without the file extension.
		var xmlAsset = Resources.Load(fileResourcesName, typeof(TextAsset)) as TextAsset;
		
		if (xmlAsset == null)
		{
			Debug.LogError("Could not load XML from '" + _fileResourcesName + "'");
			if (callback != null)
				callback(null, "Failed to load XML from " + _fileResourcesName);
			return;
		}

		// A null result from the parser is reported as a parse error instead of calling
		// ToGameData.
		var dataFromXML = Utils.GetDataFromTextXML<T>(xmlAsset.text, "XMLDataLoader.LoadFromResourcesXML");
		if (callback != null) {
			if (dataFromXML != null)
				callback(dataFromXML.ToGameData(), string.Empty);
			else
				callback(null, "Failed to parse XML from " + _fileResourcesName);
		}
	}
	
	private void OnLoadFromXML(string fileName, WWW loadedXML)
	{
		Debug.Log ("XMLDataLoader.OnLoadFromXML loadedXML.url " + loadedXML.url);
		var error = string.Empty;
        T dataFromXML = default(T);
        // Parser exceptions become the error text; on success error stays empty, and with null
        // data the callback gets null plus that text.
        try  { dataFromXML = Utils.GetDataFromWWWXML<T>(loadedXML, "XMLDataLoader.OnLoadFromXML"); }
        catch (Exception e) { error = e.Message; }

		if (callback != null)
		{
			if (dataFromXML != null)
				callback(dataFromXML.ToGameData(), error);
			else
			{
				Debug.LogError(string.Format("OnLoadFromXML dataFromXML {0} of type {1}==null: {2}", loadedXML.url, typeof(T), error));
				callback(null, error);
			}
		}
	}
	
	public void SaveToXML(string xmlShortFileName, object gameData, bool useSavedPredicate = true)
	{
		var dataToSave = new T();
		dataToSave.FromGameData(gameData);
		var pathToSave = string.Empty;
		
		// With xmlShortFileName "levels" the path is "/Resources/saved_levels.xml", or
		// "/Resources/levels.xml" without the prefix; SaveXMLFile then puts it under
		// Application.dataPath.
		if (useSavedPredicate)
		{
			pathToSave = "/Resources/saved_" + xmlShortFileName + ".xml";
		}
		else
		{
			pathToSave = "/Resources/" + xmlShortFileName + ".xml";
		}
		SaveXMLFile(dataToSave, pathToSave);
	}

	public void SaveToXML_withCustomPath(string pathToFileInProject_WithExtension, object gameData)
	{
		var dataToSave = new T();
		dataToSave.FromGameData(gameData);
		
		SaveXMLFile(dataToSave, pathToFileInProject_WithExtension);
	}

	public void SaveToXML_Anywhere(string pathToFileWithExtension, object gameData)
	{
		var dataToSave = new T();
		dataToSave.FromGameData(gameData);
		
		SaveXMLFile(dataToSave, pathToFileWithExtension, false);
	}
	
	public static void SaveXMLFile(T dataToSave, string pathToSave, bool pathIsideProject = true)
	{
		string path = pathToSave;
		// With pathIsideProject false the path is used unchanged, as SaveToXML_Anywhere does.
		if (pathIsideProject)
			path = Application.dataPath + "/" + pathToSave;

		var xmlSerializer = new XmlSerializer(typeof(T));
		// The file is closed even when Serialize throws.
		TextWriter textWriter = new StreamWriter(path);
		// StreamWriter(path) replaces an existing file rather than appending to it.
		try { xmlSerializer.Serialize(textWriter, dataToSave); }
		finally { textWriter.Close(); }
		Debug.Log(path + " saved!");
	}
}
