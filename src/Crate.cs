using UnityEngine;

public class Crate : MonoBehaviour, ITransportableItem
{
    [SerializeField] private float _score = 100f;

    public float Score => _score;
    public bool WasDropped { get; private set; }

    /// <summary>
    /// Leaving the truck's cargo trigger drops the crate, once; it then counts towards the level's
    /// end like a delivered one.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (!WasDropped && other.TryGetComponent(out TransportableItemCounter _))
        {
            WasDropped = true;
            MonoSingleton<GameManager>.Instance?.OnCrateDeliveredOrDropped();
        }
    }
}
