using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TransportableItemCounter : MonoBehaviour
{
    /// <summary>
    /// Entries for each object, so an object entering through several colliders is counted once, and
    /// until its last collider leaves.
    /// </summary>
    private readonly Dictionary<GameObject, int> _items = new Dictionary<GameObject, int>();
    private BoxCollider _collider;
    public int NumberOfItems => _items.Count;

    void Awake()
    {
        _collider = GetComponent<BoxCollider>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.TryGetComponent(out ITransportableItem _))
        {
            AddItem(other.gameObject);   
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.TryGetComponent(out ITransportableItem _))
        {
            RemoveItem(other.gameObject);
        }
    }

    /// <summary>
    /// Add item
    /// </summary>
    private void AddItem(GameObject item)
    {
        int entries;
        _items.TryGetValue(item, out entries);
        _items[item] = entries + 1;
        if (entries == 0)
        {
            item.AddComponent<NotifyOnDestroy>().Destroyed += OnItemDestroyed;
        }
    }

    /// <summary>
    /// Remove item
    /// </summary>
    private void RemoveItem(GameObject item)
    {
        // Assumes a matching enter happened first; otherwise the lookup throws.
        if (--_items[item] > 0)
        {
            return;
        }
        _items.Remove(item);
        var component = item.GetComponent<NotifyOnDestroy>();
        component.Destroyed -= OnItemDestroyed;
        Destroy(component);
    }

    /// <summary>
    /// Invoked when item is destroyed
    /// </summary>
    private void OnItemDestroyed(GameObject go)
    {
        _items.Remove(go);
    }
}
