// Stand-in for the Jelly Sprites asset's JellySprite (customised for this game with the
// OnJellyPreCreated/OnJellyCreated events): a soft body made of reference points. In Start it
// raises OnJellyPreCreated, builds the points (a central one and a ring around it, each a child
// GameObject under ReferencePointParent with a Rigidbody and a SphereCollider, carrying this
// object's tag and layer), then raises OnJellyCreated. There are no joints and no mesh: the
// points are plain bodies, and this object follows the central point.
using System;
using System.Collections.Generic;
using UnityEngine;

public class JellySprite : MonoBehaviour
{
	public class ReferencePoint
	{
		public ReferencePoint(GameObject gameObject)
		{
			GameObject = gameObject;
			Body3D = gameObject.GetComponent<Rigidbody>();
		}

		public GameObject GameObject { get; private set; }
		public Rigidbody Body3D { get; private set; }
		/// <summary>2D physics isn't used: always null.</summary>
		public Rigidbody2D Body2D { get { return null; } }
		public bool IsDummy { get { return false; } }
	}

	const int RingPoints = 8;

	public bool m_CentralBodyKinematic;
	public bool m_LockRotation = true;
	public Vector2 m_SpriteScale = Vector2.one;
	/// <summary>Mass of each point's body.</summary>
	public float m_Mass = 1;

	public event Action OnJellyPreCreated;
	public event Action OnJellyCreated;

	public ReferencePoint CentralPoint { get; private set; }
	public List<ReferencePoint> ReferencePoints { get; private set; }
	public GameObject ReferencePointParent { get; private set; }

	void Start()
	{
		if (OnJellyPreCreated != null) OnJellyPreCreated();
		CreateReferencePoints();
		if (OnJellyCreated != null) OnJellyCreated();
	}

	/// <summary>
	/// The points sit under a sibling of this object (so that following the central point doesn't
	/// move them): the central point here, the ring at the sprite's radius around it.
	/// </summary>
	void CreateReferencePoints()
	{
		ReferencePointParent = new GameObject(name + " Reference Points");
		ReferencePointParent.layer = gameObject.layer;
		ReferencePointParent.tag = gameObject.tag;
		ReferencePointParent.transform.SetParent(transform.parent, false);
		ReferencePointParent.transform.localPosition = transform.localPosition;
		ReferencePointParent.transform.localRotation = transform.localRotation;

		float radius = 0.5f * Mathf.Max(m_SpriteScale.x, m_SpriteScale.y);
		ReferencePoints = new List<ReferencePoint>();
		CentralPoint = AddPoint("CentralPoint", Vector3.zero, radius * 0.5f);
		for (int i = 0; i < RingPoints; i++)
		{
			float angle = 2 * Mathf.PI * i / RingPoints;
			AddPoint("ReferencePoint" + (i + 1), new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * radius, radius * 0.25f);
		}
		UpdateRotationLock();
	}

	ReferencePoint AddPoint(string pointName, Vector3 localPosition, float colliderRadius)
	{
		GameObject point = new GameObject(pointName);
		point.layer = gameObject.layer;
		point.tag = gameObject.tag;
		point.transform.SetParent(ReferencePointParent.transform, false);
		point.transform.localPosition = localPosition;
		Rigidbody body = point.AddComponent<Rigidbody>();
		body.mass = m_Mass;
		body.constraints = RigidbodyConstraints.FreezePositionZ;
		point.AddComponent<SphereCollider>().radius = colliderRadius;
		ReferencePoint referencePoint = new ReferencePoint(point);
		ReferencePoints.Add(referencePoint);
		return referencePoint;
	}

	void Update()
	{
		if (CentralPoint == null || CentralPoint.GameObject == null) return;
		transform.position = CentralPoint.GameObject.transform.position;
		transform.rotation = CentralPoint.GameObject.transform.rotation;
	}

	void FixedUpdate()
	{
		if (ReferencePoints == null) return;
		foreach (ReferencePoint point in ReferencePoints)
			if (point.Body3D) point.Body3D.mass = m_Mass;
	}

	/// <summary>The central body's kinematic flag and rotation lock follow m_CentralBodyKinematic and m_LockRotation.</summary>
	public void UpdateRotationLock()
	{
		if (CentralPoint == null || !CentralPoint.Body3D) return;
		CentralPoint.Body3D.isKinematic = m_CentralBodyKinematic;
		CentralPoint.Body3D.freezeRotation = m_LockRotation;
	}

	/// <summary>The asset retunes its spring joints; the points here have none.</summary>
	public void UpdateJoints() { }

	/// <summary>The asset remaps its mesh's texture; nothing is drawn here.</summary>
	public void UpdateTextureCoords() { }

	public void WakeUp()
	{
		if (ReferencePoints == null) return;
		foreach (ReferencePoint point in ReferencePoints)
			if (point.Body3D) point.Body3D.WakeUp();
	}

	/// <summary>The same force on every point's body.</summary>
	public void AddForce(Vector3 force)
	{
		if (ReferencePoints == null) return;
		foreach (ReferencePoint point in ReferencePoints)
			if (point.Body3D) point.Body3D.AddForce(force);
	}
}
