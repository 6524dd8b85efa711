using System.Collections.Generic;
using Game.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The dungeon's floor objects: treasure boxes, statues, traps, and the discovered-items record they feed.
/// </summary>
public class DungeonEventTests
{
    /// <summary>A closed box holding the item, on the cell.</summary>
    static TreasureBox Box(Vector3Int cell, Item item)
    {
        TreasureBox box = Dungeon.Objects.CreateTreasureBox();
        box.Item = item;
        box.SetGridPosition(cell);
        return box;
    }

    // "はい" at a box opens it and takes its item; with full slots the box closes again and the turn passes.
    [Fact]
    public void ABoxGivesItsItemUnlessTheSlotsAreFull()
    {
        using (new Dungeon())
        {
            Vector3Int start = Dungeon.Corner(out string open, out string _);
            TreasureBox box = Box(start + Dungeon.Step(open), Item.Create(ItemCategory.UseItem, 2));

            Dungeon.Act(open);
            Assert.Equal("\nポーションのようだ\n\nたからばこをあけますか?", Dungeon.Text("Canvas/ConfirmDialog(Clone)/Panel/Label"));
            Dungeon.Answer(true);
            Assert.True(box.IsOpen);
            Assert.Equal("ポーション", Dungeon.Unit.Inventory[1].BaseParameter.Name);
            Image icon = GameObject.Find("Canvas/Panel/Status03/Item01/ImageItem").GetComponent<Image>();
            Assert.True(icon.gameObject.activeInHierarchy);
            Assert.Equal(Dungeon.Unit.Inventory[1].BaseParameter.Icon, icon.sprite);

            Dungeon.Unit.GainItem(Item.Create(ItemCategory.UseItem, 12));
            Dungeon.Unit.GainItem(Item.Create(ItemCategory.UseItem, 12));
            Dungeon.Objects.RemoveAt(GameObjectType.TreasureBox, box);
            box = Box(start + Dungeon.Step(open), Item.Create(ItemCategory.UseItem, 3));
            int turns = Dungeon.PowerUpTurns();
            Dungeon.Act(open);
            UnityPlayer.Run(0.3f);
            UnityPlayer.Tap("enter");
            Assert.True(UnityPlayer.RunUntil(() => Dungeon.Logs().Contains("アイテムがいっぱいだ!"), 5f));
            Assert.True(UnityPlayer.RunUntil(Dungeon.Ready, 10f));
            Assert.False(box.IsOpen);
            Assert.Equal(turns - 1, Dungeon.PowerUpTurns());
        }
    }

    // Praying at the goddess pays its price in coins, blesses the player and the statue goes.
    [Fact]
    public void PrayingAtAStatuePaysAndBlesses()
    {
        using (new Dungeon())
        {
            Vector3Int start = Dungeon.Corner(out string open, out string _);
            Dungeon.Objects.CreateStatue(1).SetGridPosition(start + Dungeon.Step(open));
            Dungeon.Unit.Coins = 30;

            Dungeon.Act(open);
            Assert.Equal("\nめがみのぞうがある\n\n3Gでシュクフクをうけますか?", Dungeon.Text("Canvas/ConfirmDialog(Clone)/Panel/Label"));
            Dungeon.Answer(true);
            Assert.True(UnityPlayer.RunUntil(() => Dungeon.Text("Canvas/Panel/Status01/TextCoin") == "027", 5f));
            Assert.Equal("StateBlessing", GameObject.Find("Canvas/Panel/Status04/IconPray").GetComponent<Image>().sprite.name);
            Assert.Empty(Dungeon.Objects.Statues);
            Assert.Equal(start, Dungeon.Unit.GridPosition);
        }
    }

    // The warp trap moves the player elsewhere; a hidden spike trap hurts him. Each trap goes once fired.
    [Fact]
    public void TrapsFireTheirSkills()
    {
        using (new Dungeon())
        {
            Vector3Int start = Dungeon.Corner(out string open, out string _);
            Vector3Int cell = start + Dungeon.Step(open);
            Dungeon.Objects.CreateTrap(5).SetGridPosition(cell);

            UnityPlayer.Tap(open);
            Assert.True(UnityPlayer.RunUntil(() => Dungeon.Logs().Contains("ワープのトラップ!!"), 5f));
            Assert.True(UnityPlayer.RunUntil(Dungeon.Ready, 10f));
            Assert.NotEqual(cell, Dungeon.Unit.GridPosition);
            Assert.False(Dungeon.Map.CheckWall(Dungeon.Unit.GridPosition));
            Assert.Empty(Dungeon.Objects.Traps);

            start = Dungeon.Corner(out open, out string _);
            Trap spike = Dungeon.Objects.CreateTrap(1);
            spike.SetGridPosition(start + Dungeon.Step(open));
            Assert.False(spike.IsActive());
            Dungeon.Act(open);
            Assert.Contains("トゲのトラップ!!", Dungeon.Logs());
            Assert.Equal(12, Dungeon.Unit.HP);
            Assert.Empty(Dungeon.Objects.Traps);
        }
    }

    // An item found for the first time is saved as discovered, and the encyclopedia then lists it by name
    // (even with no weapon found yet).
    [Fact]
    public void ANewItemIsRecordedForTheEncyclopedia()
    {
        using (new Dungeon())
        {
            Vector3Int start = Dungeon.Corner(out string open, out string _);
            Dungeon.Objects.CreateDropItem(Item.Create(ItemCategory.UseItem, 12)).SetGridPosition(start + Dungeon.Step(open));

            Dungeon.Act(open);
            Assert.True(new QuickSave().TryRead("savedata", "DiscoveredItem", out Dictionary<int, bool> found));
            Assert.True(found[12]);

            UnityPlayer.Reset();
            EncyclopediaTests.OpenPanel(3);
            EncyclopediaTests.Keys("downArrow", "enter");
            Assert.Contains("おにぎり", EncyclopediaTests.VisibleTexts());
        }
    }
}
