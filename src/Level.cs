/*
 * Asset that describes one level: its scene, crate count, truck and delivery placement, and links
 * to its neighbours. Completion is asked of the player singleton. A level is unlocked when it has
 * no previous level or its previous level is complete, so unlocking follows the chain.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Level", menuName = "Levels/New Level")]
public class Level : ScriptableObject
{
    [Header("Level Data")]
    public string DisplayName;
    public string SceneName;
    public bool IsGamePlayLevel;
    public int NumberOfCrates;

    [Header("Delivery Location")]
    public Vector3 DeliveryLocation;
    public Vector3 DeliverLocationSize;

    [Header("Truck")]
    public Vector3 TruckLocation;
    public Vector3 TruckRotation;

    [Header("Level System")]
    public Level PreviousLevel;
    public Level NextLevel;
    public float MinimumScoreToPass;

    public bool IsComplete()
    {
        return Singleton<Player>.Instance.LevelCompleted(this);
    }

    public bool IsUnlocked()
    {
        return PreviousLevel == null || PreviousLevel.IsComplete();
    }

    public void Load()
    {
        // A locked level does nothing when loaded.
        if (IsUnlocked())
        {
            MonoSingleton<LevelManager>.Instance?.LoadScene(this);
        }
    }
}
