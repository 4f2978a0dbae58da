/*
 * Drives a wheeled rigidbody from the Vertical and Horizontal axes and the space bar, and sets a
 * looping engine sound from speed and throttle. Awake moves the centre of mass and sets up the
 * audio before anything else runs. Each frame, Update works out forward speed in km/h and applies
 * downforce. It then sets steering, motor torque and brakes on the wheel colliders, moves each
 * drive wheel's visual, and updates pitch and volume.
 */
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(AudioSource))]
public class PlayerVehicleController : MonoBehaviour
{
    #region Fields

    #region References

    [Header("References")]
    [SerializeField] private WheelCollider[] _driveWheels;
    [SerializeField] private WheelCollider[] _steeringWheels;

    #endregion

    #region Handling

    [Header("Handling")]
    [SerializeField] private Transform _centerOfMass;
    [FormerlySerializedAs("_horsePower")]
    [SerializeField, Range(250, 800)] private float _enginePower = 100;
    [SerializeField, Range(10, 50)] private float _steeringAngle = 20;
    [SerializeField, Range(100, 2000)] private float _brakeStrength = 1000;
    [SerializeField, Range(0, 10)] private float _downforce = 5.0f;

    #endregion

    #region Engine Sounds

    [SerializeField] private AnimationCurve _enginePitch;
    [SerializeField] private AnimationCurve _engineVolume;
    [SerializeField] private AudioSource _audioSource;
    [Header("Engine Sounds")]
    [SerializeField, Range(0, 1)] private float _throttleSoundContribution = 0.5f;
    [SerializeField] private int _maxPitchSpeed = 100;
    [SerializeField] private int _maxVolumeSpeed = 30;

    private Rigidbody _rigidbody;

    #endregion

    #endregion

    #region Properties

    /// <summary>
    /// Current speed of the vehicle in km/h
    /// </summary>
    public float CurrentSpeed { get; private set; }

    #endregion

    #region Methods

    #region Unity methods

    private void Awake()
    {
        // Got to be before anything (or warnings appear)
        _rigidbody = GetComponent<Rigidbody>();
        // Rigidbody.centerOfMass is relative to the vehicle's transform, so the marker's local
        // position matches it when the marker is a direct child.
        _rigidbody.centerOfMass = _centerOfMass.localPosition;
        _audioSource = GetComponent<AudioSource>();
        _audioSource.loop = true;
    }

    private void Start()
    {
        if (_audioSource.clip != null)
        {
            _audioSource.Play();
        }
    }

    private void Update()
    {
        // The velocity is turned into local space and its forward part is taken, so reversing
        // gives a negative speed; multiplying by 3.6 turns m/s into km/h, so 10 m/s becomes 36.
        CurrentSpeed = transform.InverseTransformDirection(_rigidbody.velocity).z * 3.6f;

        // The force grows with signed speed, so in reverse it pushes the car upward rather than
        // down. It is scaled by the frame's share of a physics step, so the frame rate does not
        // change the total.
        _rigidbody.AddForce(-transform.up * CurrentSpeed * _downforce * Time.deltaTime / Time.fixedDeltaTime);
        var vertical = Input.GetAxis("Vertical");
        var horizontal = Input.GetAxis("Horizontal");


        foreach (var wheelCollider in _steeringWheels)
        {
            wheelCollider.steerAngle = _steeringAngle * horizontal;
        }

        foreach (var wheelCollider in _driveWheels)
        {
            // Holding space brakes the drive wheels at full strength while motor torque is still
            // applied.
            wheelCollider.brakeTorque = Input.GetKey(KeyCode.Space) ? _brakeStrength : 0;
            wheelCollider.motorTorque = vertical * _enginePower;

            ApplyLocalPositionToVisuals(wheelCollider);
        }

        UpdateEngineSound(vertical);
    }

    #endregion

    #region Class methods

    private void UpdateEngineSound(float motorInput)
    {
        float absSpeed = System.Math.Abs(CurrentSpeed);

        // Throttle blends the scale between 1 - contribution and 1; with contribution 0.5, no
        // throttle gives 0.5 and full throttle gives 1.
        float contributionLinearized = Mathf.Lerp(1 - _throttleSoundContribution, 1, Mathf.Abs(motorInput));

        // Speed is capped and normalised to 0..1 before scaling; 50 km/h with a cap of 100 and a
        // scale of 0.5 gives a curve input of 0.25.
        float cappedSpeedPitch = Mathf.Min(absSpeed, _maxPitchSpeed) / _maxPitchSpeed * contributionLinearized;
        float cappedSpeedVolume = Mathf.Min(absSpeed, _maxVolumeSpeed) / _maxVolumeSpeed * contributionLinearized;

        _audioSource.pitch = _enginePitch.Evaluate(cappedSpeedPitch);
        _audioSource.volume = _engineVolume.Evaluate(cappedSpeedVolume);
    }

    private void ApplyLocalPositionToVisuals(WheelCollider collider)
    {
        // A wheel with no child has no visual to move.
        if (collider.transform.childCount == 0)
        {
            return;
        }

        var visualWheel = collider.transform.GetChild(0);
        Vector3 position;
        Quaternion rotation;
        collider.GetWorldPose(out position, out rotation);

        visualWheel.transform.position = position;
        visualWheel.transform.rotation = rotation;
    }

    #endregion

    #endregion
}
