/*
 * Plays one random impact clip on each collision, except when no clips are set or the other
 * object's layer is in the ignored mask.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class VehicleImpactEffects : MonoBehaviour
{
    [SerializeField] AudioClip[] _impactSounds;
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private LayerMask _ignoredLayers;

    void OnCollisionEnter(Collision other)
    {
        if (_impactSounds.Length == 0)
        {
            return;
        }

        // Layer n is bit n of the mask, so shifting 1 by the layer tests whether the layer is in
        // it.
        if ((_ignoredLayers & (1 << other.gameObject.layer)) != 0)
        {
            return;
        }

        _audioSource.PlayOneShot(_impactSounds[Random.Range(0, _impactSounds.Length)]);
    }
}
