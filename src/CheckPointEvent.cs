/*
 * Passes every trigger entry on this object to the assigned checkpoint manager, along with itself,
 * so the manager knows which checkpoint was hit.
 */
using UnityEngine;

public class CheckPointEvent : MonoBehaviour
{
    public RaceTrackCheckpointsManager cpManager;

    void OnTriggerEnter(Collider other)
    {
        cpManager.OnCheckPointEnter(this, other);
    }
}
