using System.Collections.Generic;
using System.Linq;
using Game.Data;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The dungeon's jobs, played with keys from the menu's SelectButton1. A test arranges the floor through the
/// game's own objects where it needs to (Dungeon.Corner).
/// </summary>
public class DungeonTests
{
    // The menu's first button starts a new run: the opening roll waits for Submit, then floor 01 is played.
    [Fact]
    public void ANewRunOpensWithTheRollThenFloorOne()
    {
        using (new Dungeon(false))
        {
            Assert.Equal("MainScene", UnityPlayer.SceneName);
            Assert.Equal("ぺこらの大冒険 Mini", Dungeon.Text("Canvas/OpeningRoll(Clone)/Text"));
            UnityPlayer.Run(2f);
            Assert.NotEqual(GamePhases.Main, Dungeon.Game.GamePhase);

            Dungeon.PassOpeningRoll();
            Assert.Null(GameObject.Find("Canvas/OpeningRoll(Clone)"));
            Assert.Equal("01", Dungeon.Text("Canvas/Panel/Status01/TextStairs"));
            Assert.Equal("15", Dungeon.Text("Canvas/Panel/Status01/TextHP"));
            Assert.False(Dungeon.Map.CheckWall(Dungeon.Unit.GridPosition));
            Assert.Equal(3, Dungeon.Enemies.EnemyList.Count);
            Assert.All(Dungeon.Enemies.EnemyList, e => Assert.False(Dungeon.Map.CheckWall(e.GridPosition)));
        }
    }

    // A new run hands over the items bought in the shop and deletes the shop's stock record.
    [Fact]
    public void ANewRunGrantsTheBoughtItems()
    {
        using (new Dungeon(true, () =>
            new QuickSave().Write("savedata", "ShopItems", new List<ShopItem> { new ShopItem(new ItemTag(ItemCategory.UseItem, 25)) { Stock = false } })))
        {
            Assert.Equal("ハイポーション", Dungeon.Unit.Inventory[1].BaseParameter.Name);
            Assert.False(new QuickSave().TryRead("savedata", "ShopItems", out List<ShopItem> _));
            Assert.False(new QuickSave().TryRead("savedata", "RestartData", out RestartData _));
        }
    }

    // A move goes one cell; a move into a wall only turns the player, and no turn passes.
    [Fact]
    public void AMoveChangesTheCellButAWallStopsIt()
    {
        using (new Dungeon())
        {
            Vector3Int start = Dungeon.Corner(out string open, out string wall);
            int turns = Dungeon.PowerUpTurns();

            Dungeon.Act(wall);
            Assert.Equal(start, Dungeon.Unit.GridPosition);
            Assert.Equal(turns, Dungeon.PowerUpTurns());

            Dungeon.Act(open);
            Assert.Equal(start + Dungeon.Step(open), Dungeon.Unit.GridPosition);
            Assert.Equal(turns - 1, Dungeon.PowerUpTurns());

            // After that straight step, a diagonal (two keys) past a wall's corner is refused as well.
            var cut = (from x in Enumerable.Range(0, Dungeon.Map.Width) from r in Enumerable.Range(0, Dungeon.Map.Height)
                       let c = new Vector3Int(x, -r, 0) from h in new[] { "leftArrow", "rightArrow" } from v in new[] { "upArrow", "downArrow" }
                       let to = c + Dungeon.Step(h) + Dungeon.Step(v)
                       where Dungeon.Unit.CheckPlacePass(c) && Dungeon.Unit.CheckPlacePass(to) && !Dungeon.Map.CheckMapOutSide((Vector2Int)to)
                           && Dungeon.Map.CheckWall(c + Dungeon.Step(h))
                       select (c, h, v)).First();
            Dungeon.Unit.SetGridPosition(cut.c);
            UnityPlayer.Press(cut.h);
            UnityPlayer.Press(cut.v);
            UnityPlayer.RunFrame();
            UnityPlayer.Release(cut.h);
            UnityPlayer.Release(cut.v);
            Assert.True(UnityPlayer.RunUntil(Dungeon.Ready, 10f));
            Assert.Equal(cut.c, Dungeon.Unit.GridPosition);
        }
    }

    // Moving into an adjacent enemy attacks it.
    [Fact]
    public void BumpingAnEnemyHitsIt()
    {
        using (new Dungeon())
        {
            Vector3Int start = Dungeon.Corner(out string open, out string _);
            Battler slime = Dungeon.Enemies.Create(1);
            slime.SetGridPosition(start + Dungeon.Step(open));

            Dungeon.Act(open);
            Assert.Equal(4 - Dungeon.Unit.ATK(), slime.HP);
            Assert.Equal(start, Dungeon.Unit.GridPosition);
        }
    }

    // Holding the wait key shows the wait frame and passes a turn in place; releasing it hides the frame.
    [Fact]
    public void HoldingWaitPassesATurn()
    {
        using (new Dungeon())
        {
            Vector3Int start = Dungeon.Corner(out string _, out string _);
            int turns = Dungeon.PowerUpTurns();

            UnityPlayer.Press("space");
            UnityPlayer.Run(0.6f);
            Assert.True(GameObject.Find("WaitFrameEffect") != null);
            UnityPlayer.Release("space");
            UnityPlayer.RunFrame();
            Assert.True(UnityPlayer.RunUntil(Dungeon.Ready, 5f));

            Assert.Null(GameObject.Find("WaitFrameEffect"));
            Assert.Equal(start, Dungeon.Unit.GridPosition);
            Assert.Equal(turns - 1, Dungeon.PowerUpTurns());
        }
    }

    // The item key focuses the first held item, then cycles through the held ones; no turn passes.
    [Fact]
    public void TheItemKeySelectsAndCyclesTheSlots()
    {
        using (new Dungeon())
        {
            Dungeon.Corner(out string _, out string _);
            Dungeon.Unit.GainItem(Item.Create(ItemCategory.UseItem, 2));
            Dungeon.Unit.GainItem(Item.Create(ItemCategory.UseItem, 12));
            int turns = Dungeon.PowerUpTurns();

            foreach (string slot in new[] { "Item01", "Item02", "Item01" })
            {
                Dungeon.Act("tab");
                Assert.Equal("Canvas/Panel/Status03/" + slot, Dungeon.Selected());
            }
            Assert.Equal(turns, Dungeon.PowerUpTurns());
        }
    }

    // A potion is used from its slot (HP up, slot emptied); a Special item can't be thrown away.
    [Fact]
    public void APotionIsUsedButASpecialItemStays()
    {
        using (new Dungeon())
        {
            Dungeon.Corner(out string _, out string _);
            Dungeon.Unit.GainItem(Item.Create(ItemCategory.UseItem, 2));
            Dungeon.Unit.HP = 5;
            Dungeon.Act("tab");
            Dungeon.Act("e");
            Dungeon.Answer(true);
            Assert.Equal(15, Dungeon.Unit.HP);
            Assert.Null(Dungeon.Unit.Inventory[1]);

            Dungeon.Unit.GainItem(Item.Create(ItemCategory.UseItem, 30));
            int turns = Dungeon.PowerUpTurns();
            Dungeon.Act("tab");
            Dungeon.Act("e");
            Assert.Equal("\u3000すてる", Dungeon.Text("Canvas/ConfirmDialog(Clone)/Panel/Button1/Text"));
            Dungeon.Answer(true);
            Assert.Contains("すてられない", Dungeon.Logs());
            Assert.Equal("おとどけもの", Dungeon.Unit.Inventory[1].BaseParameter.Name);
            Assert.Equal(turns, Dungeon.PowerUpTurns());
        }
    }

    // Stepping onto an item picks it up.
    [Fact]
    public void SteppingOntoAnItemPicksItUp()
    {
        using (new Dungeon())
        {
            Vector3Int start = Dungeon.Corner(out string open, out string _);
            Dungeon.Objects.CreateDropItem(Item.Create(ItemCategory.UseItem, 2)).SetGridPosition(start + Dungeon.Step(open));

            Dungeon.Act(open);
            Assert.Equal("ポーション", Dungeon.Unit.Inventory[1].BaseParameter.Name);
            Assert.Empty(Dungeon.Objects.DropItems);
            Assert.Contains("ポーションをてにいれた!", Dungeon.Logs());
        }
    }

    // The switch reveals the stairs; "いいえ" stays, going down them ("はい") builds floor 02.
    [Fact]
    public void TheSwitchRevealsTheStairsToFloorTwo()
    {
        using (new Dungeon())
        {
            Vector3Int start = Dungeon.Corner(out string open, out string _);
            Actor stairs = Dungeon.Objects.Create(GameObjectType.Stairs);
            stairs.SetGridPosition(start);
            Dungeon.Objects.Create(GameObjectType.Switch).SetGridPosition(start + Dungeon.Step(open));
            Assert.False(stairs.IsActive());

            Dungeon.Act(open);
            Assert.True(stairs.IsActive());
            Dungeon.Act(Dungeon.Back(open));
            Assert.Equal("\n\nかいだんをおりますか?", Dungeon.Text("Canvas/ConfirmDialog(Clone)/Panel/Label"));
            Dungeon.Answer(false);
            Assert.Equal((1, start), (Dungeon.Game.FloorNum, Dungeon.Unit.GridPosition));
            Dungeon.Act(open);
            Dungeon.Act(Dungeon.Back(open));
            Dungeon.Answer(true);

            Assert.Equal(2, Dungeon.Game.FloorNum);
            Assert.Equal("02", Dungeon.Text("Canvas/Panel/Status01/TextStairs"));
            Assert.Equal(3, Dungeon.Enemies.EnemyList.Count);
            Assert.False(Dungeon.Map.CheckWall(Dungeon.Unit.GridPosition));
        }
    }

    // After the player's turn, an enemy beside him attacks.
    [Fact]
    public void EnemiesActAfterThePlayersTurn()
    {
        using (new Dungeon())
        {
            Vector3Int start = Dungeon.Corner(out string open, out string _);
            Dungeon.Enemies.Create(1).SetGridPosition(start + Dungeon.Step(open));

            Dungeon.Wait();
            Assert.Equal(14, Dungeon.Unit.HP);
        }
    }

    // Giving up ends the run on the result screen.
    [Fact]
    public void GivingUpShowsTheResult()
    {
        using (new Dungeon())
        {
            Dungeon.Act("q");
            Assert.Equal("\n\nギブアップしますか?", Dungeon.Text("Canvas/ConfirmDialog(Clone)/Panel/Label"));
            Dungeon.Answer(true);
            Assert.True(UnityPlayer.RunUntil(() => GameObject.Find("Canvas/Result(Clone)") != null, 5f));
            Assert.Contains("ぺこらは1Fで\n\nあきらめた...", Dungeon.Text("Canvas/Result(Clone)/ResultText"));
        }
    }

    // Submit on the result banks the held coins, raises the best score and ends at the title.
    [Fact]
    public void TheResultBanksCoinsAndBestScore()
    {
        using (new Dungeon(true, () =>
        {
            new QuickSave().Write("savedata", "TotalCoins", 5);
            new QuickSave().Write("savedata", "BestScore", 3);
        }))
        {
            Dungeon.Unit.Coins = 12;
            Dungeon.Player.EarnedCoins = 7;
            Dungeon.GiveUp();
            Assert.Equal("7", Dungeon.Text("Canvas/Result(Clone)/ScoreText"));
            UnityPlayer.Tap("enter");
            Assert.True(UnityPlayer.RunUntil(() => UnityPlayer.SceneName == "TitleScene", 5f));

            QuickSave save = new QuickSave();
            Assert.True(save.TryRead("savedata", "TotalCoins", out int coins));
            Assert.Equal(17, coins);
            Assert.True(save.TryRead("savedata", "BestScore", out int best));
            Assert.Equal(7, best);
            Assert.False(save.TryRead("savedata", "RestartData", out RestartData _));
        }
    }

    // Quitting mid-run saves the run; the menu then offers つづきから, which rebuilds the same floor
    // with the player where he was.
    [Fact]
    public void AQuitRunIsContinuedWhereItWas()
    {
        using (new Dungeon())
        {
            Dungeon.Corner(out string _, out string _, true);
            Dungeon.Wait();
            Vector3Int cell = Dungeon.Unit.GridPosition;
            string walls = Dungeon.Walls();
            Vector3Int[] enemies = Dungeon.Enemies.EnemyList.Select(e => e.GridPosition).ToArray();
            UnityPlayer.Quit();
            Assert.True(new QuickSave().TryRead("savedata", "RestartData", out RestartData saved));
            Assert.Equal(1, saved.floorNum);

            Dungeon.Restart(() =>
            {
                Assert.Equal("つづきから", Dungeon.Text(Dungeon.Selected() + "/Text"));
            });
            Assert.Equal(walls, Dungeon.Walls());
            Assert.Equal(cell, Dungeon.Unit.GridPosition);
            Assert.Equal(enemies, Dungeon.Enemies.EnemyList.Select(e => e.GridPosition).ToArray());
            Assert.Equal("01", Dungeon.Text("Canvas/Panel/Status01/TextStairs"));
        }
    }
}

/// <summary>
/// A run for one test: a fresh world and data folder, the menu's SelectButton1 and (unless asked not to) the
/// opening roll passed, so the player may act.
/// </summary>
public sealed class Dungeon : System.IDisposable
{
    private readonly TempDataPath _path;

    public Dungeon(bool play = true, System.Action save = null)
    {
        _path = new TempDataPath();
        save?.Invoke();
        Restart(null);
        if (play)
            PassOpeningRoll();
    }

    public void Dispose()
    {
        Assert.Empty(UnityPlayer.Errors);
        UnityPlayer.Reset();
        _path.Dispose();
    }

    public static GameMain Game => GameObject.Find("GameMain").GetComponent<GameMain>();
    public static Player Player => GameObject.Find("Player").GetComponent<Player>();
    public static PlayCharacter Unit => Player.Unit;
    public static EnemyManager Enemies => GameObject.Find("EnemyManager").GetComponent<EnemyManager>();
    public static GameObjectManager Objects => GameObject.Find("GameObjectManager").GetComponent<GameObjectManager>();
    public static AutoTilemap Map => GameObject.Find("Grid").GetComponent<AutoTilemap>();

    /// <summary>From the menu (a fresh start of the program) Submit on SelectButton1 into MainScene.</summary>
    public static void Restart(System.Action onMenu)
    {
        UnityPlayer.Reset();
        Host.Program.Boot("SelectScene");
        Assert.True(UnityPlayer.RunUntil(() => Selected()?.EndsWith("SelectButton1") == true, 5f));
        UnityPlayer.Run(0.5f);
        onMenu?.Invoke();
        UnityPlayer.Tap("enter");
        Assert.True(UnityPlayer.RunUntil(() => UnityPlayer.SceneName == "MainScene" && (Ready() || GameObject.Find("Canvas/OpeningRoll(Clone)") != null), 10f));
    }

    public static void PassOpeningRoll()
    {
        UnityPlayer.Run(0.5f);
        UnityPlayer.Tap("enter");
        Assert.True(UnityPlayer.RunUntil(Ready, 10f));
    }

    /// <summary>The player may act: the turn waits for his input.</summary>
    public static bool Ready()
    {
        GameObject game = GameObject.Find("GameMain");
        return game != null && game.GetComponent<GameMain>().GamePhase == GamePhases.Main
            && Player.CommandState == Player.CommandStates.Accept && Unit.CommandState == Actor.CommandStates.Accept;
    }

    /// <summary>A key tapped, then the game run until the player may act again.</summary>
    public static void Act(string key)
    {
        UnityPlayer.Tap(key);
        Assert.True(UnityPlayer.RunUntil(() => Ready() || Selected()?.EndsWith("Button1") == true, 10f));
    }

    /// <summary>Answers the open dialog: "Button1" (yes) or "Button2".</summary>
    public static void Answer(bool yes)
    {
        UnityPlayer.Run(0.3f);
        if (!yes)
            UnityPlayer.Tap("rightArrow");
        UnityPlayer.Tap("enter");
        UnityPlayer.RunUntil(() => Ready() || GameObject.Find("Canvas/Result(Clone)") != null, 10f);
    }

    /// <summary>Gives up ("q", "はい") and runs until the result has shown.</summary>
    public static void GiveUp()
    {
        Act("q");
        Answer(true);
        Assert.True(UnityPlayer.RunUntil(() => GameObject.Find("Canvas/Result(Clone)") != null, 5f));
        UnityPlayer.Run(1f);
    }

    static readonly string[] Keys = { "upArrow", "downArrow", "leftArrow", "rightArrow" };

    /// <summary>
    /// The player in a free dead end with a power-up (on a floor emptied of all else unless keep): returns his
    /// cell, the key toward the open cell and a key toward a wall.
    /// </summary>
    public static Vector3Int Corner(out string open, out string wall, bool keep = false)
    {
        if (!keep)
        {
            Enemies.Clear();
            Objects.AllClear();
        }
        Vector3Int cell = Map.DeadEnd.Select(d => new Vector3Int(d.x, -d.y, 0)).First(c => Unit.CheckPlacePass(c));
        Unit.SetGridPosition(cell);
        Unit.AddState(Battler.GetPowerUpStateID());
        open = Keys.First(k => !Map.CheckWall(cell + Step(k)));
        wall = Keys.First(k => Map.CheckWall(cell + Step(k)));
        UnityPlayer.RunFrame();
        return cell;
    }

    /// <summary>The wait key held until the wait turn is taken, then released.</summary>
    public static void Wait()
    {
        UnityPlayer.Press("space");
        UnityPlayer.Run(0.6f);
        UnityPlayer.Release("space");
        UnityPlayer.RunFrame();
        Assert.True(UnityPlayer.RunUntil(Ready, 10f));
    }

    /// <summary>The battle-log lines on screen.</summary>
    public static List<string> Logs()
    {
        return UnityPlayer.SceneObjects.Where(o => o.name == "BattleLog(Clone)").Select(o => o.transform.Find("Text").GetComponent<TMP_Text>().text).ToList();
    }

    public static Vector3Int Step(string key)
    {
        switch (key)
        {
            case "upArrow": return new Vector3Int(0, 1, 0);
            case "downArrow": return new Vector3Int(0, -1, 0);
            case "leftArrow": return new Vector3Int(-1, 0, 0);
            default: return new Vector3Int(1, 0, 0);
        }
    }

    public static string Back(string key)
    {
        return Keys.First(k => Step(k) + Step(key) == Vector3Int.zero);
    }

    public static int PowerUpTurns()
    {
        return Unit.States[Battler.GetPowerUpStateID()].Turn;
    }

    public static string Text(string path)
    {
        GameObject obj = GameObject.Find(path);
        return obj != null ? obj.GetComponent<TMP_Text>().text : null;
    }

    public static string Selected()
    {
        GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        return selected != null ? Host.Screen.PathOf(selected.transform) : null;
    }

    /// <summary>The floor's walls as rows of '#' and '.'.</summary>
    public static string Walls()
    {
        return string.Join("\n", Enumerable.Range(0, Map.Height).Select(r =>
            new string(Enumerable.Range(0, Map.Width).Select(x => Map.CheckWall(new Vector3Int(x, -r, 0)) ? '#' : '.').ToArray())));
    }
}
