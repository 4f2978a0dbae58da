/*
 * Tells the linked Waypoints object when its first waypoint's transform enters or leaves this
 * trigger, by comparing the colliding transform with waypoints[0].
 */
using System.Collections.Generic;
using UnityEngine;

public class ProximityPriority : MonoBehaviour
{

    // List of target locations
    [Tooltip("GameObject with Waypoints script goes here.")]
    public Waypoints waypoints;

    void OnTriggerEnter(Collider col)
    {
        if (col.transform == waypoints.waypoints[0])
        {
            waypoints.ProxTrigIn();
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.transform == waypoints.waypoints[0])
        {
            waypoints.ProxTrigOut();
        }
    }
}
