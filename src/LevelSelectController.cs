/*
 * Sets up the level select menu. The tutorial and start buttons load the tutorial level through
 * LevelManager. Each desert and city button is paired by position with a level, is enabled only if
 * that level is unlocked, and loads it on click. It also builds AllLevels: the tutorial, then the
 * desert levels, then the city levels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectController : MonoBehaviour
{
    [SerializeField, Header("Tutorial")] private Button _tutorialButton;
    [SerializeField] private Level _tutorialLevel;
    [SerializeField] private Button _startGameButton;

    public List<Level> DesertLevels => _desertLevels;
    public List<Level> CityLevels => _cityLevels;
    public List<Level> AllLevels { get; private set; }

    [SerializeField, Header("Desert")] private List<Button> _desertButtons = new List<Button>();
    [SerializeField] private List<Level> _desertLevels = new List<Level>();

    [SerializeField, Header("City")] private List<Button> _cityButtons = new List<Button>();
    [SerializeField] private List<Level> _cityLevels = new List<Level>();

    private void Awake()
    {
        _tutorialButton.onClick.AddListener(() =>
        {
            MonoSingleton<LevelManager>.Instance.LoadScene(_tutorialLevel);
        });

        _startGameButton.onClick.AddListener(() =>
        {
            MonoSingleton<LevelManager>.Instance.LoadScene(_tutorialLevel);
        });

        // Built in Awake so the list exists before LevelManager reads it in Start.
        AllLevels = new List<Level>();
        AllLevels.Add(_tutorialLevel);
        AllLevels.AddRange(_desertLevels);
        AllLevels.AddRange(_cityLevels);

        // Buttons and levels pair by position, and extra entries in the longer list are skipped,
        // e.g. three buttons and two levels leave the third button unwired.
        for (int i = 0; i < _desertButtons.Count && i < _desertLevels.Count; i++)
        {
            Button button = _desertButtons[i];
            if (button != null)
            {
                // IndexOf returns the first match, which equals i unless the same button is listed
                // twice.
                Level level = _desertLevels[_desertButtons.IndexOf(button)];
                button.interactable = level.IsUnlocked();
                // level is declared inside the loop body, so each listener captures its own level
                // rather than the last one.
                button.onClick.AddListener(() =>
                {
                    level?.Load();
                });
            }
        }

        for (int i = 0; i < _cityButtons.Count && i < _cityLevels.Count; i++)
        {
            Button button = _cityButtons[i];
            if (button != null)
            {
                Level level = _cityLevels[_cityButtons.IndexOf(button)];
                button.interactable = level.IsUnlocked();
                button.onClick.AddListener(() =>
                {
                    level?.Load();
                });
            }
        }
    }
}
