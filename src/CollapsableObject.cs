using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class CollapsableObject : MonoBehaviour
{
    [SerializeField] private float _forceNeeded = 10.0f;
    [SerializeField] private float _destroyTime = 5f;
    [SerializeField] private Rigidbody _rb;

    // Start is called before the first frame update
    void Start()
    {
        // Held fully frozen until a hard enough hit from the player.
        _rb.constraints = RigidbodyConstraints.FreezeAll;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            // Relative speed, not impulse, is compared with the threshold, so the object's mass
            // plays no part.
            if (collision.relativeVelocity.magnitude > _forceNeeded)
            {
                _rb.constraints = RigidbodyConstraints.None;
                // A light mass lets the vehicle knock it aside instead of being stopped by it.
                _rb.mass = 0.25f;
                // Unparented so it falls freely and its timed destruction does not depend on the
                // parent.
                transform.SetParent(null);
                Destroy(gameObject, _destroyTime);
            }
        }
    }

    void OnBecameInvisible()
    {
        Debug.Log("Became invisible");
        // Only rendering is turned off, so the renderer still reports when it is seen again.
        GetComponent<Renderer>().forceRenderingOff = true;
    }

    void OnBecameVisible()
    {
        Debug.Log("became visible");
        GetComponent<Renderer>().forceRenderingOff = false;
    }

}
