/*
 * Refreshes the speed, box count and elapsed time texts four times a second while enabled, with
 * elapsed time counted from the last enable.
 */
using UnityEngine;
using TMPro;

public class HUD : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private PlayerVehicleController _vehicleController;
    [SerializeField] private TransportableItemCounter _itemCounter;
    [Header("Text Elements")]
    [SerializeField] private TMP_Text _speed;
    [SerializeField] private TMP_Text _boxes;
    [SerializeField] private TMP_Text _timeElapsed;
    private float _startTime;

    private void OnEnable()
    {
        _startTime = Time.time;
        InvokeRepeating("UpdateText", 0f, 0.25f);
    }

    private void UpdateText()
    {
        // Speed is rounded to a whole number with its sign dropped, so reversing also shows a
        // positive value.
        _speed.SetText($"{Mathf.Abs(_vehicleController.CurrentSpeed):0} km/h");
        _boxes.SetText($"{_itemCounter.NumberOfItems} boxes");
        // For example, 125 seconds shows as "02:05 elapsed".
        _timeElapsed.SetText($"{System.TimeSpan.FromSeconds(Time.time - _startTime):mm\\:ss} elapsed");
    }
}
