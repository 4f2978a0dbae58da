using System.Collections.Generic;
using UnityEngine;

namespace Misc
{
    /// <summary>
    /// The dashes of the route line. They are made hidden when it wakes and shown one by one.
    /// </summary>
    public class NavigationLine : MonoBehaviour
    {
        [SerializeField] private GameObject _dashPrefab;
        [SerializeField, Range(1, 50)] private int _maxPointCount = 10;
        private readonly List<GameObject> _dashes = new List<GameObject>();

        public int MaxPointCount => _maxPointCount;

        private void Awake()
        {
            for (int i = 0; i < _maxPointCount; i++)
            {
                var dash = Instantiate(_dashPrefab, transform);
                dash.SetActive(false);
                _dashes.Add(dash);
            }
        }

        /// <summary>
        /// Shows dash index at position, looking along direction.
        /// </summary>
        public void SetPoint(int index, Vector3 position, Vector3 direction)
        {
            var dash = _dashes[index];
            dash.transform.position = position;
            dash.transform.rotation = Quaternion.LookRotation(direction);
            dash.SetActive(true);
        }

        public void DisablePoint(int index)
        {
            _dashes[index].SetActive(false);
        }
    }
}
