/*
 * Builds a grid of tile prefabs as children in the editor, and rebuilds all of them on each editor
 * update unless frozen or playing. A cell uses a predefined prefab when one names it; otherwise a
 * seeded generator draws a prefab from the list, so the same seed gives the same layout. Disabling
 * the component in the editor removes the children.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class TileBuilder : MonoBehaviour
{
    [SerializeField] private bool _freeze;
    [SerializeField, Range(1, 100)] private int _rows = 2;
    [SerializeField, Range(1, 100)] private int _columns = 4;
    [SerializeField, Range(1, 20)] private float _tileWidth = 5;
    [SerializeField, Range(1, 20)] private float _tileHeight = 5;
    [SerializeField] private bool _horizontal;
    [SerializeField] private int _randomSeed;
    [SerializeField] private GameObject[] _tilePrefabs;
    [SerializeField] private PredefinedTile[] _predefinedTiles;

    [Serializable]
    public class PredefinedTile
    {
        [SerializeField] int _row;
        [SerializeField] int _column;
        [SerializeField] GameObject _prefab;

        public int Row => _row;
        public int Column => _column;
        public GameObject Prefab => _prefab;
    }

    private PredefinedTile[][] _predefinedTilesTable;

    void Update()
    {
        // In play mode or when frozen, the existing children are left as they are.
        if (Application.isPlaying || _freeze)
        {
            return;
        }

        // Zero means no seed yet, so one is drawn and stored; if the draw gives zero again, the
        // next update tries again.
        if (_randomSeed == 0)
        {
            _randomSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        }

        UpdateOrInitializeArrays();
        UpdateObjects();
    }

    void OnDisable()
    {
        if (Application.isPlaying || _freeze)
        {
            return;
        }

        DestroyObjects();
    }

    private void DestroyObjects()
    {
        // Children are destroyed from the last index down, since each immediate destroy shifts the
        // indexes after it.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
    }

    private void PositionObjectAccordingToGrid(GameObject obj, int row, int column)
    {
        // The column sets x and the row sets z or y; with width and height 5, row 1, column 2 goes
        // to (10, 0, 5) when horizontal and to (10, 5, 0) otherwise.
        obj.transform.localPosition = _horizontal
            ? new Vector3(column * _tileWidth, 0, row * _tileHeight)
            : new Vector3(column * _tileWidth, row * _tileHeight);
    }

    private void UpdateObjects()
    {
        // With no prefabs the old children stay, since they are only destroyed after this check.
        if (_tilePrefabs == null || _tilePrefabs.Length == 0)
        {
            return;
        }
        DestroyObjects();

        // A fresh generator from the stored seed on each rebuild repeats the same draws;
        // predefined cells draw nothing, so adding one shifts the picks of later cells.
        var rng = new System.Random(_randomSeed);

        for (int row = 0; row < _rows; row++)
        {
            for (int column = 0; column < _columns; column++)
            {
                var predefinedTile = _predefinedTilesTable[row][column];
                var tilePrefab = predefinedTile != null
                    ? predefinedTile.Prefab
                    : _tilePrefabs[rng.Next(0, _tilePrefabs.Length)];

                // A predefined tile with no prefab leaves its cell empty.
                if (tilePrefab == null)
                {
                    continue;
                }

                var tile = Instantiate(tilePrefab, transform);
                PositionObjectAccordingToGrid(tile, row, column);
            }
        }

    }

    private void UpdateOrInitializeArrays()
    {
        // The table is rebuilt when the row or column count changes and cleared otherwise, so
        // entries removed from the list do not linger.
        if (_predefinedTilesTable == null || _predefinedTilesTable.Length != _rows ||
            _predefinedTilesTable[0].Length != _columns)
        {
            _predefinedTilesTable = new PredefinedTile[_rows][];
            for (int row = 0; row < _rows; row++)
            {
                _predefinedTilesTable[row] = new PredefinedTile[_columns];
            }
        }
        else
        {
            for (int row = 0; row < _rows; row++)
            {
                for (int column = 0; column < _columns; column++)
                {
                    _predefinedTilesTable[row][column] = null;
                }
            }
        }

        if (_predefinedTiles == null)
        {
            return;
        }

        // Checking if the references are accurate
        foreach (var tile in _predefinedTiles)
        {
            // A tile outside the grid throws here, which ends the update before UpdateObjects
            // runs.
            if (tile.Row >= _rows)
            {
                throw new IndexOutOfRangeException($"The given row for predefined tile at ({tile.Row}, {tile.Column}) doesn't exist");
            }

            if (tile.Column >= _columns)
            {
                throw new IndexOutOfRangeException($"The given column for predefined tile at ({tile.Row}, {tile.Column}) doesn't exist");
            }

            _predefinedTilesTable[tile.Row][tile.Column] = tile;
        }
    }

}
