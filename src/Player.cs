/*
 * Holds the running stats of the level in progress and the best score for each level, in one plain
 * object that Singleton creates on first use. OnDelivery adds to the score, the delivery count and
 * the times. StartNewLevel clears them. LevelFinished keeps the highest score per level name, and
 * LevelCompleted compares that score with the level's pass mark.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Player : Singleton<Player>
{
    private List<float> _timesTaken = new List<float>();

    private Dictionary<string, float> _levelScores = new Dictionary<string, float>();

    public float Score { get; private set; }

    public int CratesDelivered { get; private set; }

    public float AverageTimeTaken()
    {
        float average = 0f;
        foreach (float time in _timesTaken)
        {
            average += time;
        }
        // An empty list would divide by zero, so it reports 0.
        return _timesTaken.Count <= 0
            ? 0
            : average/_timesTaken.Count;
    }

    public string AverageTimeTakenAsString()
    {
        TimeSpan time = TimeSpan.FromSeconds(AverageTimeTaken()); // The average is in seconds.

        // Only the minutes component is shown, so an average of 3725 seconds (1 h 2 min 5 s)
        // prints as 02:05.
        return time.ToString(@"mm\:ss");
    }

    public void OnDelivery(float score, float timeTaken)
    {
        Score += score;
        CratesDelivered += 1;
        _timesTaken.Add(timeTaken);
    }

    public void LevelFinished(string level, float score)
    {
        float bestScore;

        if (_levelScores.TryGetValue(level, out bestScore))
        {
            if (score > bestScore)
            {
                _levelScores[level] = score; //overwrite the already present record
            }
        }
        else
        {
            _levelScores.Add(level, score);
        }
    }

    public bool LevelCompleted(Level level)
    {
        // Scores are looked up by DisplayName, so LevelFinished has to receive that same string
        // for the level to count.
        if (_levelScores.TryGetValue(level.DisplayName, out float bestScore))
        {
            return bestScore >= level.MinimumScoreToPass;
        }

        return false;
    }

    public void StartNewLevel()
    {
        Score = 0f;
        CratesDelivered = 0;
        _timesTaken.Clear();
    }

}
