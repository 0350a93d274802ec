/*
 * Static front end to one PoolObject whose instances are parented under this component's
 * transform. Every request returns null or does nothing until
 * GlobalSettingsController.OnSettingsLoaded calls Activate, and also when no instance exists.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PoolController : MonoBehaviour
{
	private bool isActive = false;

	private static PoolController instance = null;
	private PoolObject pool;

	void Awake()
	{
		if (instance == null) {
			// Only the first controller becomes the static instance; later ones still build their
			// own pool but are never used by the static methods.
			instance = this;
		}
		DontDestroyOnLoad(this);

		SubscribeToEvents ();
		
		// The pool parents new objects under this transform, which DontDestroyOnLoad keeps across
		// scene loads.
		pool = new PoolObject(transform);
	}
	
	void OnDestroy()
	{
		if (instance == this) {
			instance = null;		
		}
	}
	
	/**
	 * Возвращает true, если класс используется
	 */
	public static bool IsActive
	{
		get {
			return (instance != null) ? instance.isActive : false;
		}
	}
	
	public static GameObject GetInstance (UnityEngine.Object prefab)
	{
		if (IsIgnoringRequests()) {
			Debug.Log("IsIgnoringRequests == true");
			return null;
		}
		
		return instance.pool.GetInstance(prefab);
	}

	/// <summary>
	/// insert the instance into assigned position
	/// </summary>
	public static GameObject GetInstance (UnityEngine.Object prefab, Vector3 pos, Quaternion rotation)
	{
		if (IsIgnoringRequests()) return null;

		return instance.pool.GetInstance (prefab, pos, rotation) as GameObject;
	}
	/// <summary>
	/// get the instance and release it immediately
	/// </summary>
	public static void GetInstanceAndReleaseNow(UnityEngine.Object prefab)
	{
		if (IsIgnoringRequests()) return;
		
		GameObject go = instance.pool.GetInstance(prefab);
		if (go != null) instance.pool.Release(go);
	}
	
	public static GameObject GetInstanceAndReleaseAfter(UnityEngine.Object prefab, Vector3 pos, Quaternion rotation, float releaseAfterSeconds)
	{
		if (IsIgnoringRequests()) return null;
		
		GameObject go = instance.pool.GetInstance(prefab, pos, rotation);
		
		// The object is returned at once; the coroutine on the controller releases it after the
		// delay.
		instance.StartCoroutine(instance.Release(go, releaseAfterSeconds));
		
		return go;
	}
	
	public static void ReleaseAll()
	{
		if (IsIgnoringRequests()) return;
		
		instance.pool.Reset();
	}
	
	public static void Release (GameObject objectToRelease)
	{
		if (IsIgnoringRequests()) return;
		
		instance.pool.Release(objectToRelease);
	}
	
	public static void ReleaseDelayed (GameObject objectToRelease, float releaseAfterSeconds)
	{
		if (IsIgnoringRequests()) return;
		
		instance.StartCoroutine(instance.Release(objectToRelease, releaseAfterSeconds));
	}
	
	private IEnumerator Release(GameObject objectToRelease, float delaySeconds)
	{
		yield return new WaitForSeconds(delaySeconds);
		// Runs after the delay without rechecking whether the controller is still active.
		instance.pool.Release(objectToRelease);
	}

	private static bool IsIgnoringRequests() {
		if ( instance == null ) {
			Debug.LogError("PoolController has no instance!");
			return true;
		}
		return ! instance.isActive;
	}


	private void SubscribeToEvents() {
		// Removing first keeps a repeated Awake from subscribing twice.
		GlobalSettingsController.OnSettingsLoaded -= Activate;
		GlobalSettingsController.OnSettingsLoaded += Activate;
	}
	private void Activate() {
		if ( isActive ) {
			Debug.LogWarning("PoolController activated while being active");
			return;
		}
		isActive = true;
		Debug.Log("PoolController activated successful");
	}


	private void Deactivate() {
		if ( ! isActive ) {
			Debug.LogWarning("PoolController deactivated while being inactive");
		}
		
		isActive = false;
		
		// Resetting destroys every pooled object, including ones currently handed out.
		pool.Reset();
	}

}
