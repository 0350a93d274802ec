/*
 * Object pool keyed by prefab: each prefab maps to a list of every instance ever made for it, and
 * an inactive object counts as free. GetInstance reuses the first inactive object or creates a new
 * one, then activates it; Release clears particles, deactivates and moves the object to the
 * origin, so it stays in its list for reuse. Objects leave a list only when found destroyed or
 * when Reset destroys them all.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class PoolObject
{
	public event Action<GameObject> onPreRelease;
	
	private Transform parent;
	private Func<UnityEngine.Object, GameObject> createInstance;
	
	Dictionary <UnityEngine.Object, List<GameObject>> pool = new Dictionary <UnityEngine.Object, List<GameObject>>();
		
	public PoolObject(Transform parent = null, Func<UnityEngine.Object, GameObject> createInstance = null)
	{
		// Without a factory, prefabs are cloned with Object.Instantiate.
		this.createInstance = createInstance == null ? DefaultCreateInstance : createInstance;
		this.parent = parent;
	}

	public void Reset()
	{
		foreach(var list in pool.Values)
		{
			if (list == null)
			{
				continue;
			}
			foreach(var go in list)
			{
				// Destroys handed-out objects as well, since all of them stay in the lists.
				if (go != null) UnityEngine.Object.Destroy(go);
			}
		}
		pool.Clear();
	}
	
	public GameObject GetInstance (UnityEngine.Object prefab)
	{
		GameObject go = GetInstanceToGiveOut (prefab);
		PrepareToGiveOut (go);
		return go;
	}
	
	public GameObject GetInstance (UnityEngine.Object prefab, Vector3 pos, Quaternion rotation)
	{
		if ( prefab == null ) {
			Debug.LogError("BasePool.GetInstance prefab == null!");
			return null;
		}
		
		GameObject go = GetInstanceToGiveOut (prefab);
		PrepareToGiveOut (go, pos, rotation);
		return go;
	}
	
	public void Release (GameObject objectToRelease)
	{
		if (objectToRelease == null)
			return;
		
		if (onPreRelease != null)
			try
		{
				onPreRelease(objectToRelease);
		}
		catch (Exception e)
		{
				Debug.LogError("Exception in BasePool.onPreRelease: " + e.Message + "\n" + e.StackTrace);
		}
		
		HandleReturned (objectToRelease);
	}

	private GameObject DefaultCreateInstance(UnityEngine.Object prefab)
	{
		return UnityEngine.Object.Instantiate (prefab) as GameObject;
	}

	private List <GameObject> GetListForPrefab(UnityEngine.Object prefab)
	{
		if (! pool.ContainsKey(prefab))
		{
			pool[prefab] = new List <GameObject>();
		}
		return pool[prefab];
	}

	private GameObject CreateNewObjectInPool(UnityEngine.Object prefab)
	{
		GameObject go = createInstance(prefab);
		if (go == null)
		{
			return null;
		}
		
		List <GameObject> list = GetListForPrefab(prefab);
		
		list.Add(go);
		int size = list.Count;
		// Warns only at exactly these counts, e.g. on the 100th instance, not on every growth.
		if (size == 100 || size == 500 || size == 1000)
		{
			Debug.LogWarning("Pool size for " + prefab.name + " prefab grew up to size of " + size);
		}
		
		if (parent != null)
		{
			go.transform.parent = parent;
		}
		return go;
	}

	private GameObject GetInstanceToGiveOut (UnityEngine.Object prefab)
	{
		if (prefab == null)
		{
			Debug.LogError("Trying to instantiate null!");
			return null;
		}
	
		List <GameObject> list = GetListForPrefab(prefab);
		
		// Searching free object in the pool
		bool removedNull = false;
		GameObject freeObject = null;
		foreach (GameObject currentObj in list)
		{
			// Logs only the first destroyed entry found, to keep the log from filling with errors.
			if (currentObj == null && ! removedNull)
			{
				// RemoveAll(null) will be called in the end
				Debug.LogError("Found destroyed object in the pool! prefab.name = " + prefab.name);
				// Если один объект, заспамит фейлами весь лог
				removedNull = true;
			}
			else if (currentObj != null && ! currentObj.activeSelf)
			{
				freeObject = currentObj;
				break;
			}
		}
		
		if (removedNull)
		{
			// Removal waits until after the loop because the list can't change during foreach;
			// e.g. [A active, null, B inactive] logs once, returns B and leaves [A, B].
			list.RemoveAll(x => x == null);
		}
		
		// return object
		if (freeObject != null)
		{
			return freeObject;
		}
		// create new
		return CreateNewObjectInPool(prefab);
	}
	
	private void PrepareToGiveOut(GameObject go)
	{		
		if (go == null) return;
		
		if (go.rigidbody != null)
		{
			// Clearing motion before reactivation keeps a reused body from carrying its old
			// velocity.
			go.rigidbody.velocity = Vector3.zero; 
			go.rigidbody.angularVelocity = Vector3.zero;
		}

		if (!go.activeSelf)
		{
			go.SetActive(true); //!!! VERY SLOW !!! 
		}
	}
	
	private void PrepareToGiveOut(GameObject go, Vector3 pos, Quaternion rotation)
	{
		if (go == null) return;
		
		// Placed before activation so the object doesn't appear for a frame at its old position.
		go.transform.position = pos;
		go.transform.rotation = rotation;

		PrepareToGiveOut (go);
	}
	
	private void HandleReturned(GameObject go)
	{
		if (go.particleEmitter != null) go.particleEmitter.ClearParticles();
		if (go.particleSystem != null) go.particleSystem.Clear(true);

		go.SetActive(false); //!!! VERY SLOW !!! 
		
		// Released objects wait at the origin until handed out again.
		go.transform.position = Vector3.zero;
	}
}
