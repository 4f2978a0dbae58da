/*
 * Changes the friction of any wheel collider that enters this trigger. On entry, both the forward
 * and the sideways friction curves take the inspector values. On exit, they are set to fixed
 * values rather than to the values the wheel had before it entered.
 */
using UnityEngine;

[RequireComponent(typeof(MeshCollider))]
public class SlipVolume : MonoBehaviour
{
    [SerializeField] private float _forwardStiffness = 0.5f;
    [SerializeField] private float _forwardSlip = 0.1f;
    [SerializeField] private float _forwardSlipValue = 0.5f;

    [SerializeField] private float _sidewaysStiffness = 0.5f;
    [SerializeField] private float _sidewaysSlip = 0.1f;
    [SerializeField] private float _sidewaysSlipValue = 0.75f;
    [SerializeField] private MeshCollider _collider;
    // Start is called before the first frame update
    void Start()
    {
        if (_collider == null)
        {
            _collider = GetComponent<MeshCollider>();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        WheelCollider wheel;
        // Only colliders that carry a WheelCollider are changed; other objects pass through
        // unaffected.
        if (other.TryGetComponent(out wheel))
        {
            // WheelFrictionCurve is a struct, so the curve is copied, edited and assigned back;
            // editing the copy alone would not reach the wheel.
            WheelFrictionCurve wheelFrictionCurve = wheel.forwardFriction;
            wheelFrictionCurve.stiffness = _forwardStiffness;
            wheelFrictionCurve.asymptoteSlip = _forwardSlip;
            wheelFrictionCurve.asymptoteValue = _forwardSlipValue;
            wheel.forwardFriction = wheelFrictionCurve;

            wheelFrictionCurve = wheel.sidewaysFriction;
            wheelFrictionCurve.stiffness = _sidewaysStiffness;
            wheelFrictionCurve.asymptoteSlip = _sidewaysSlip;
            wheelFrictionCurve.asymptoteValue = _sidewaysSlipValue;
            wheel.sidewaysFriction = wheelFrictionCurve;
        }
    }

    void OnTriggerExit(Collider other)
    {
        WheelCollider wheel;
        if (other.TryGetComponent(out wheel))
        {
            WheelFrictionCurve wheelFrictionCurve = wheel.forwardFriction;
            // Only the stiffness and the asymptote point are set; the extremum values keep what
            // they had.
            wheelFrictionCurve.stiffness = 2f;
            wheelFrictionCurve.asymptoteSlip = 0.8f;
            wheelFrictionCurve.asymptoteValue = 0.5f;
            wheel.forwardFriction = wheelFrictionCurve;

            wheelFrictionCurve = wheel.sidewaysFriction;
            wheelFrictionCurve.stiffness = 2f;
            wheelFrictionCurve.asymptoteSlip = 0.5f;
            wheelFrictionCurve.asymptoteValue = 0.75f;
            wheel.sidewaysFriction = wheelFrictionCurve;
        }
    }
}
