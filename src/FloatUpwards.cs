/*
 * Moves the object up along its own up axis each frame, turns it to face away from the main
 * camera, and destroys it after Duration seconds.
 */
using UnityEngine;

public class FloatUpwards : MonoBehaviour
{
    [SerializeField] private float _speed;
    private float _startTime;
    public float Duration = 3f;

    private void Awake()
    {
        _startTime = Time.time;
    }

    private void Update()
    {
        // Lerp moves the object by a _speed fraction of one unit each frame, so _speed 0.05 moves
        // it 0.05 units a frame.
        transform.position = Vector3.Lerp(transform.position, transform.position + transform.up, _speed);
        transform.rotation = Quaternion.LookRotation(transform.position - Camera.main.transform.position);

        if (Time.time - _startTime >= Duration)
        {
            Destroy(gameObject);
        }
    }
}
