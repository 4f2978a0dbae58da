// Stand-in for the checkpoint manager of the car-physics asset that CheckPointEvent.cs comes from,
// written for this project from that one caller: not the asset's code. The player passes the
// checkpoints in order; passing the last one logs the lap time and starts the next lap.
using UnityEngine;

public class RaceTrackCheckpointsManager : MonoBehaviour
{
    [SerializeField] private CheckPointEvent[] _checkpoints;
    private int _next;
    private int _lap = 1;
    private float _lapStart;

    private void Start()
    {
        _lapStart = Time.time;
    }

    public void OnCheckPointEnter(CheckPointEvent checkpoint, Collider other)
    {
        if (!other.gameObject.CompareTag("Player") || checkpoint != _checkpoints[_next])
        {
            return;
        }

        if (++_next < _checkpoints.Length)
        {
            return;
        }

        Debug.Log($"Lap {_lap++}: {Time.time - _lapStart:0.00} s");
        _next = 0;
        _lapStart = Time.time;
    }
}
