/*
 * Round-trips values through QuickSave in a temporary data folder. Each check writes through one
 * instance and reads through a new one, so only what reached the store is seen. TryRead reports a
 * missing or deleted key as false, and PlayRecord's best score takes the same save-then-load path
 * across two separate records.
 */
using System.Collections.Generic;
using Game.Data;
using Xunit;

public class SaveTests
{
    [Fact]
    public void WrittenValuesAreReadBackByAFreshQuickSave()
    {
        using (new TempDataPath())
        {
            var shop = new List<ShopItem> { new ShopItem(new ItemTag(ItemCategory.UseItem, 25)), new ShopItem(new ItemTag(ItemCategory.Weapon, 3)) };
            // Only the second item is marked sold; the first keeps the default Stock of true that
            // the read checks.
            shop[1].Stock = false;
            new QuickSave().Write("savedata", "TotalCoins", 120);
            new QuickSave().Write("savedata", "ShopItems", shop);

            var save = new QuickSave();
            Assert.True(save.TryRead("savedata", "TotalCoins", out int coins));
            Assert.Equal(120, coins);
            Assert.True(save.TryRead("savedata", "ShopItems", out List<ShopItem> items));
            Assert.Equal(2, items.Count);
            Assert.Equal((ItemCategory.UseItem, 25, true), (items[0].ItemTag.Category, items[0].ItemTag.ID, items[0].Stock));
            Assert.Equal((ItemCategory.Weapon, 3, false), (items[1].ItemTag.Category, items[1].ItemTag.ID, items[1].Stock));
        }
    }

    [Fact]
    public void MissingOrDeletedKeysAreNotRead()
    {
        using (new TempDataPath())
        {
            var save = new QuickSave();
            Assert.False(save.TryRead("savedata", "TotalCoins", out int _));
            save.Write("savedata", "TotalCoins", 5);
            save.Write("savedata", "BestScore", 9);
            // Deleting one key leaves the other key of the same file readable.
            save.Delete("savedata", "TotalCoins");

            save = new QuickSave();
            Assert.False(save.TryRead("savedata", "TotalCoins", out int _));
            Assert.True(save.TryRead("savedata", "BestScore", out int best));
            Assert.Equal(9, best);
        }
    }

    [Fact]
    public void BestScoreIsSavedAndLoadedBack()
    {
        using (new TempDataPath())
        {
            var record = new PlayRecord();
            record.BestScore = 37;
            record.SaveBestScore();

            var loaded = new PlayRecord();
            loaded.LoadBestScore();
            Assert.Equal(37, loaded.BestScore);
        }
    }
}
