/*
 * Pairs one resource path with its loaded prefab. SetLoadedPrefab marks the holder loaded even
 * when the prefab is null, then raises onAssetLoaded, so a failed load still reaches the loading
 * waiter.
 */
using UnityEngine;

public class AssetHolder
{
	public string path { get; private set; }
	public GameObject prefab { get; private set; }
	public bool isLoaded { get; private set; }

	public EventDecoratorBase onAssetLoaded = new EventDecoratorBase();

	public AssetHolder(string path)
	{
		this.path = path;
		this.onAssetLoaded.SetOwner(this);
	}
	
	public void SetLoadedPrefab(GameObject prefab)
	{	
		isLoaded = true;
		this.prefab = prefab;
		if (prefab == null) Debug.LogError("ASSETS: loaded prefab is null for path = " + path);
		if (prefab != null) Object.DontDestroyOnLoad(prefab);
		onAssetLoaded.RaiseEvent(this);
	}
}
