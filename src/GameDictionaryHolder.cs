/*
 * Loads one dictionary of entities, keyed by their Id, from a JSON array and exposes it through
 * IDictionaryHolder. The constructor derives fileName from the entity type via GameDictionaries,
 * and the zip and resource paths are built from that name. InitDictionaryJSON fills the map, and
 * GetBaseClassObjectList returns its values as a new untyped list in dictionary enumeration order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameDictionaryHolder<ID, ENTITY>: IDictionaryHolder where ENTITY:GameEntities.IDictionaryEntity<ID> {
	
	private Dictionary<ID, ENTITY> _dictionary = new Dictionary<ID, ENTITY>();
	
	public GameDictionaryHolder() {
		fileName = GameDictionaries.GetNameByDictionaryType(typeof(ENTITY));
		_dictionary = new Dictionary<ID, ENTITY>();
	}
	
	#region IDictionaryHolder
	
	public Dictionary<ID, ENTITY> dictionary { get { return _dictionary; } }
	public Type dictType { get { return typeof(ENTITY); } }
	public String fileName { get; private set; }
	/// <summary>
	/// For a fileName F this gives F.json, and the resource path below gives NewDictJson/F.
	/// </summary>
	public String fileNameInZip { get { return fileName + ".json"; } }
	public String fileNameInResources { get { return "NewDictJson/" + fileName; } }
	
	public bool InitDictionaryXML(string loadedXml) { return false; }
	
	public bool InitDictionaryJSON(string loadedJson) {
		if(loadedJson != string.Empty) {
			try {
				ENTITY[] entities = JsonFx.Json.JsonReader.Deserialize<ENTITY[]>(loadedJson);
				// A repeated Id, including one from a second load, makes Add throw; the catch then
				// returns false, and the entries added before it stay in the dictionary.
				for (int i = 0; i < entities.Length; i++) _dictionary.Add(entities[i].Id, entities[i]);
				UnityEngine.Debug.Log(string.Format("InitDictionaryData name={0} dataCount={1}", fileName, dictionary.Count) );
				return true;
			}
			catch (Exception ex) {
				UnityEngine.Debug.LogError("Can't deserialize " + fileName + " exception:" + ex.Message + " stack:" + ex.StackTrace);
				return false;
			}
		}
		else {
			UnityEngine.Debug.LogError(fileName +  "== empty! " + Environment.StackTrace);
			return false;
		}
	}
	
	public List<object> GetBaseClassObjectList() {
		List<object> objects = new List<object>();
		foreach(KeyValuePair<ID, ENTITY> pair in _dictionary)
			objects.Add(pair.Value);
		return objects;
	}
	
	#endregion
}
