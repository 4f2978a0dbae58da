/*
 * Makes its collider solid and pushes any rigidbody that hits it with an impulse along the negated
 * normal of the first contact, scaled by the push force.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class LevelBoundary : MonoBehaviour
{
    [SerializeField] private Collider _collider;
    [SerializeField] private float _pushForce = 15000f;

    private void Start()
    {
        if (_collider == null)
        {
            _collider = GetComponent<Collider>();
        }

        // Turning off the trigger flag makes the collider raise collision events, which
        // OnCollisionEnter needs.
        _collider.isTrigger = false;
    }

    private void OnCollisionEnter (Collision collision)
    {
        GameObject other = collision.gameObject;

        if (collision.contactCount > 0 && other.TryGetComponent(out Rigidbody rigidbody))
        {
            ContactPoint contact = collision.contacts[0];
            rigidbody.AddForce(-contact.normal * _pushForce, ForceMode.Impulse);
        }
    }
}
