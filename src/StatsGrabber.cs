/*
 * On start, fills the stats screen with the player's score against the current level's minimum,
 * the number of crates delivered and the average delivery time.
 */
using UnityEngine;
using TMPro;

public class StatsGrabber : MonoBehaviour
{
    [SerializeField] private TMP_Text _scoreText;
    [SerializeField] private TMP_Text _cratesDeliveredText;
    [SerializeField] private TMP_Text _averageTimeText;

    private void Start()
    {
        // The score shows two decimals, e.g. "12.50 / Min. 10".
        _scoreText.text = $"{Singleton<Player>.Instance.Score:0.00} / Min. {MonoSingleton<LevelManager>.Instance.GetCurrentLevel().MinimumScoreToPass}";
        _cratesDeliveredText.text = Singleton<Player>.Instance.CratesDelivered.ToString();
        _averageTimeText.text = Singleton<Player>.Instance.AverageTimeTakenAsString();
    }
}
