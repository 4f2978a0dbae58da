/*
 * Scores crates that enter its trigger and hands the points, along with the seconds since this
 * point started, to the player. It then tells the game manager that one crate is gone and shows a
 * popup at the collider's center.
 */
using UnityEngine;

public class DeliveryPoint : MonoBehaviour
{
    private float _startTime;
    [SerializeField] private BoxCollider _collider;

    [SerializeField] private GameObject _popupPrefab;

    private void Start()
    {
        _startTime = Time.time;
    }

    public void Deliver(ITransportableItem item)
    {
        // Points are the item's base score plus that score divided by elapsed seconds, e.g. score
        // 10 after 5 s gives 10 + 2 = 12.
        Singleton<Player>.Instance.OnDelivery(item.Score + GetTimeScore(item), Time.time - _startTime);
        MonoSingleton<GameManager>.Instance?.OnCrateDeliveredOrDropped();

        if (_collider != null && _popupPrefab != null)
        {
            Instantiate(_popupPrefab, _collider.bounds.center, Quaternion.identity);
        }
    }

    private float GetTimeScore(ITransportableItem item)
    {
        return item.Score / (Time.time - _startTime);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Dropped items are ignored. Delivered ones are removed 1.5 seconds later.
        if (other.TryGetComponent(out ITransportableItem item) && !item.WasDropped)
        {
            Deliver(item);
            Destroy(other.gameObject, 1.5f);
        }
    }
}
