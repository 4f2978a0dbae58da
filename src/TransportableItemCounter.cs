using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TransportableItemCounter : MonoBehaviour
{
    /// <summary>
    /// A set, so the same object entering twice, for example through several colliders, is counted
    /// once.
    /// </summary>
    private readonly HashSet<GameObject> _items = new HashSet<GameObject>();
    private BoxCollider _collider;
    public int NumberOfItems => _items.Count;

    void Awake()
    {
        _collider = GetComponent<BoxCollider>();
    }

    /// <summary>
    /// An item with several colliders inside this trigger gets one NotifyOnDestroy for each entry,
    /// but only one is removed when it leaves.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        ITransportableItem transportableItem;
        if (other.TryGetComponent(out transportableItem))
        {
            AddItem(other.gameObject);   
        }
    }

    private void OnTriggerExit(Collider other)
    {
        ITransportableItem transportableItem;
        if (other.TryGetComponent(out transportableItem))
        {
            RemoveItem(other.gameObject);
        }
    }

    /// <summary>
    /// Add item
    /// </summary>
    private void AddItem(GameObject item)
    {
        _items.Add(item);
        item.AddComponent<NotifyOnDestroy>().Destroyed += OnItemDestroyed;
    }

    /// <summary>
    /// Remove item
    /// </summary>
    private void RemoveItem(GameObject item)
    {
        // Assumes a matching enter happened first; otherwise GetComponent returns null and the
        // next line throws.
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
