using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
[RequireComponent(typeof(Collider))]
public class DestructableObject : MonoBehaviour
{
    [SerializeField] private float _forceNeeded = 10.0f;
    [SerializeField] private ParticleSystem _particleSystem;

    public void Break()
    {
        // The particle system sits on this same GameObject, so it is destroyed together with the
        // object on this frame.
        _particleSystem.Play();
        Destroy(gameObject);
    }

    void OnCollisionEnter(Collision collision)
    {
        // Any collider counts here, not just the player.
        if (collision.relativeVelocity.magnitude > _forceNeeded)
            Break();
    }
}
