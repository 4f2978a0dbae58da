/*
 * Scatters randomly chosen prefabs as trees over a terrain's area, as children of this object, and
 * can remove them again; it also runs in edit mode. GenerateTrees clears existing children, then
 * samples random x/z points and drops each onto the terrain surface. It rejects points under
 * anything on the block mask and gives each placed tree a random uniform scale and turn. Both
 * coroutines finish before their first yield, so clearing is done before sampling starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode()]
public class AutoTreePlacer : MonoBehaviour
{
    [SerializeField] private LayerMask _blockMask;
    [SerializeField] private List<GameObject> _prefabs = new List<GameObject>();
    [HideInInspector] public Terrain Terrain;
    [HideInInspector] public Collider Collider;
    [HideInInspector] public int TreeCount;
    [HideInInspector] public float MinSize;
    [HideInInspector] public float MaxSize;

    public void GenerateTrees()
    {
        DestroyTrees();
        StartCoroutine(GenerateTreesCoroutine());
    }

    private IEnumerator GenerateTreesCoroutine()
    {
        // Terrain data bounds are local to the terrain, so the terrain's position is added to get
        // world-space sampling ranges.
        Vector3 min = Terrain.terrainData.bounds.min;
        Vector3 max = Terrain.terrainData.bounds.max;
        min += Terrain.transform.position;
        max += Terrain.transform.position;
        int blocked = 0;

        for (int i = 0; i < TreeCount; i++)
        {
            float x = Random.Range(min.x, max.x);
            float z = Random.Range(min.z, max.z);

            // The sampled height is relative to the terrain, so the terrain's height is added.
            Vector3 position = new Vector3(x, Terrain.SampleHeight(new Vector3(x, 0, z)) + Terrain.transform.position.y, z);

            // The ray starts one unit below the surface point and casts upward without limit, so
            // any block-mask collider above the point rejects it.
            if (Physics.Raycast(position - Vector3.up, Vector3.up, Mathf.Infinity, _blockMask) == false)
            {
                var spawned = Instantiate(GetRandomPrefab(), position, Quaternion.identity);

                var size = Random.Range(MinSize, MaxSize);
                spawned.transform.localScale = new Vector3(size, size, size);

                var rotation = Random.rotation;
                // Zeroing x and z keeps only a turn about the vertical axis, so trees stay
                // upright.
                rotation.x = 0f;
                rotation.z = 0f;
                spawned.transform.rotation = rotation;

                spawned.transform.SetParent(transform);
            }
            else
            {
                // Blocked samples do not count, so the loop keeps sampling until TreeCount trees
                // are placed, or gives up after a hundred blocked samples a tree.
                i -= 1;
                // For example, with TreeCount 50 the loop stops after more than 5000 blocked
                // samples, even if fewer than 50 trees were placed.
                if (++blocked > TreeCount * 100)
                {
                    break;
                }
            }

        }
        yield break;
    }

    public void DestroyTrees()
    {
        StartCoroutine(DestroyExistingTrees());
    }

    private IEnumerator DestroyExistingTrees()
    {
        // Children are walked from the last index down, because DestroyImmediate removes each one
        // at once and would shift the indices of those after it.
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            var child = transform.GetChild(i);
            if (child != null)
            {
                DestroyImmediate(child.gameObject);
            }
        }
        yield break;
    }

    private GameObject GetRandomPrefab()
    {
        // The integer Range excludes its upper bound, so every index from 0 to Count - 1 can be
        // picked.
        var random = Random.Range(0, _prefabs.Count);
        return _prefabs[random];
    }
}
