/*
 * Tests AutoTilemap's floor generation by driving it the way the game does. MakeGrid builds a Grid
 * with a wall and a ground Tilemap child. BuildFloor seeds Random, carves the floor and reads it
 * back cell by cell through CheckWall as a string of '#' and '.' rows. CheckFloor then compares
 * that string with both tilemaps, the map's dead-end list and a flood fill. Row r of the string is
 * tile y = -r, because cells are addressed as (x, -row).
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class AutoTilemapTests
{
    // A "Grid" of 16-unit cells with a wall (0) and a ground (1) tilemap, as the main scene has it.
    private static AutoTilemap MakeGrid()
    {
        var grid = new GameObject("Grid");
        grid.AddComponent<Grid>().cellSize = new Vector3(16, 16, 0);
        var tilemaps = new List<Tilemap>();
        foreach (var name in new[] { "Wall", "Ground" })
        {
            var child = new GameObject(name);
            child.transform.SetParent(grid.transform);
            tilemaps.Add(child.AddComponent<Tilemap>());
        }
        var autoTilemap = grid.AddComponent<AutoTilemap>();
        // The list order sets the indices: Wall is tilemap 0 and Ground is tilemap 1, matching the
        // two index fields set below.
        autoTilemap.tilemaps = tilemaps;
        autoTilemap.wallTilemapIndex = 0;
        autoTilemap.groundTilemapIndex = 1;
        return autoTilemap;
    }

    // What GameMain.MakeFloor does with the map; returns the floor as a string of rows ('#' wall, '.' floor).
    private static string BuildFloor(AutoTilemap map, int seed, int width, int height, int expandNum, int offsetPos)
    {
        // The same seed must give the same rows, and the test below compares separate builds made
        // with seed 123.
        Random.InitState(seed);
        map.wallTile = ScriptableObject.CreateInstance<Tile>();
        map.groundTile = ScriptableObject.CreateInstance<Tile>();
        map.AutoMappingExpandWall(width, height);
        for (var i = 0; i < expandNum; ++i)
        {
            // When PlaceTile returns false, this expansion goes to (offsetPos, 1) instead.
            if (!map.PlaceTile(offsetPos, offsetPos, map.groundTilemapIndex))
                map.PlaceTile(offsetPos, 1, map.groundTilemapIndex);
        }
        var rows = "";
        // Every row, the last one included, ends with a newline, so a 31x21 map gives 21 rows of
        // 32 characters, 672 in all.
        for (int r = 0; r < height; r++, rows += "\n")
            for (int x = 0; x < width; x++)
                rows += map.CheckWall(new Vector3Int(x, -r, 0)) ? '#' : '.';
        return rows;
    }

    private static void CheckFloor(AutoTilemap map, string rows)
    {
        // The trailing newline leaves an empty last element, which IsFloor never reads because r
        // stays below map.Height.
        var cells = rows.Split('\n');
        // Cells outside the map count as wall, so cells on the border have no neighbour beyond it.
        bool IsFloor(int x, int r) => r >= 0 && r < map.Height && x >= 0 && x < map.Width && cells[r][x] == '.';

        var floor = new List<Vector2Int>();
        var deadEnds = new List<Vector2Int>();
        for (int r = 0; r < map.Height; r++)
        {
            for (int x = 0; x < map.Width; x++)
            {
                var tile = new Vector3Int(x, -r, 0);
                // Floor cells have ground and no wall; the others carry a wall.
                Assert.Equal(IsFloor(x, r), map.tilemaps[map.groundTilemapIndex].HasTile(tile));
                Assert.Equal(!IsFloor(x, r), map.tilemaps[map.wallTilemapIndex].HasTile(tile));
                if (!IsFloor(x, r))
                    continue;
                floor.Add(new Vector2Int(x, r));
                // A dead end is a floor cell with exactly one floor cell among its four orthogonal
                // neighbours; diagonals are not counted.
                int neighbours = (IsFloor(x + 1, r) ? 1 : 0) + (IsFloor(x - 1, r) ? 1 : 0) + (IsFloor(x, r + 1) ? 1 : 0) + (IsFloor(x, r - 1) ? 1 : 0);
                if (neighbours == 1)
                    deadEnds.Add(new Vector2Int(x, r));
            }
        }
        // For 31x21 the bound is 651 / 4 = 162 in integer division, so at least 163 cells must be
        // floor; the rows are shown if the check fails.
        Assert.True(floor.Count > map.Width * map.Height / 4, rows);
        // The comparison is element by element, so DeadEnd must hold the same (x, row) cells in
        // the same order, row by row and left to right.
        Assert.Equal(deadEnds, map.DeadEnd);

        // One connected floor.
        var reached = new HashSet<Vector2Int> { floor[0] };
        // This is a breadth-first fill from the first floor cell; reached.Add returns false for a
        // cell already seen, so each cell is queued once.
        var open = new Queue<Vector2Int>(reached);
        while (open.Count > 0)
        {
            var c = open.Dequeue();
            foreach (var n in new[] { new Vector2Int(c.x + 1, c.y), new Vector2Int(c.x - 1, c.y), new Vector2Int(c.x, c.y + 1), new Vector2Int(c.x, c.y - 1) })
                if (IsFloor(n.x, n.y) && reached.Add(n))
                    open.Enqueue(n);
        }
        // A floor cell left unreached is cut off from the rest by wall.
        Assert.Equal(floor.Count, reached.Count);
    }

    [Theory]
    [InlineData(31, 21, 12, 1)]
    [InlineData(31, 21, 12, 2)]
    public void AFloorIsOneConnectedMazeInWallWithItsDeadEndsAndTheSameForTheSameSeed(int width, int height, int expandNum, int offsetPos)
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            var map = MakeGrid();
            var first = BuildFloor(map, 123, width, height, expandNum, offsetPos);
            CheckFloor(map, first);
            Assert.Equal((width, height), (map.Width, map.Height));

            var other = BuildFloor(map, 456, width, height, expandNum, offsetPos);
            CheckFloor(map, other);
            Assert.NotEqual(first, other);

            // A resumed run builds without Clear, a new floor after Clear: both give the seed's map.
            Assert.Equal(first, BuildFloor(map, 123, width, height, expandNum, offsetPos));
            // After Clear, the rebuild below must come from the seed alone and not from tiles left
            // over from the earlier build.
            map.Clear();
            Assert.Empty(map.DeadEnd);
            Assert.False(map.CheckWall(new Vector3Int(0, 0, 0)));
            Assert.False(map.tilemaps[map.groundTilemapIndex].HasTile(new Vector3Int(1, -1, 0)));
            Assert.Equal(first, BuildFloor(map, 123, width, height, expandNum, offsetPos));
        }
    }

    [Fact]
    public void MapOutSideIsInTileSpaceWithRowsGoingDown()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            var map = MakeGrid();
            // This is an 11x9 floor, so columns 0 to 10 and tile y from 0 down to -8 lie inside
            // it.
            BuildFloor(map, 1, 11, 9, 3, 1);
            Assert.False(map.CheckMapOutSide(new Vector2Int(0, 0)));
            Assert.False(map.CheckMapOutSide(new Vector2Int(10, -8)));
            // (0, 1) lies above row 0, (11, -1) is right of the last column, and (1, -9) is below
            // the last row.
            Assert.True(map.CheckMapOutSide(new Vector2Int(0, 1)));
            Assert.True(map.CheckMapOutSide(new Vector2Int(11, -1)));
            Assert.True(map.CheckMapOutSide(new Vector2Int(1, -9)));
            // CheckWall also takes a Vector2Int; with seed 1 and offset 1, corner (0, 0) is wall
            // and (1, -1) is floor.
            Assert.True(map.CheckWall(new Vector2Int(0, 0)));
            Assert.False(map.CheckWall(new Vector2Int(1, -1)));
        }
    }
}
