/*
 * Stores a width-by-height grid of integers in a flat array, where reads outside the grid return
 * -1 and writes outside it are ignored. The grid can be filled whole, by box, or from a list of
 * tilemaps. Two grids with the same cell count combine cell by cell: empty cells take the other
 * grid's value, or cells marked 1 in the other grid are cleared. Create or the sized constructor
 * must run first, because the parameterless constructor leaves the array null.
 */
using System.Collections.Generic;
using UnityEngine.Tilemaps;
using System.Linq;
using UnityEngine;

public class Layer2D
{
    private int _width;
    private int _height;
    private const int OutOfRange = -1;

    private int[] _values;

    public int Width { get { return _width; } }
    public int Height { get { return _height; } }
    public int[] Values { get { return _values; } }

    public Layer2D() { }

    public Layer2D(int width, int height)
    {
        Create(width, height);
    }

    public void Create(int width, int height)
    {
        _width = width;
        _height = height;
        // Cells are stored row by row, so cell (x, y) is at index y * width + x; in a 4-wide grid,
        // (1, 2) is index 9.
        _values = new int[_width * _height];
    }

    public void Clear()
    {
        _values = new int[_width * _height];
    }

    public bool IsInBounds(int x, int y)
    {
        if (x < 0 || x >= _width) return false;
        if (y < 0 || y >= _height) return false;
        return true;
    }

    public bool IsOutOfRange(int x, int y)
    {
        if (x < 0 || x >= _width) return true;
        if (y < 0 || y >= _height) return true;
        return false;
    }

    public int GetValue(int x, int y)
    {
        if (IsOutOfRange(x, y)) return OutOfRange;
        return _values[y * _width + x];
    }

    public void SetValue(int x, int y, int value)
    {
        if (IsOutOfRange(x, y)) return;
        _values[y * _width + x] = value;
    }

    public void SetValueFill(int value)
    {
        for (int y = 0; y < _height; y++)
            for (int x = 0; x < _width; x++)
                SetValue(x, y, value);
    }

    public void SetValueBox(int x1, int y1, int x2, int y2, int value)
    {
        // The box includes x1 and y1 but stops before x2 and y2, so (0, 0, 2, 2) sets four cells;
        // any part outside the grid is skipped by SetValue.
        for (int y = y1; y < y2; y++)
            for (int x = x1; x < x2; x++)
                SetValue(x, y, value);
    }

    public void SetValueTilemap(List<Tilemap> tilemaps)
    {
        for (int x = 0; x < _width; x++)
        {
            for (int y = 0; y < _height; y++)
            {
                for (int type = 0; type < tilemaps.Count(); type++)
                {
                    // Grid row y is read from tilemap row -y, so the rows run downward. When
                    // several tilemaps have a tile in the same cell, the earliest one in the list
                    // sets the value, and cells with no tile keep their old value.
                    if (tilemaps[type].HasTile(new Vector3Int(x, -y, 0)))
                    {
                        SetValue(x, y, type);
                        break;
                    }
                }
            }
        }
    }

    public void MergeEmptyOnly(Layer2D other)
    {
        int[] otherValues = other.Values;
        int[] values = Values;

        // Width * Height 가 다르면 merge 하지 않습니다.
        if (_values.Count() != other.Values.Count()) return;

        for (int idx = 0; idx < values.Length; idx++)
        {
            if (values[idx] == 0)
            {
                // Because the cell is 0, adding the other value is the same as copying it.
                values[idx] += otherValues[idx];
            }
        }
    }

    // other에 있는 값들 중 1인값들만 0으로 만듭니다.
    public void Exclude(Layer2D other)
    {
        int[] otherValues = other.Values;
        int[] values = Values;

        // Width * Height 가 다르면 merge 하지 않습니다.
        if (_values.Count() != other.Values.Count()) return;

        for (int idx = 0; idx < values.Length; idx++)
        {
            // Cells are matched by flat index only, so grids with the same cell count but a
            // different width still combine.
            if (otherValues[idx] == 1)
            {
                values[idx] = 0;
            }
        }
    }
}
