/*
 * Fills a dropdown with the project's quality preset names and keeps it matched to the active
 * preset; it also runs in the editor. Picking an entry switches quality to that index, since
 * option order follows QualitySettings.names.
 */
using System.Linq;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Dropdown))]
[ExecuteAlways]
public class GraphicsPresetDropdown : MonoBehaviour
{
    private TMP_Dropdown _dropdown;

    private void OnEnable()
    {
        _dropdown = GetComponent<TMP_Dropdown>();

        _dropdown.options = QualitySettings.names.Select(n =>
        {
            return new TMP_Dropdown.OptionData(n);
        }).ToList();

        // The value is set before the listener is added, so showing the current preset doesn't
        // call SetQualityLevel again.
        _dropdown.value = QualitySettings.GetQualityLevel();
        _dropdown.RefreshShownValue();
        _dropdown.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnDisable()
    {
        _dropdown.onValueChanged.RemoveListener(OnValueChanged);
    }

    private void OnValueChanged(int value)
    {
        QualitySettings.SetQualityLevel(value);
    }
}
