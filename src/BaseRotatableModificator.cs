/*
 * Turns this object about its local z axis each physics step, either spinning without end or, when
 * the entity sets a positive delay, turning through a planned arc and then resting. SetupScript
 * copies speed, arc offset and delay from the entity and builds the waypoint plan. In delayed mode
 * FixedUpdate moves toward the current waypoint and calls CheckWaypoints, which advances the plan
 * as each waypoint is reached. After the last waypoint the object snaps onto it, waits out the
 * delay in a coroutine and plans a new arc from where it stands, so every cycle turns by the same
 * offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static GameEntities;
using UnityEngine;

public class BaseRotatableModificator : BaseModificatorObject<RotatableModificatorEntity> {
	#region prefab members
	private const int ROTATION_ANGLE_MINIMAL_PART = 45;

	public GameObject rotatable_GO;
	#endregion

	private float delay;
	private float angleOffset;
	private float speed;
	private Quaternion currentWaypoint = Quaternion.identity;
	private Dictionary<Quaternion, bool> rotationWaypoints;
	private bool isDelaying;
	
	public override void SetupScript(RotatableModificatorEntity entity, BaseGameObject attached)
	{
		base.SetupScript(entity, attached);

		if (rotatable_GO == null)
		{
			Transform rotatableTransform = transform.FindChild("Rotatable_GO");
			rotatable_GO = rotatableTransform!= null ? rotatableTransform.gameObject : null;
			Debug.LogWarning(string.Format("BaseHingeObject id = {0} don't assign rotatable_GO object in prefab = {1}, trying to find {2} child", 
				entity.Id, transform.name, rotatableTransform));
		}

		// Without the object, setup stops here: speed, offset and delay keep their zero defaults
		// and no plan is built, so FixedUpdate spins at speed zero.
		if (rotatable_GO == null)
		{
			Debug.LogError(string.Format("BaseHingeObject id = {0} don't have rotatable_GO object in prefab = {1} !!!", 
				entity.Id, transform.name));
			return;
		}

		speed = entity.Speed;
		angleOffset = entity.AngleOffset;
		delay = entity.Delay;

		RefreshRotationWaypoints();
	}
	public override void ReInit()
	{
		base.ReInit();
		isDelaying = false;

		RefreshRotationWaypoints();
	}

	public bool ValidDelay
	{ 
		get { return !isDelaying; }
	}

	public bool HasDelay
	{
		get { return delay > 0; }
	}

	/// <summary>
	/// Speed is in degrees per second: at speed 90 with a 0.02 s physics step, each call turns 1.8
	/// degrees.
	/// </summary>
	void FixedUpdate()
	{
		if (!isEnabled)
		{
			return;
		}

		if (entity != null)
		{
			if (ValidDelay)
			{
				switch (entity.RotatingType)
				{
				case ERotatingType.CLOCKWISE:
					if (HasDelay)
					{
						transform.localRotation = Quaternion.RotateTowards(transform.localRotation, currentWaypoint, Time.fixedDeltaTime * speed);
					}
					else
					{
						transform.Rotate(Vector3.back, Time.fixedDeltaTime * speed);
					}
					break;

				case ERotatingType.COUNTERCLOCKWISE:
					if (HasDelay)
					{
						transform.localRotation = Quaternion.RotateTowards(transform.localRotation, currentWaypoint, Time.fixedDeltaTime * speed);
					}
					else
					{
						transform.Rotate(Vector3.forward, Time.fixedDeltaTime * speed);
					}
					break;
				}

				CheckWaypoints();
			}
		}
	}

	private void CheckWaypoints()
	{
		if (HasDelay)
		{
			float currentWaypointAngle = PrepareAngle(currentWaypoint.eulerAngles.z);
			float currentRotationAngle = PrepareAngle(transform.localEulerAngles.z);
			
			// The difference is folded into -180..180 too, so 179 and -179 are 2 degrees apart.
			float diff = PrepareAngle(currentRotationAngle - currentWaypointAngle);
			
			if (diff < 0.5f && diff > -0.5f)
			{
				// The final waypoint is only marked when reached, so the pause starts one physics
				// step later, when the angle is still within tolerance and every entry is marked.
				if (!IsWaypointsCompleted)
				{
					SetNextRotationWaypoint();
				}
				else
				{
					StartWaiting();
				}
			}
		}
	}

	private void SetNextRotationWaypoint()
	{
		if (rotationWaypoints.ContainsKey(currentWaypoint))
		{
			rotationWaypoints[currentWaypoint] = true;
			
			if (rotationWaypoints.ContainsValue(false))
			{
				currentWaypoint = rotationWaypoints.First(x => !x.Value).Key;
			}
		}
		else
		{
			Debug.LogError("Can't find rotation waypoint for " + currentWaypoint.eulerAngles);
		}
	}

	private bool IsWaypointsCompleted
	{
		get
		{
			return rotationWaypoints.Values.ToList().Count(x => x) == rotationWaypoints.Count;
		}
	}

	/// <summary>
	/// Plans the next arc from the current z angle. For example, clockwise with angleOffset 100
	/// from 0: 100/45 gives 2 parts and 10 left over, the loop adds one waypoint at -45, and the
	/// final waypoint lands at 0-90-10 = -100. No gap between stops reaches 90 degrees, so
	/// Quaternion.RotateTowards, which follows the shorter arc, keeps turning the chosen way.
	/// </summary>
	private void RefreshRotationWaypoints()
	{
		if (rotationWaypoints == null)
		{
			rotationWaypoints = new Dictionary<Quaternion, bool>();
		}
		else
		{
			rotationWaypoints.Clear();
		}

		float currentRotationAngle = PrepareAngle(transform.localEulerAngles.z);
		int numberMinimalRotationParts = (int)angleOffset / ROTATION_ANGLE_MINIMAL_PART;
		float restOfAngle = angleOffset - numberMinimalRotationParts * ROTATION_ANGLE_MINIMAL_PART;

		// Starts at 1 and stops before the last whole step, because the final waypoint below
		// covers that step plus the remainder.
		for (int i = 1; i < numberMinimalRotationParts; i++)
		{
			float angle = 0;
			switch (entity.RotatingType)
			{
			default:
				angle = PrepareAngle(currentRotationAngle - ROTATION_ANGLE_MINIMAL_PART * i);
				break;

			case ERotatingType.COUNTERCLOCKWISE:
				angle = PrepareAngle(currentRotationAngle + ROTATION_ANGLE_MINIMAL_PART * i);
				break;
			}

			Quaternion waypoint = Quaternion.Euler(0, 0, angle);
			rotationWaypoints.Add(waypoint, false);
		}

		float restAngle = 0;
		switch (entity.RotatingType)
		{
		default:
			restAngle = PrepareAngle(currentRotationAngle - ROTATION_ANGLE_MINIMAL_PART * numberMinimalRotationParts - restOfAngle);
			break;
		
		case ERotatingType.COUNTERCLOCKWISE:
			restAngle = PrepareAngle(currentRotationAngle + ROTATION_ANGLE_MINIMAL_PART * numberMinimalRotationParts + restOfAngle);
			break;
		}


		Quaternion restWaypoint = Quaternion.Euler(0, 0, restAngle);
		rotationWaypoints.Add(restWaypoint, false);

		if (rotationWaypoints.Count > 0)
		{
			currentWaypoint = rotationWaypoints.First().Key;
		}
	}

	/// <summary>
	/// Snapping onto the target removes the up-to-0.5-degree miss, so the next plan starts from an
	/// exact angle.
	/// </summary>
	private void StartWaiting()
	{
		if (HasDelay)
		{
			isDelaying = true;		
			transform.localEulerAngles = currentWaypoint.eulerAngles;
			StartCoroutine("WaitingCoroutine");
		}
	}

	/// <summary>
	/// Folds off one turn: 270 becomes -90 and -200 becomes 160, while 180 is kept; inputs beyond
	/// ±540 stay out of range after the single fold.
	/// </summary>
	private float PrepareAngle(float value)
	{
		if (value > 180)
		{
			return -360 + value;
		}

		if (value < -180)
		{
			return 360 + value;
		}

		return value;
	}

	private void CancelWaiting()
	{
		isDelaying = false;
		RefreshRotationWaypoints();
	}

	/// <summary>
	/// Waits delay seconds, then clears the pause and plans from the snapped rotation.
	/// </summary>
	private IEnumerator WaitingCoroutine()
	{
		yield return new WaitForSeconds(delay);
		CancelWaiting();
	}
}
