/*
 * Immutable waypoint data: position, speed, time, delay and Z angle, with the angle also kept as
 * an Euler vector that BaseMovableModificator uses for interpolation.
 */
using UnityEngine;

public class WaypointObject {

	public WaypointObject(Vector3 position, float speed, float time, float delay, float angle) {
		this.position = position;
		this.speed = speed;
		this.time = time;
		this.delay = delay;
		this.angle = angle;
		this.eulerAngle = new Vector3(0, 0, angle);
	}

	public Vector3 position { get; private set; }
	public float speed { get; private set; }
    public float time { get; private set; }
    public float delay { get; private set; }
    public float angle { get; private set; }
    public Vector3 eulerAngle { get; private set; }
	
}
