/*
 * Connects this scene's home, next and restart buttons to the LevelManager found when the object
 * wakes, so each click starts that manager's fade-then-load.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssignButtonFunctions : MonoBehaviour
{
    [SerializeField] private Button _nextButton;
    [SerializeField] private Button _homeButton;
    [SerializeField] private Button _restartButton;

    private void Awake()
    {
        var lm = FindObjectOfType<LevelManager>();
        _homeButton.onClick.AddListener(lm.LoadHomeScene);

        // Next and restart buttons are optional, and an unassigned one gets no listener.
        if (_nextButton != null)
        {
            _nextButton.onClick.AddListener(lm.LoadNextLevel);
        }

        if (_restartButton != null)
        {
            _restartButton.onClick.AddListener(lm.RestartScene);
        }
    }
}
