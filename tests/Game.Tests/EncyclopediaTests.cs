using System.Collections.Generic;
using System.Linq;
using Game.Data;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class EncyclopediaTests
{
    /// <summary>Boots SelectScene, submits SelectButton{button} and waits for the panel to take input.</summary>
    internal static void OpenPanel(int button)
    {
        Host.Program.Boot("SelectScene");
        UnityPlayer.Run(1f);
        for (int i = 1; i < button; i++)
            UnityPlayer.Tap("downArrow");
        Keys("enter");
        UnityPlayer.Run(1f);
    }

    /// <summary>Each key tapped, then a moment for the delayed selections.</summary>
    internal static void Keys(params string[] keys)
    {
        foreach (string key in keys)
        {
            UnityPlayer.Tap(key);
            UnityPlayer.Run(0.2f);
        }
    }

    internal static string Selected => EventSystem.current.currentSelectedGameObject?.name;

    internal static List<string> VisibleTexts()
    {
        return UnityPlayer.SceneObjects.Where(o => o.activeInHierarchy && o.GetComponent<TMP_Text>())
            .Select(o => o.GetComponent<TMP_Text>().text).ToList();
    }

    // The item tab lists a discovered item by name; an undiscovered one keeps the "？？？" look.
    [Fact]
    public void ADiscoveredItemIsListedByNameAndAnUndiscoveredOneIsNot()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            ItemData items = Host.Assets.Load<ItemData>("ItemData");
            UseItemParameter found = items.UseItems[0];
            UseItemParameter unknown = items.UseItems.First(x => x.Name != found.Name);
            var record = new PlayRecord(items, Host.Assets.Load<EnemyData>("EnemyData"));
            record.UpdateDiscovered(PlayRecord.DiscoveredItemName.Item, found.ID);
            record.DiscoveredItem.Remove(unknown.ID); // a save from before that item existed
            record.SaveDiscovered();

            OpenPanel(3);
            Keys("downArrow", "enter");
            Assert.Equal("Item" + found.ID, Selected);
            List<string> texts = VisibleTexts();
            Assert.Contains(found.Name, texts);
            Assert.DoesNotContain(unknown.Name, texts);
            Assert.Contains("？？？", texts);
            Assert.Empty(UnityPlayer.Errors);
        }
    }

    // Cancel in the list returns to its tab; Cancel on a tab leaves for the Select panel.
    [Fact]
    public void LeavingReturnsToTheSelectPanel()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            OpenPanel(3);
            Keys("enter", "escape");
            Assert.Equal("Tab1", Selected);
            Keys("escape");
            UnityPlayer.Run(1f);
            Assert.DoesNotContain(UnityPlayer.SceneObjects, o => o.GetComponent<GameEncyclopedia>() != null);
            Assert.Contains(UnityPlayer.SceneObjects, o => o.GetComponent<GameSelect>() != null);
            Assert.Equal("SelectButton1", Selected);
            Assert.Empty(UnityPlayer.Errors);
        }
    }
}
