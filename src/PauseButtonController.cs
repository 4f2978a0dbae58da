using UnityEngine;
using UnityEngine.UI;

public class PauseButtonController : MonoBehaviour
{
    [SerializeField] private Button _resumeButton;
    [SerializeField] private Button _restartButton;
    [SerializeField] private Button _homeButton;

    private LevelManager _manager;

    private void Awake()
    {
        _manager = FindObjectOfType<LevelManager>();
        _resumeButton.onClick.AddListener(ResumeGame);
        _restartButton.onClick.AddListener(RestartScene);
        _homeButton.onClick.AddListener(LoadHomeScene);
    }

    /// <summary>
    /// Resume game routine
    /// </summary>
    public void ResumeGame()
    {
        GameManager.Instance.ResumeGame();
    }

    /// <summary>
    /// Restart scene routine
    /// </summary>
    public void RestartScene()
    {
        // Resume comes first, so the time scale is back at 1 before the scene changes.
        GameManager.Instance.ResumeGame();
        _manager.RestartScene();

    }

    /// <summary>
    /// Go to home routine
    /// </summary>
    public void LoadHomeScene()
    {
        GameManager.Instance.ResumeGame();
        _manager.LoadHomeScene();
    }
}
