using UnityEngine;

public class Crate : MonoBehaviour, ITransportableItem
{
    [SerializeField] private float _score = 100f;

    public float Score => _score;
    public bool WasDropped { get; private set; }
    private int _cargoEntries;

    private void OnTriggerEnter(Collider other)
    {
        if (other.TryGetComponent(out TransportableItemCounter _))
        {
            _cargoEntries++;
        }
    }

    /// <summary>
    /// Leaving the truck's cargo trigger with its last collider drops the crate, once; it then
    /// counts towards the level's end like a delivered one.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (!WasDropped && other.TryGetComponent(out TransportableItemCounter _) && --_cargoEntries <= 0)
        {
            WasDropped = true;
            MonoSingleton<GameManager>.Instance?.OnCrateDeliveredOrDropped();
        }
    }
}
