/*
 * Spawns a given number of crate prefab copies around the centre of a box collider, stacked in
 * layers of a 3 by 3 grid. GiveCrates needs both the prefab and the volume to be set.
 * UpdateSpawnVolume sets the volume to a given collider, or to the BoxCollider on the object
 * tagged Player. Each crate's offset is turned by the volume's rotation, and each crate gets a
 * random impulse so the stack is not perfectly aligned.
 */
using UnityEngine;

public class CrateSpawner : MonoSingleton<CrateSpawner>
{
    [SerializeField] private GameObject _crate;
    [Tooltip("Space between the boxes")]
    [SerializeField] private float _spacing = 0.05f;
    [Tooltip("Strength of random impulsive force which is applied to crates when spawned, " +
        "in order to have them positioned less perfectly")]
    [SerializeField] private float _randomInitialForce = 2f;

    [SerializeField] private BoxCollider _spawnVolume;

    public void UpdateSpawnVolume(BoxCollider collider = null)
    {
        // With no argument, the volume becomes the BoxCollider on the object tagged "Player".
        _spawnVolume = collider == null ? GameObject.FindGameObjectWithTag("Player").GetComponent<BoxCollider>() : collider;
    }

    public void GiveCrates(int count)
    {
        if (_crate == null)
        {
            Debug.LogError("Crate prefab is not defined in crate spawner");
            return;
        }

        if (_spawnVolume == null)
        {
            Debug.LogError("Spawn volume not defined in crate spawner");
            return;
        }

        Vector3 spawnPosition = _spawnVolume.bounds.center;
        // Only the x scale sets the spacing, so the layout treats every crate as a cube of that
        // width.
        Vector3 crateSize = _crate.transform.localScale;
        for (int i = 0; i < count; i++)
        {
            // The grid offset is in the volume's local frame, so rotating it keeps the stack
            // aligned with the volume, while the crates themselves spawn unrotated.
            Vector3 positionOffset = _spawnVolume.transform.rotation * GetPositionOffset(crateSize.x + _spacing, i);
            Rigidbody crate = Instantiate(_crate, spawnPosition + positionOffset, Quaternion.identity)
                .GetComponent<Rigidbody>();

            crate.AddForce(Random.onUnitSphere * _randomInitialForce, ForceMode.Impulse);
        }
    }

    private Vector3 GetPositionOffset(float spacing, int i)
    {
        float xOffset;
        float yOffset;
        float zOffset;

        // Every nine crates start a new layer one step up; index 10 lands in layer 1 at position
        // 1.
        yOffset = (i / 9) * spacing;
        i %= 9;

        // The remainder by 3 picks the column and the quotient by 3 picks the row, where 0 is
        // centre, 1 is one step plus and 2 is one step minus; index 5 gives x = -spacing, z =
        // +spacing.
        switch (i % 3)
        {
            case 1:
                xOffset = spacing;
                break;
            case 2:
                xOffset = -spacing;
                break;
            default:
                xOffset = 0;
                break;
        }

        switch (i / 3)
        {
            case 1:
                zOffset = spacing;
                break;
            case 2:
                zOffset = -spacing;
                break;
            default:
                zOffset = 0;
                break;
        }

        return new Vector3(xOffset, yOffset, zOffset);
    }
}
