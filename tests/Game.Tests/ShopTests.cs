/*
 * Opens the shop from the select menu with coins and offers saved through QuickSave, then checks
 * what the shop shows and what it saves back. Buying goes through a confirm dialog whose first
 * button buys. Trying to pay more than the coins held opens an alert instead. A sold slot shows no
 * price and takes no Submit. SavedCoins and SavedItems read the store afresh after each step, so
 * the checks see what the shop wrote, not only what it displays.
 */
using System.Collections.Generic;
using Game.Data;
using UnityEngine;
using Xunit;

public class ShopTests
{
    const string Shop = "Canvas/GameShopping(Clone)/";

    /// <summary>
    /// Price text of a shop slot; slots are numbered from 1.
    /// </summary>
    static string Price(int slot) => Menus.Text(Shop + "ShopItemGroup/ShopItem" + slot + "/Price");

    static int SavedCoins()
    {
        // A missing key leaves coins at 0, and SavedItems returns null the same way.
        new QuickSave().TryRead("savedata", "TotalCoins", out int coins);
        return coins;
    }

    static List<ShopItem> SavedItems()
    {
        new QuickSave().TryRead("savedata", "ShopItems", out List<ShopItem> items);
        return items;
    }

    // The saved coins (at most 999) and the three default offers, which the first visit saves.
    [Fact]
    public void TheCoinsAndThreeOffersAreShown()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            new QuickSave().Write("savedata", "TotalCoins", 1200);
            Menus.Open<GameShopping>(1);
            Assert.Equal("999", Menus.Text(Shop + "TotalCoins"));
            Assert.Equal(("20", "50", "30"), (Price(1), Price(2), Price(3)));
            Assert.Equal("ShopItem1", Menus.Selected);
            Assert.Equal("HPを40かいふくする", Menus.Text(Shop + "MessageWindow/Text"));
            // No offers were saved before the visit, so these IDs were written by the shop itself.
            Assert.Equal(new[] { 25, 10, 15 }, SavedItems().ConvertAll(x => x.ItemTag.ID));
            Assert.Empty(UnityPlayer.Errors);
        }
    }

    // A purchase lowers the coins and saves them with the sold slot; with too few coins the alert shows and nothing changes.
    [Fact]
    public void ABuyIsSavedAndOneWithTooFewCoinsIsRefused()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            new QuickSave().Write("savedata", "TotalCoins", 60);
            Menus.Open<GameShopping>(1);
            UnityPlayer.Tap("enter");
            UnityPlayer.Run(0.5f);
            Assert.Equal("\n20Gになります\n\nこうにゅうしますか?", Menus.Text("Canvas/ConfirmDialog(Clone)/Panel/Label"));
            Assert.Equal("Button1", Menus.Selected);
            UnityPlayer.Tap("enter");
            UnityPlayer.Run(0.5f);
            Assert.Null(GameObject.Find("Canvas/ConfirmDialog(Clone)"));
            // Worked numbers: 60 coins minus the price of 20 leaves 40, shown as 040 in three
            // digits, and the bought slot's price goes blank.
            Assert.Equal(("040", ""), (Menus.Text(Shop + "TotalCoins"), Price(1)));
            Assert.Equal(40, SavedCoins());
            Assert.Equal(new[] { false, true, true }, SavedItems().ConvertAll(x => x.Stock));

            // The second offer costs 50, more than the 40 left, so Submit on it brings up the
            // alert.
            UnityPlayer.Tap("rightArrow");
            UnityPlayer.Tap("enter");
            UnityPlayer.Run(0.5f);
            Assert.Equal("\nおかねがたりません", Menus.Text("Canvas/AlertDialog(Clone)/AlertPanel/Label"));
            UnityPlayer.Tap("enter");
            UnityPlayer.Run(0.5f);
            Assert.Null(GameObject.Find("Canvas/AlertDialog(Clone)"));
            Assert.Equal(("ShopItem2", "040"), (Menus.Selected, Menus.Text(Shop + "TotalCoins")));
            Assert.Equal(40, SavedCoins());
            Assert.Equal(new[] { false, true, true }, SavedItems().ConvertAll(x => x.Stock));
            Assert.Empty(UnityPlayer.Errors);
        }
    }

    // A sold slot ignores Submit, and "いいえ" buys nothing.
    [Fact]
    public void ASoldSlotOrNoBuysNothing()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            // The first slot is saved as sold, so it starts selected with a blank price and the
            // general prompt instead of a help text.
            var items = new List<ShopItem> { new ShopItem(new ItemTag(ItemCategory.UseItem, 25)), new ShopItem(new ItemTag(ItemCategory.UseItem, 10)), new ShopItem(new ItemTag(ItemCategory.UseItem, 15)) };
            items[0].Stock = false;
            new QuickSave().Write("savedata", "ShopItems", items);
            new QuickSave().Write("savedata", "TotalCoins", 100);
            Menus.Open<GameShopping>(1);
            Assert.Equal(("", "アイテムをえらんでください"), (Price(1), Menus.Text(Shop + "MessageWindow/Text")));
            UnityPlayer.Tap("enter");
            UnityPlayer.Run(0.5f);
            Assert.Null(GameObject.Find("Canvas/ConfirmDialog(Clone)"));

            UnityPlayer.Tap("rightArrow");
            UnityPlayer.Tap("enter");
            UnityPlayer.Run(0.5f);
            // The confirm dialog opened on the second offer. Right moves from its first button to
            // the second, which closes the dialog without buying.
            UnityPlayer.Tap("rightArrow");
            Assert.Equal("Button2", Menus.Selected);
            UnityPlayer.Tap("enter");
            UnityPlayer.Run(0.5f);
            Assert.Null(GameObject.Find("Canvas/ConfirmDialog(Clone)"));
            Assert.Equal(("100", "50", "ShopItem2"), (Menus.Text(Shop + "TotalCoins"), Price(2), Menus.Selected));
            Assert.Equal(100, SavedCoins());
            Assert.Equal(new[] { false, true, true }, SavedItems().ConvertAll(x => x.Stock));
            Assert.Empty(UnityPlayer.Errors);
        }
    }

    // Cancel leaves the shop for the menu.
    [Fact]
    public void CancelLeavesTheShop()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            Menus.Open<GameShopping>(1);
            UnityPlayer.Tap("escape");
            // WaitForPanel needs the select panel to block and then unblock input, so its way in
            // has finished before the checks.
            Assert.True(Menus.WaitForPanel<GameSelect>());
            Assert.Null(GameObject.Find("Canvas/GameShopping(Clone)"));
            Assert.Equal("SelectButton1", Menus.Selected);
            Assert.Empty(UnityPlayer.Errors);
        }
    }
}
