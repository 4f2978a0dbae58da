using System.Collections.Generic;
using UnityEngine;

public class Waypoints : MonoBehaviour {

	// List of waypoints to move through
	[Tooltip("List of waypoints to move to. The first waypoint in the list is for proximity priority.")]
	public List<Transform> waypoints = new List<Transform>();

	[Tooltip("Movement speed of object")]
	public float movementSpeed = 5.0f;

	[Tooltip("Turn speed of object")]
	public float rotationSpeed = 5.0f;

	// The current waypoint we are moving to and whether or not we are moving
	Transform targetWaypoint = null;
	/// <summary>
	/// Index 0 is reserved for the priority target, so the patrol starts and loops from 1.
	/// </summary>
	int targetWaypointIndex = 1;
	int lastWaypointIndex = 0;
	float minDistance = 0.1f;
	bool isMoving = true;
	bool priorityInSight = false;

	// Start is called before the first frame update
	void Start () {
		// Needs at least two waypoints, or the first assignment below goes out of range.
		lastWaypointIndex = waypoints.Count - 1;
		// Set the target to the first waypoint so that the object starts moving toward the first waypoint
		targetWaypoint = waypoints[targetWaypointIndex];
	}
	
	void FixedUpdate () {
		if (isMoving) {
			float distanceToMove = movementSpeed * Time.deltaTime;
			
			// Determine how far to rotate and how quickly
			float rotationStep = rotationSpeed * Time.deltaTime;
			
			// Point the object at the target waypoint
			Quaternion lookRotation = Quaternion.LookRotation(targetWaypoint.position - transform.position);
			// Using deltaTime inside FixedUpdate gives the fixed step.
			transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, rotationStep);
			
			// Check before the object is moved if we are already at the target waypoint
			float distance = Vector3.Distance(transform.position, targetWaypoint.position);
			// Checked before moving, so advancing to the next waypoint takes effect one step after
			// arriving.
			CheckDistanceToWaypoint(distance);
			
			// Move the object towards the target waypoint
			transform.position = Vector3.MoveTowards(transform.position, targetWaypoint.position, distanceToMove);

		}
	}

	void CheckDistanceToWaypoint(float currentDistance) {
		if (currentDistance <= minDistance) {
			targetWaypointIndex++;
			UpdateTargetWaypoint();
		}
	}

	void UpdateTargetWaypoint() {
		// While the priority target is in range the target stays at index 0, even after reaching
		// it.
		if (!priorityInSight) {
			if (targetWaypointIndex > lastWaypointIndex) {
			targetWaypointIndex = 1;
		}
			targetWaypoint = waypoints[targetWaypointIndex];
		}
	}

	public void ProxTrigIn() {
		// The update runs before the flag is set, so the switch to index 0 goes through.
		targetWaypointIndex = 0;
		UpdateTargetWaypoint();
		priorityInSight = true;
	}

	/// <summary>
	/// The flag is cleared first, or the reset to index 1 would be ignored.
	/// </summary>
	public void ProxTrigOut() {
		priorityInSight = false;
		targetWaypointIndex = 1;
		UpdateTargetWaypoint();
	}


}
