/*
 * Moves the attached object around a loop of waypoints. Setup converts the entity's waypoints to
 * stage positions, relative to the object or absolute, then appends the object's own start as a
 * return point, dropping it when it lies within one unit of the waypoint before it. Each physics
 * step either moves at a speed until the target is close, or eases position and rotation over a
 * set time. On arrival the modificator advances to the next waypoint, wrapping to the first, and
 * may pause for a delay. A per-waypoint value of zero falls back to the entity default.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BaseMovableModificator : BaseModificatorObject<GameEntities.MovableModificatorEntity> {

	/// <summary>
	/// Under SPEED movement, the distance at which the current target counts as reached.
	/// </summary>
	public const float MIN_DISTANCE_TO_CHANGE_WAYPOINT = 0.05f;
	/// <summary>
	/// If the appended return point is closer than this to the last waypoint, ValidateWaypoints
	/// removes it.
	/// </summary>
	public const float MIN_DISTANCE_BETWEEN_NEAR_WAYPOINYS = 1.0f;

	[SerializeField] string eid;
	[SerializeField] float delay;
	[SerializeField] float time;
	[SerializeField] float speed;
	[SerializeField] float angle;
/* Need for debugger only */
	[SerializeField] float delayCur;
	[SerializeField] float timeCur;
	[SerializeField] float speedCur;
    [SerializeField]
    float angleCur;
    readonly List<WaypointObject> waypoints = new List<WaypointObject>();
	readonly List<WaypointObject> waypointsOnStage = new List<WaypointObject>();

	/// <summary>
	/// Start of the current segment, used by TIME interpolation and by the editor debug line.
	/// </summary>
	WaypointObject targetPrev;
	WaypointObject targetCur;

	bool isDelaying = false;

	public override void SetupScript(GameEntities.MovableModificatorEntity entity, BaseGameObject attached) {
		base.SetupScript(entity, attached);

        eid = entity.Id.ToString();
        time = entity.Time;
		speed = entity.Speed;
		delay = entity.Delay;
		angle = attached.angle;
		InitWaypoints(entity.CoordsType);
		ValidateWaypoints ();
		InitFirstMovingTarget();
	}

	private void InitWaypoints(GameEntities.EMovingCoordsType coordsType) {
		waypoints.Clear();
		waypoints.AddRange(entity.GetWaypoints());
		waypointsOnStage.Clear();

		if(waypoints.Count == 0){
			return;
		}

		foreach (WaypointObject wp in waypoints) {
			Vector3 waypointPosition = Vector3.zero;
			switch(coordsType) {
				case GameEntities.EMovingCoordsType.RELATIVE:
					waypointPosition = Stage2DController.ConvertPhotoshopToScene(attached.position) + wp.position;
					// Relative waypoints offset the object's converted position and add to its
					// angle: an object at scene (2,0,0) with waypoint (1,1,0) targets (3,1,0).
					waypointsOnStage.Add(new WaypointObject(waypointPosition, wp.speed, wp.time, wp.delay, attached.angle + wp.angle));
					break;
				case GameEntities.EMovingCoordsType.ABSOLUTE:
					waypointPosition = Stage2DController.ConvertPhotoshopToScene(wp.position);
					waypointsOnStage.Add(new WaypointObject(waypointPosition, wp.speed, wp.time, wp.delay, wp.angle));
					break;
			}
		}
		// The return point carries the entity defaults, so the loop ends back at the start.
		waypointsOnStage.Add(new WaypointObject(Stage2DController.ConvertPhotoshopToScene(attached.position), speed, time, delay, angle));
	}

	public bool ValidDelay{ get { return !isDelaying; } }
	public bool ValidWaypoints { get { return waypointsOnStage.Count != 0; } }

	void ValidateWaypoints() {
		if (waypointsOnStage.Count >= 2) {
			WaypointObject lastWaypoint = waypointsOnStage [waypointsOnStage.Count - 1];
			WaypointObject lastWaypointPrev = waypointsOnStage [waypointsOnStage.Count - 2];
			float distance = Vector3.Distance (lastWaypoint.position, lastWaypointPrev.position);
			// Example: a last waypoint at (3,1) and a return point at (3.5,1) are 0.5 apart, so
			// the return point is removed and the loop wraps straight from (3,1) to the first
			// waypoint.
			if(distance < MIN_DISTANCE_BETWEEN_NEAR_WAYPOINYS) {
				Debug.Log ("Removing invalid last waypoint " + waypointsOnStage.Last());
				waypointsOnStage.Remove (waypointsOnStage.Last ());
			}
		}
	}

	void InitFirstMovingTarget() {
		// targetPrev starts at the object's start position, so the first TIME segment interpolates
		// from there.
		targetPrev = new WaypointObject(Stage2DController.ConvertPhotoshopToScene(attached.position), speed, time, delay, angle);
		if(waypointsOnStage.Count == 0) {
			targetCur = targetPrev;
		} else {
			targetCur = waypointsOnStage.First();
		}
		// Only an exact zero falls back: a waypoint speed of 0 with an entity speed of 2 gives 2.
		speedCur = targetCur.speed.Equals(0.0f) ? speed : targetCur.speed;
		timeCur = targetCur.time.Equals(0.0f) ? time : targetCur.time;
		delayCur = targetCur.delay.Equals(0.0f) ? delay : targetCur.delay;
		angleCur = targetCur.angle.Equals(0.0f) ? angle : targetCur.angle;
	}

    public GameEntities.MovableModificatorEntity GetEntity() {
        return this.entity;
    }

    void FixedUpdate() {
		if(!isEnabled) {
			return;
		}

	    if(entity != null && ValidWaypoints) {
            if (Application.isEditor) {
                 Debug.DrawLine(targetPrev.position, targetCur.position, Color.yellow);
            }
            if (ValidDelay) {
				switch (entity.MovableType) {
					case GameEntities.EMovableType.SPEED:
						if(Vector3.Distance(transform.localPosition, targetCur.position) > MIN_DISTANCE_TO_CHANGE_WAYPOINT) {
							switch (entity.MovingType) {
								case GameEntities.EMovingType.LINEAR:
									// LINEAR moves a fixed step, for example speed 5 at a 0.02 s
									// step moves 0.1 units; DAMPED covers a share of the remaining
									// distance each step and slows near the target.
									transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetCur.position, Time.fixedDeltaTime * speedCur);
									break;
								case GameEntities.EMovingType.DAMPED:
									transform.localPosition = Vector3.Lerp(transform.localPosition, targetCur.position, Time.fixedDeltaTime * speedCur);
									break;
							}
						} else {
							UpdateNextWaypoint();
							StartWaiting();
						}
						break;
					case GameEntities.EMovableType.TIME:
						// The TIME countdown runs only while the global flag is set.
						if(GlobalSettingsController.GlobalEnabled) {
							timeCur -= Time.fixedDeltaTime;
							if(timeCur > 0) {
								// Gives a 0 to 1 ease that is fast at the start and slow near the
								// end of the segment.
								float sinePart = CalcSinePart(targetCur, timeCur);
								switch (entity.MovingType) {
									case GameEntities.EMovingType.LINEAR:
										Vector3 posDiff = targetCur.position - targetPrev.position;
										transform.localPosition = targetPrev.position + posDiff * sinePart;
										// Euler angles are blended component by component, so
										// going from 350 to 10 degrees turns the long way round.
										Vector3 angleDiff = targetCur.eulerAngle - targetPrev.eulerAngle;
										transform.localEulerAngles = targetPrev.eulerAngle + angleDiff * sinePart;
										break;
									case GameEntities.EMovingType.DAMPED:
										transform.localPosition = Vector3.Lerp(targetPrev.position, targetCur.position, sinePart);
										transform.localEulerAngles = Vector3.Lerp(targetPrev.eulerAngle, targetCur.eulerAngle, sinePart);
										break;
								}
							} else {
								UpdateNextWaypoint();
								StartWaiting();
							}
						}
						break;
				}
			}
		} else {
			Debug.LogError(string.Format("Entity is null = {0}, ValidWaypoints = {1}, WaypointsCount = {2}", entity == null, ValidWaypoints, waypointsOnStage.Count));
		}
	}

	float CalcSinePart(WaypointObject dest, float timeLeft) {
		// Example: with a time of 2 and 1.5 s left, 0.5 s has passed, giving sin(pi/8), about
		// 0.38.
		float targetTime = dest.time.Equals(0.0f) ? time : dest.time;	
		float timePassed = targetTime - timeLeft;
		return Mathf.Sin(Mathf.PI / 2 * timePassed / targetTime);
	}

	void UpdateNextWaypoint() {
		// IndexOf matches by reference because WaypointObject doesn't override Equals; after the
		// last entry the target wraps to index 0.
		int currentWayPointIndex = waypointsOnStage.IndexOf(targetCur);
		targetPrev = targetCur;
		if(currentWayPointIndex+1 < waypointsOnStage.Count) {
			targetCur = waypointsOnStage[currentWayPointIndex+1];
		} else {
			targetCur = waypointsOnStage[0];
		}

		speedCur = targetCur.speed.Equals(0.0f) ? speed : targetCur.speed;
		timeCur = targetCur.time.Equals(0.0f) ? time : targetCur.time;
		delayCur = targetCur.delay.Equals(0.0f) ? delay : targetCur.delay;
		angleCur = targetCur.angle.Equals(0.0f) ? angle : targetCur.angle;
	}

	void StartWaiting() {
		// A delay of zero or less skips the pause, and the next segment starts on the following
		// step.
		if(delayCur > 0) {
			isDelaying = true;
			// The coroutine is started by name so that ReInit can stop it by the same name.
			StartCoroutine("WaitingCoroutine");
		}
	}

	void CancelWaiting() {
		isDelaying = false;
	}

	IEnumerator WaitingCoroutine() {
		yield return new WaitForSeconds(delayCur);
		CancelWaiting();
	}

	public override void ReInit() {
		base.ReInit ();

		// Any pending pause is dropped and the route restarts from the first waypoint, with the
		// start position as the segment origin.
		StopCoroutine ("WaitingCoroutine");
		isDelaying = false;

		InitFirstMovingTarget ();
	}


}
