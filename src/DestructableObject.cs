using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
[RequireComponent(typeof(Collider))]
public class DestructableObject : MonoBehaviour
{
    [SerializeField] private float _forceNeeded = 10.0f;
    [SerializeField] private ParticleSystem _particleSystem;

    public void Break()
    {
        // The particle system sits on this same GameObject, so the object goes only once the effect
        // has played; until then it is hidden and lets everything through.
        _particleSystem.Play();
        Destroy(gameObject, _particleSystem.main.duration);
        GetComponent<Collider>().enabled = false;
        GetComponent<MeshRenderer>().enabled = false;
    }

    void OnCollisionEnter(Collision collision)
    {
        // Any collider counts here, not just the player.
        if (collision.relativeVelocity.magnitude > _forceNeeded)
            Break();
    }
}
