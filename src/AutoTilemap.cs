using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Builds the dungeon map on the wall and ground tilemaps of the "Grid": the map is filled with
/// wall, then one-cell corridors are dug out of it two cells a step (穴掘り法).
/// Map rows run downward, so row r of the map is tile y = -r.
/// </summary>
public class AutoTilemap : MonoBehaviour
{
    // 壁と床のタイルマップ（同じGridに置く）
    public List<Tilemap> tilemaps;
    public int wallTilemapIndex;
    public int groundTilemapIndex = 1;

    // 次に生成するフロアのタイル
    public TileBase wallTile;
    public TileBase groundTile;

    // マップのサイズ
    [SerializeField] private int width;
    [SerializeField] private int height;
    public int Width { get { return width; } }
    public int Height { get { return height; } }

    // 行き止まり（行は正の値）
    private List<Vector2Int> _deadEnd = new List<Vector2Int>();
    public List<Vector2Int> DeadEnd { get { return _deadEnd; } }

    // 各セルに置いたタイルマップの番号
    private Layer2D _map = new Layer2D();

    private static readonly Vector2Int[] Directions =
        { new Vector2Int(0, -1), new Vector2Int(0, 1), new Vector2Int(-1, 0), new Vector2Int(1, 0) };

    /// <summary>
    /// 指定サイズのマップを壁で埋める
    /// </summary>
    public void AutoMappingExpandWall(int width, int height)
    {
        // A fresh map every time, so a resumed floor does not depend on what was drawn before.
        Clear();
        this.width = width;
        this.height = height;
        _map.Create(width, height);
        _map.SetValueFill(wallTilemapIndex);

        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                tilemaps[wallTilemapIndex].SetTile(new Vector3Int(x, -y, 0), wallTile);
    }

    /// <summary>
    /// 穴を掘って床を広げる
    /// (x, y) から、そこから掘れない時は掘れる既存の床から、2マスずつ掘り進む
    /// </summary>
    /// <returns>掘れたらtrue</returns>
    public bool PlaceTile(int x, int y, int tilemapIndex)
    {
        var start = new Vector2Int(x, y);
        if (!CanStart(start))
        {
            // Restart from a random dug cell on the same lattice (same parity as x and y).
            var starts = new List<Vector2Int>();
            for (int r = y % 2; r < height; r += 2)
                for (int c = x % 2; c < width; c += 2)
                    if (IsFloor(c, r) && DigDirections(new Vector2Int(c, r)).Count > 0)
                        starts.Add(new Vector2Int(c, r));

            if (starts.Count == 0)
                return false;
            start = starts[Random.Range(0, starts.Count)];
        }

        Dig(start, start, tilemapIndex);
        var pos = start;
        while (true)
        {
            var directions = DigDirections(pos);
            if (directions.Count == 0)
                break;
            var next = pos + directions[Random.Range(0, directions.Count)] * 2;
            Dig(pos, next, tilemapIndex);
            pos = next;
        }

        UpdateFloor(tilemapIndex);
        return true;
    }

    /// <summary>
    /// 壁があるか（タイル座標）
    /// </summary>
    public bool CheckWall(Vector3Int pos)
    {
        return tilemaps[wallTilemapIndex].HasTile(pos);
    }

    public bool CheckWall(Vector2Int pos)
    {
        return CheckWall((Vector3Int)pos);
    }

    /// <summary>
    /// マップの外か（タイル座標）
    /// </summary>
    public bool CheckMapOutSide(Vector2Int pos)
    {
        return 0 > pos.x || pos.x >= width || 0 < pos.y || pos.y <= -height;
    }

    /// <summary>
    /// タイルと行き止まりを全て消す
    /// </summary>
    public void Clear()
    {
        foreach (var tilemap in tilemaps)
            tilemap.ClearAllTiles();
        _deadEnd.Clear();
        _map = new Layer2D();
    }

    // 掘り始められるか: 掘った床なら先に掘れる壁があること、壁なら外周の内側で床につながること
    private bool CanStart(Vector2Int pos)
    {
        if (IsFloor(pos.x, pos.y))
            return DigDirections(pos).Count > 0;
        if (!IsInside(pos))
            return false;

        bool hasFloor = false;
        foreach (var value in _map.Values)
            hasFloor |= value != wallTilemapIndex;
        if (!hasFloor)
            return true;
        foreach (var direction in Directions)
            if (IsFloor(pos.x + direction.x, pos.y + direction.y))
                return true;
        return false;
    }

    // 2マス先が外周の内側の壁である方向
    private List<Vector2Int> DigDirections(Vector2Int pos)
    {
        var directions = new List<Vector2Int>();
        foreach (var direction in Directions)
        {
            var next = pos + direction * 2;
            if (IsInside(next) && !IsFloor(next.x, next.y))
                directions.Add(direction);
        }
        return directions;
    }

    // from から to までを掘る（間の壁も含む）
    private void Dig(Vector2Int from, Vector2Int to, int tilemapIndex)
    {
        _map.SetValueBox(Mathf.Min(from.x, to.x), Mathf.Min(from.y, to.y),
            Mathf.Max(from.x, to.x) + 1, Mathf.Max(from.y, to.y) + 1, tilemapIndex);
    }

    // 床のタイルを置き直し、行き止まりを更新する
    private void UpdateFloor(int tilemapIndex)
    {
        _deadEnd.Clear();
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                if (!IsFloor(x, y))
                    continue;
                var pos = new Vector3Int(x, -y, 0);
                tilemaps[wallTilemapIndex].SetTile(pos, null);
                tilemaps[tilemapIndex].SetTile(pos, groundTile);

                int count = 0;
                foreach (var direction in Directions)
                    if (IsFloor(x + direction.x, y + direction.y))
                        count++;
                if (count == 1)
                    _deadEnd.Add(new Vector2Int(x, y));
            }
        }
    }

    // 外周の1マスを除いた内側か
    private bool IsInside(Vector2Int pos)
    {
        return 0 < pos.x && pos.x < width - 1 && 0 < pos.y && pos.y < height - 1;
    }

    private bool IsFloor(int x, int y)
    {
        int value = _map.GetValue(x, y);
        return value >= 0 && value != wallTilemapIndex;
    }
}
