using Game.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// The run's long course: floors gone down by the stairs, the job box, the boss floors, the last floor and
/// the trial ending. A test sets FloorNum or gives items through the game's own members, then plays by keys.
/// </summary>
public class DungeonRunTests
{
    // The job box carried down two floors pays 6+7+8 gold on the result; banked, but not scored.
    [Fact]
    public void TheJobBoxPaysOutOnTheResult()
    {
        using (new Dungeon())
        {
            Dungeon.Unit.GainItem(Item.Create(ItemCategory.UseItem, 30));
            Dungeon.Player.IsCarryingJobBox = true;
            Descend();
            Descend();
            Assert.Equal((3, 2), (Dungeon.Game.FloorNum, Dungeon.Player.JobBoxDeliveryDistance));
            int coins = Dungeon.Unit.Coins;

            Dungeon.GiveUp();
            Assert.Equal((coins + 21).ToString("000"), Dungeon.Text("Canvas/Panel/Status01/TextCoin"));
            Assert.Equal("0", Dungeon.Text("Canvas/Result(Clone)/ScoreText"));
            UnityPlayer.Tap("enter");
            Assert.True(UnityPlayer.RunUntil(() => UnityPlayer.SceneName == "TitleScene", 5f));
            Assert.True(new QuickSave().TryRead("savedata", "TotalCoins", out int total));
            Assert.Equal(coins + 21, total);
        }
    }

    // Floor 10 holds its boss; the stairs of floor 50 end the run when the halo isn't held.
    [Fact]
    public void BossFloorsAndFloorFiftyWithoutTheHalo()
    {
        using (new Dungeon())
        {
            Dungeon.Game.FloorNum = 9;
            Descend();
            Assert.Equal(10, Dungeon.Game.FloorNum);
            Assert.Contains(Dungeon.Enemies.EnemyList, e => e.BaseParameter.Name == "ドラゴン");

            Dungeon.Game.FloorNum = 50;
            Descend();
            Assert.True(Shown("Result"));
            Assert.Contains("てんしのわをとりもどした...?", Dungeon.Text("Canvas/Result(Clone)/ResultText"));
        }
    }

    // With the halo, floor 51 plays its event (the halo is taken) and, resumed, not again; killing
    // じゃしんちゃん clears the game: the clear screen, then the result.
    [Fact]
    public void TheLastFloorEventOnceThenTheLastBossClears()
    {
        using (new Dungeon())
        {
            Dungeon.Game.FloorNum = 50;
            Dungeon.Unit.GainItem(Item.Create(ItemCategory.UseItem, 4));
            Descend();
            Assert.True(Shown("LastFloorEvent"));
            Assert.True(Dungeon.Unit.HasHalo());
            UnityPlayer.Tap("enter");
            Assert.True(UnityPlayer.RunUntil(Dungeon.Ready, 10f));
            Assert.False(Shown("LastFloorEvent"));
            Assert.False(Dungeon.Unit.HasHalo());
            Assert.Contains(Dungeon.Enemies.EnemyList, e => e.BaseParameter.Name == "じゃしんちゃん");

            UnityPlayer.Quit();
            Dungeon.Restart(null);
            Assert.Equal(51, Dungeon.Game.FloorNum);
            Assert.True(Dungeon.Ready());

            Vector3Int start = Dungeon.Corner(out string open, out string _);
            Battler boss = Dungeon.Enemies.Create(13);
            boss.SetGridPosition(start + Dungeon.Step(open));
            boss.HP = 1;
            UnityPlayer.Tap(open);
            Assert.True(UnityPlayer.RunUntil(() => Shown("Clear"), 15f));
            Assert.False(Shown("Result"));
            UnityPlayer.Run(1f);
            UnityPlayer.Tap("enter");
            Assert.True(UnityPlayer.RunUntil(() => Shown("Result"), 5f));
            Assert.False(Shown("Clear"));
            Assert.Contains("じゃしんちゃんをたおし", Dungeon.Text("Canvas/Result(Clone)/ResultText"));
        }
    }

    // Floor 20's stairs lead to floor 21, but with the trial flag set they end the run with the trial text.
    [Fact]
    public void TheTrialEndsAfterFloorTwenty()
    {
        using (new Dungeon())
        {
            Dungeon.Game.FloorNum = 20;
            Descend();
            Assert.Equal(21, Dungeon.Game.FloorNum);

            Dungeon.Game.IsTrialVersion = true;
            Dungeon.Game.FloorNum = 20;
            Descend();
            Assert.True(Shown("Result"));
            Assert.StartsWith("たいけんばんはここまで!\n", Dungeon.Text("Canvas/Result(Clone)/ResultText"));
        }
    }

    /// <summary>Stairs beside the player, taken with "はい"; runs until the next floor, its event or the result.</summary>
    static void Descend()
    {
        Vector3Int start = Dungeon.Corner(out string open, out string _);
        Actor stairs = Dungeon.Objects.Create(GameObjectType.Stairs);
        stairs.SetGridPosition(start + Dungeon.Step(open));
        stairs.gameObject.SetActive(true);
        Dungeon.Act(open);
        UnityPlayer.Run(0.3f);
        UnityPlayer.Tap("enter");
        Assert.True(UnityPlayer.RunUntil(() => Dungeon.Ready() || Shown("LastFloorEvent") || Shown("Result"), 10f));
        UnityPlayer.Run(0.5f);
    }

    static bool Shown(string prefab)
    {
        return GameObject.Find("Canvas/" + prefab + "(Clone)") != null;
    }
}
