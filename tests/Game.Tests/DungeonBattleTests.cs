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
    // A まほうつかい three cells away shoots まほうだん; the bullet flies cell by cell, hits the player and is gone.
    [Fact]
    public void AMagesBulletFliesAndHits()
    {
        using (new Dungeon())
        {
            Vector3Int start = Line(3, out string toward);
            Dungeon.Enemies.Create(3).SetGridPosition(Ahead(start, toward, 3));
            BulletManager bullets = GameObject.Find("BulletManager").GetComponent<BulletManager>();
            HashSet<int> seen = new HashSet<int>();

            UnityPlayer.Press("space");
            for (int i = 0; i < 600 && (i < 40 || !Dungeon.Ready()); i++)
            {
                if (i == 36)
                    UnityPlayer.Release("space");
                UnityPlayer.RunFrame();
                seen.UnionWith(new[] { 1, 2 }.Where(n => Glyph(Ahead(start, toward, n)) == '*'));
            }

            Assert.True(Dungeon.Ready());
            Assert.Equal(new[] { 1, 2 }, seen.OrderBy(n => n));
            Assert.Equal(13, Dungeon.Unit.HP);
            Assert.Empty(bullets.Bullets);
            Assert.DoesNotContain(UnityPlayer.SceneObjects, o => o.GetComponent<Bullet>() != null);
        }
    }

    // The power-up (Action-timed) ticks down at each turn's end and ends with its icon; its BasePowerUp passive
    // hits 2 harder than the same bump without it.
    [Fact]
    public void APowerUpTicksDownAndItsPassiveAddsDamage()
    {
        using (new Dungeon())
        {
            Vector3Int start = Dungeon.Corner(out string open, out string _);
            Battler golem = Dungeon.Enemies.Create(6);
            golem.SetGridPosition(start + Dungeon.Step(open));
            GameObject icon = GameObject.Find("Canvas/Panel/Status04/IconPowerUp");
            Dungeon.Unit.States[Battler.GetPowerUpStateID()].Turn = 2;

            Dungeon.Wait();
            Assert.Equal(1, Dungeon.PowerUpTurns());
            Assert.True(icon.activeSelf);
            string power = Dungeon.Text("Canvas/Panel/Status02/TextPower");
            Dungeon.Act(open);
            int strong = 14 - golem.HP;
            Assert.False(Dungeon.Unit.States[Battler.GetPowerUpStateID()].IsValid);
            Assert.False(icon.activeSelf);
            Dungeon.Act(open);

            Assert.Equal(strong - 2, 14 - strong - golem.HP);
            Assert.Equal(int.Parse(power) - 2, int.Parse(Dungeon.Text("Canvas/Panel/Status02/TextPower")));
        }
    }

    // Killing a 1-HP スライム and a 1-HP まほうつかい pays their coins, raises MaxHP and ATK as their ExpTypes say,
    // logs it, and the まほうつかい's 100% drop lies on its cell.
    [Fact]
    public void KillsPayCoinsGrowthAndADrop()
    {
        using (new Dungeon())
        {
            Vector3Int start = Dungeon.Corner(out string open, out string _);
            int atk = Dungeon.Unit.AttackPower;
            foreach (int id in new[] { 1, 3 })
            {
                Battler enemy = Dungeon.Enemies.Create(id);
                enemy.SetGridPosition(start + Dungeon.Step(open));
                enemy.HP = 1;
                Dungeon.Act(open);
            }

            Assert.True(UnityPlayer.RunUntil(() => Dungeon.Text("Canvas/Panel/Status01/TextCoin") == "004", 5f));
            Assert.Equal((4, 4), (Dungeon.Unit.Coins, Dungeon.Player.EarnedCoins));
            Assert.Equal(("16", atk + 1), (Dungeon.Text("Canvas/Panel/Status01/TextMaxHP"), Dungeon.Unit.AttackPower));
            Assert.Contains("スライムをたおした!", Dungeon.Logs());
            Assert.Contains("さいだいHPがあがった!", Dungeon.Logs());
            Assert.Contains("ATKがあがった!", Dungeon.Logs());
            Assert.Empty(Dungeon.Enemies.EnemyList);
            Assert.Equal("ほのおのまきもの", Assert.Single(Dungeon.Objects.DropItems).Item.BaseParameter.Name);
            Assert.Equal('!', Glyph(start + Dungeon.Step(open)));

            // A drop's search area is every floor cell within the range, walls walked through.
            MapSearcher searcher = new MapSearcher();
            searcher.BulidPlaceableAroundArea(ActorType.DropItem, (Vector2Int)start, 0, 3);
            var diamond = from x in Enumerable.Range(0, Dungeon.Map.Width) from r in Enumerable.Range(0, Dungeon.Map.Height)
                          let c = new Vector2Int(x, -r) where System.Math.Abs(c.x - start.x) + System.Math.Abs(c.y - start.y) <= 3
                              && !Dungeon.Map.CheckWall(c) select c;
            Assert.Equal(diamond.OrderBy(c => c.x).ThenBy(c => c.y), searcher.TargetArea.OrderBy(c => c.x).ThenBy(c => c.y));
        }
    }

    // An enemy killed in a run is kept as met; after giving up and the result, the encyclopedia's enemy tab
    // lists it by name and one never met as "？？？".
    [Fact]
    public void AKilledEnemyIsListedInTheEncyclopedia()
    {
        using (new Dungeon())
        {
            Vector3Int start = Dungeon.Corner(out string open, out string _);
            Battler slime = Dungeon.Enemies.Create(1);
            slime.SetGridPosition(start + Dungeon.Step(open));
            slime.HP = 1;
            Dungeon.Act(open);
            Dungeon.GiveUp();
            UnityPlayer.Tap("enter");
            Assert.True(UnityPlayer.RunUntil(() => UnityPlayer.SceneName == "TitleScene", 5f));

            UnityPlayer.Reset();
            EncyclopediaTests.OpenPanel(3);
            EncyclopediaTests.Keys("downArrow", "downArrow", "enter");
            List<string> texts = EncyclopediaTests.VisibleTexts();
            Assert.Contains("スライム", texts);
            Assert.DoesNotContain("ドラゴン", texts);
            Assert.Contains("？？？", texts);
        }
    }

    // Dying offers the continue, asked with はい/いいえ; "はい" brings a support character with an item, then floor 01
    // again with full HP and half the coins. A second death offers nothing and ends the run on the result screen.
    [Fact]
    public void ContinuingOnceBringsHelpAndTheSameFloor()
    {
        using (new Dungeon())
        {
            Dungeon.Unit.Coins = 10;
            Die();
            Assert.Equal("5", Dungeon.Text(Dialog + "/Panel/TextTime"));
            Assert.Equal("\n\nコンティニューしますか?", Dungeon.Text(Dialog + "/Panel/Label"));
            Assert.Equal(("はい", " いいえ"), (Dungeon.Text(Dialog + "/Panel/Button1/Text"), Dungeon.Text(Dialog + "/Panel/Button2/Text")));
            UnityPlayer.Tap("enter");
            Assert.True(UnityPlayer.RunUntil(() => Host.MapView.Draw()?.Contains('A') == true, 10f));
            Assert.True(UnityPlayer.RunUntil(Dungeon.Ready, 10f));

            Assert.Equal((1, "01"), (Dungeon.Game.FloorNum, Dungeon.Text("Canvas/Panel/Status01/TextStairs")));
            Assert.Equal(Dungeon.Unit.MaxHP, Dungeon.Unit.HP);
            Assert.Equal((5, 0), (Dungeon.Unit.Coins, Dungeon.Player.ContinueCount));
            Assert.Contains(Dungeon.Unit.Inventory, item => item != null);

            Die();
            Assert.Null(GameObject.Find(Dialog));
            Assert.Contains("ゴーレムにやられた", Dungeon.Text("Canvas/Result(Clone)/ResultText"));
        }
    }

    // The continue counts down from 5 s; at 0 the selected "いいえ" is the answer and the run ends.
    [Fact]
    public void DecliningTheContinueEndsTheRun()
    {
        using (new Dungeon())
        {
            Die();
            // The dialog selects "はい" again when its open animation ends.
            UnityPlayer.Run(0.3f);
            UnityPlayer.Tap("rightArrow");
            Assert.Equal(Dialog + "/Panel/Button2", Dungeon.Selected());
            UnityPlayer.Run(4.5f);
            Assert.Equal("1", Dungeon.Text(Dialog + "/Panel/TextTime"));
            Assert.True(UnityPlayer.RunUntil(() => GameObject.Find("Canvas/Result(Clone)") != null, 5f));
            Assert.Contains("ぺこらは1Fで", Dungeon.Text("Canvas/Result(Clone)/ResultText"));
        }
    }

    // A timed window opened again (the continue's ConfirmDialogTL, a TimeLimitSelectButton) counts down from 5 again.
    [Fact]
    public void ATimedWindowOpenedAgainCountsFromFive()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            Host.Program.Boot("SelectScene");
            Assert.True(Menus.WaitForPanel<GameSelect>());
            GameObject prefab = (GameObject)Host.Build.Get(WindowManager.Instance, "prefabConfirmTL");
            ConfirmDialogTL confirm = Object.Instantiate(prefab, GameObject.Find("Canvas").transform).GetComponent<ConfirmDialogTL>();
            GameObject obj = new GameObject("TimeLimit", typeof(Animator));
            obj.GetComponent<Animator>().runtimeAnimatorController = prefab.GetComponent<Animator>().runtimeAnimatorController;
            TMPro.TMP_Text text = Host.Build.Text("TextTime", obj.transform);
            TimeLimitSelectButton timeLimit = obj.AddComponent<TimeLimitSelectButton>();

            foreach (var (open, window, time) in new (System.Action, GameObject, TMPro.TMP_Text)[] { (confirm.Open, confirm.gameObject, confirm.TextTime), (timeLimit.Open, obj, text) })
            {
                open();
                UnityPlayer.Run(7f);
                Assert.False(window.activeSelf);
                open();
                UnityPlayer.Run(1.3f);
                Assert.Equal("4", time.text);
                Assert.True(window.activeSelf);
            }
            Assert.Empty(UnityPlayer.Errors);
        }
    }

    const string Dialog = "Canvas/ConfirmDialogTL(Clone)";

    /// <summary>The player at 1 HP beside a ゴーレム waits a turn; the game runs until the continue or the result shows.</summary>
    static void Die()
    {
        Vector3Int start = Dungeon.Corner(out string open, out string _);
        Dungeon.Enemies.Create(6).SetGridPosition(start + Dungeon.Step(open));
        Dungeon.Unit.HP = 1;
        UnityPlayer.Press("space");
        UnityPlayer.Run(0.6f);
        UnityPlayer.Release("space");
        Assert.True(UnityPlayer.RunUntil(() => Dungeon.Selected() == Dialog + "/Panel/Button1" || GameObject.Find("Canvas/Result(Clone)") != null, 15f));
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
                if (Enumerable.Range(0, n + 1).All(i => !Dungeon.Map.CheckWall(Ahead(cell, key, i))))
                {
                    Dungeon.Unit.SetGridPosition(cell);
                    toward = key;
                    UnityPlayer.RunFrame();
                    return cell;
                }
        throw new System.InvalidOperationException("no line");
    }

    static Vector3Int Ahead(Vector3Int cell, string key, int n)
    {
        Vector3Int step = Dungeon.Step(key);
        return cell + new Vector3Int(step.x * n, step.y * n, 0);
    }

    /// <summary>What the text screen's map shows on a cell.</summary>
    static char Glyph(Vector3Int cell)
    {
        return Host.MapView.Draw().Split('\n')[-cell.y][cell.x];
    }

    static IEnumerable<Vector3Int> Cells()
    {
        for (int y = 0; y < Dungeon.Map.Height; y++)
            for (int x = 0; x < Dungeon.Map.Width; x++)
                yield return new Vector3Int(x, -y, 0);
    }
}
