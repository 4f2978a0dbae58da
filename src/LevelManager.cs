/*
 * Persistent manager that moves between levels. Each load fades out, may record the level as
 * current, loads its scene, raises OnLevelLoaded and fades back in. The stats and failed scenes
 * load without changing the current level, so their screens and buttons still act on the level
 * just played. The level order for GetBestUnlockedLevel comes from the level select controller's
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

public class LevelManager : MonoSingleton<LevelManager>
{
    public delegate void LevelLoad(Level level);
    public event LevelLoad OnLevelLoaded;

    private List<Level> _allLevels;
    [SerializeField] private Level _homeScene;
    [SerializeField] private Level _statsScene;
    [SerializeField] private Level _levelFailedScene;
    [SerializeField] private SceneTransitionController _transitionController;
    private Level _currentLevel;

    /// <summary>
    /// Needs a LevelSelectController in the starting scene to read the level list from; read here,
    /// after every Awake, since the controller builds the list in its own Awake.
    /// </summary>
    private void Start()
    {
        _currentLevel = _homeScene;
        DontDestroyOnLoad(gameObject);
        _allLevels = FindObjectOfType<LevelSelectController>().AllLevels;
    }

    public Level GetCurrentLevel()
    {
        return _currentLevel;
    }

    /// <summary>
    /// Walks the list from the end and returns the furthest level that is unlocked. Returns null if
    /// the list was never read or no level is unlocked.
    /// </summary>
    public Level GetBestUnlockedLevel()
    {
        if (_allLevels == null)
        {
            return null;
        }

        for (int i = _allLevels.Count - 1; i >= 0; i--)
        {
            Level level = _allLevels[i];
            if (level != null && level.IsUnlocked())
            {
                return level;
            }
        }

        return null;
    }

    public void LoadNextLevel()
    {
        // A missing next level throws on the null access and falls back to home. A locked next
        // level returns without loading anything.
        try
        {
            _currentLevel.NextLevel.Load();
        }
        catch
        {
            Debug.Log("Failed to load next scene, is next level defined?");
            LoadHomeScene();
        }
    }

    public void LoadPreviousLevel()
    {
        try
        {
            _currentLevel.PreviousLevel.Load();
        }
        catch
        {
            Debug.LogError("Failed to load previous level, is previous level defined?");
            LoadHomeScene();
        }
    }

    public void LoadHomeScene()
    {
        Debug.Log("Loading home screen...");
        StartCoroutine(FadeThenLoad(_homeScene));
    }

    public void LoadStatsScene()
    {
        StartCoroutine(FadeThenLoad(_statsScene, false));
    }

    public void LoadLevelFailedScene()
    {
        StartCoroutine(FadeThenLoad(_levelFailedScene, false));
    }

    public void LoadScene(Level level)
    {
        StartCoroutine(FadeThenLoad(level));
    }

    public void RestartScene()
    {
        StartCoroutine(FadeThenLoad(GetCurrentLevel()));
    }

    private IEnumerator FadeThenLoad(Level level, bool updateCurrentLevel = true)
    {
        // The current level changes only once the fade-out completes, so code that reads it during
        // the fade still sees the previous level.
        _transitionController.FadeOut(() =>
        {
            if (updateCurrentLevel)
            {
                _currentLevel = level;
            }
            FadeThenLoadPost(level);
        });

        yield break;
    }

    private void FadeThenLoadPost(Level level)
    {
        // LoadScene finishes on a later frame, so OnLevelLoaded handlers run before the new
        // scene's objects exist.
        SceneManager.LoadScene(level.SceneName);
        OnLevelLoaded?.Invoke(level);

        _transitionController.FadeIn(null);
    }
}
