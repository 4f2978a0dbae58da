/*
 * Shows the loaded level's display name after each load announced by the LevelManager on the same
 * object, and hides the text for levels that aren't gameplay levels.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(LevelManager))]
public class CurrentLevelGUI : MonoBehaviour
{
    [SerializeField] private TMP_Text _currentLevelText;
    private LevelManager _levelManager;

    private void OnEnable()
    {
        _levelManager = GetComponent<LevelManager>();
        // Subscribing here and unsubscribing in OnDisable keeps one handler per enable.
        _levelManager.OnLevelLoaded += OnLevelLoaded;
    }

    private void OnDisable()
    {
        _levelManager.OnLevelLoaded -= OnLevelLoaded;
    }

    private void OnLevelLoaded(Level level)
    {
        if (!level.IsGamePlayLevel)
        {
            _currentLevelText.gameObject.SetActive(false);
            return;
        }

        _currentLevelText.gameObject.SetActive(true);
        _currentLevelText.SetText(level.DisplayName);
    }
}
