/*
 * Unity component that shows one customize item as a child object. UpdateCustomize destroys the
 * previous child, loads the entity's prefab through AssetController, instantiates it under this
 * transform with zero local offset, rotation and unit scale, and moves this point to the entity's
 * position. An id of -1 just clears the point. A missing entity or prefab leaves the point empty
 * with an error logged, while attachedId still holds the requested id.
 */
using UnityEngine;

public class GamerCustomizePoint : CachedBehaviour
{
	private GameObject attachedGO;

	public long attachedId { get; private set; }

	void Awake()
	{
		this.attachedId = -1;
	}

	public void UpdateCustomize(long id)
	{
		this.attachedId = id;
		if (this.attachedGO != null)
		{
			Object.Destroy(this.attachedGO);
			this.attachedGO = null;
		}
		if (this.attachedId == -1)
		{
			this.attachedGO = null;
			return;
		}

		GameEntities.CustomizeEntity entity = GameDictionaries.GetCustomizeById(this.attachedId);
		if (entity != null)
		{
			Object prefab = AssetController.Load(entity.PrefabName);
			if (prefab == null)
			{
				Debug.LogError(string.Format("GamerCustomizePoint.UpdateCustomize prefab is null, for entity with id = {0} and path = {1}", entity.Id, entity.PrefabName));
				return;
			}

			var attach = (GameObject)Object.Instantiate(prefab);
			if (attach != null)
			{
				attach.transform.parent = this.transform;
				attach.transform.localPosition = Vector3.zero;
				attach.transform.localScale = Vector3.one;
				attach.transform.localEulerAngles = Vector3.zero;

				// The point itself is moved rather than the child, so the child follows it at zero
				// local offset.
				this.transform.localPosition = entity.GetPosition();

				this.attachedGO = attach;

				Debug.Log(string.Format("GamerCustomizePoint.UpdateCustomize entity is attached for entity with id = {0} and path = {1} for point = {2}", entity.Id, entity.PrefabName, this.transform.name));
			}
		}
		else
		{
			Debug.LogError(string.Format("GamerCustomizePoint.UpdateCustomize entity is null for id = {0} and point = {1}", this.attachedId, this.transform.name));
		}
	}
}
