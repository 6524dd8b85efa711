using System.Collections.Generic;
using System.Linq;
using Game.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// The dungeon's battle jobs (bullets, states and passives, kills, death and the continue), played with keys
/// on a floor arranged through the game's own objects.
/// </summary>
public class DungeonBattleTests
{
    // D15: a まほうつかい three cells away shoots まほうだん; the bullet flies cell by cell, hits the player and is gone.
    [Fact]
    public void AMagesBulletFliesAndHits()
    {
        using (new Dungeon())
        {
            Vector3Int start = Line(3, out string toward);
            Dungeon.Enemies.Create(3).SetGridPosition(start + 3 * Dungeon.Step(toward));
            BulletManager bullets = GameObject.Find("BulletManager").GetComponent<BulletManager>();
            HashSet<Vector3Int> seen = new HashSet<Vector3Int>();

            UnityPlayer.Press("space");
            UnityPlayer.Run(0.6f);
            UnityPlayer.Release("space");
            for (int i = 0; i < 600 && (i < 2 || !Dungeon.Ready()); i++)
            {
                UnityPlayer.RunFrame();
                foreach (Bullet bullet in bullets.Bullets.Where(b => b != null && !b.IsDead))
                    seen.Add(bullet.GridPosition);
            }

            Assert.True(Dungeon.Ready());
            Assert.Contains(start + Dungeon.Step(toward), seen);
            Assert.True(Dungeon.Unit.HP < 15);
            Assert.Empty(bullets.Bullets);
            Assert.Empty(Object.FindObjectsByType<Bullet>(FindObjectsSortMode.None));
        }
    }

    static readonly string[] Keys = { "upArrow", "downArrow", "leftArrow", "rightArrow" };

    /// <summary>
    /// The player (with a power-up, the floor emptied) on a free cell with n free cells in a row beyond it: returns
    /// his cell and the key toward the row.
    /// </summary>
    static Vector3Int Line(int n, out string toward)
    {
        Dungeon.Corner(out string _, out string _);
        foreach (Vector3Int cell in Cells())
            foreach (string key in Keys)
                if (Enumerable.Range(0, n + 1).All(i => Dungeon.Unit.CheckPlacePass(cell + i * Dungeon.Step(key))))
                {
                    Dungeon.Unit.SetGridPosition(cell);
                    toward = key;
                    UnityPlayer.RunFrame();
                    return cell;
                }
        throw new System.InvalidOperationException("no line");
    }

    static IEnumerable<Vector3Int> Cells()
    {
        for (int y = 0; y < Dungeon.Map.Height; y++)
            for (int x = 0; x < Dungeon.Map.Width; x++)
                yield return new Vector3Int(x, -y, 0);
    }
}
