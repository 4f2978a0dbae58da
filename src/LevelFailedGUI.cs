/*
 * When the object wakes, writes the player's reached score to two decimals and the current level's
 * minimum score to pass, on two lines.
 */
using UnityEngine;
using TMPro;

public class LevelFailedGUI : MonoBehaviour
{
    [SerializeField] private TMP_Text _reasonText;

    private void Awake()
    {
        _reasonText.SetText(
            $"Reached score: {Singleton<Player>.Instance.Score:0.00}" + System.Environment.NewLine
            + $"Minimum score: {MonoSingleton<LevelManager>.Instance.GetCurrentLevel().MinimumScoreToPass}");
    }
}
