/*
 * Runs a gameplay session across scene loads. It survives loads, and for each gameplay level the
 * LevelManager loads, it resets the crate count and starts the level. Starting places the truck
 * and delivery point from the level data, points navigation at the delivery point, resets player
 * stats and hands out crates. Each delivered or dropped crate lowers the count, and at zero the
 * level ends and the stats, failed or home scene is chosen. Escape toggles a pause menu that
 * freezes time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoSingleton<GameManager>
{
    [SerializeField] private Canvas _pauseMenu;
    [SerializeField] private CrateSpawner _crateSpawner;
    private LevelManager _levelManager;
    private Canvas _currentPauseMenu;
    private int _cratesRemaining;

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
        _levelManager = FindObjectOfType<LevelManager>();
        // The event fires right after the scene load is requested, so StartGame waits in its
        // coroutine before searching for scene objects.
        _levelManager.OnLevelLoaded += (level) =>
        {
            if (level.IsGamePlayLevel)
            {
                _cratesRemaining = level.NumberOfCrates;
                StartGame(level);
            }
        };

        // One pause menu instance is kept across loads, so Update toggles the same menu in every
        // level.
        _currentPauseMenu = Instantiate(_pauseMenu);
        _currentPauseMenu.gameObject.SetActive(false);
        DontDestroyOnLoad(_currentPauseMenu);
    }

    public void ResumeGame() {
        _currentPauseMenu.gameObject.SetActive(false);
        Time.timeScale = 1f;
    }

    private void Update()
    {
        // Escape only pauses in gameplay levels. Opening the menu sets the time scale to 0, and
        // ResumeGame restores it to 1.
        if (Input.GetKeyDown(KeyCode.Escape) && _currentPauseMenu != null && _levelManager.GetCurrentLevel().IsGamePlayLevel)
        {
            if (_currentPauseMenu.gameObject.activeSelf == true) {
              ResumeGame();
            }
            else
            {
              _currentPauseMenu.gameObject.SetActive(true);
              Time.timeScale = 0;
            }
        }
    }

    public void StartGame(Level level)
    {
        StartCoroutine(StartGameCoroutine(level));
    }

    public void EndGame()
    {
        var level = _levelManager.GetCurrentLevel();
        Singleton<Player>.Instance.LevelFinished(level.DisplayName, Singleton<Player>.Instance.Score);

        // A completed gameplay level leads to stats and an incomplete one to the failed scene. Any
        // other level returns home.
        if (level.IsGamePlayLevel)
        {
            if (level.IsComplete() == true)
            {
                _levelManager.LoadStatsScene();
            }
            else
            {
                _levelManager.LoadLevelFailedScene();
            }
        }
        else
        {
          _levelManager.LoadHomeScene();
        }
    }

    public void OnCrateDeliveredOrDropped()
    {
        _cratesRemaining--;

        // Using <= 0 also ends the level if the count started at zero or below, e.g. a level with
        // no crates ends on its first delivery or drop.
        if (_cratesRemaining <= 0)
        {
            EndGame();
        }
    }

    private IEnumerator StartGameCoroutine(Level level)
    {
        // Waits before searching, since the newly requested scene's objects may not exist yet.
        yield return new WaitForEndOfFrame();

        if (level.IsGamePlayLevel)
        {
            GameObject truck = GameObject.FindGameObjectWithTag("Player");
            if (truck != null)
            {
                truck.transform.position = level.TruckLocation;
                truck.transform.rotation = Quaternion.Euler(level.TruckRotation);
            }

            var deliveryPoint = FindObjectOfType<DeliveryPoint>();
            if (deliveryPoint != null)
            {
                deliveryPoint.transform.position = level.DeliveryLocation;
                var collider = deliveryPoint.GetComponent<BoxCollider>();
                if (collider != null)
                {
                    collider.size = level.DeliverLocationSize;
                }
            }

            FindObjectOfType<PlayerNavigationAssistant>()?.UpdateDeliveryPoint(deliveryPoint);
            _crateSpawner.UpdateSpawnVolume(truck.GetComponent<BoxCollider>());
        }

        Singleton<Player>.Instance.StartNewLevel();

        yield return new WaitForSeconds(0.01f);
        _crateSpawner.GiveCrates(_cratesRemaining);
    }
}
