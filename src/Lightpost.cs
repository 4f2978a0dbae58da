/*
 * Turns every light under this object's parent on when this object's renderer becomes visible to a
 * camera, and off when no camera sees it any more.
 */
using UnityEngine;

public class Lightpost : MonoBehaviour
{
    private Renderer _renderer;
    private Light[] _lights;

    private void Awake()
    {
        _renderer = transform.parent.GetComponentInChildren<MeshRenderer>();
        _lights = transform.parent.GetComponentsInChildren<Light>();
        Debug.Log(_lights.Length);
    }

    private void OnBecameVisible()
    {
        Debug.Log("Became visible");
        foreach (var light in _lights) {
            light.enabled = true;
        }
    }

    private void OnBecameInvisible()
    {
        Debug.Log("Became INvisible");
        foreach (var light in _lights) {
            light.enabled = false;
        }
    }
}
