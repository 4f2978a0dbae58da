/*
 * Raises Destroyed with its own GameObject when the component is destroyed, so subscribers can
 * drop their references to it.
 */
using UnityEngine;

public class NotifyOnDestroy : MonoBehaviour
{
    public delegate void OnDestroyAction(GameObject gameObject);
    public event OnDestroyAction Destroyed;

    private void OnDestroy()
    {
        Destroyed?.Invoke(gameObject);
    }
}
