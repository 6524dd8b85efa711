/*
 * Boots SelectScene on a temporary data folder and drives the menu with key taps and clicks. It
 * reads button labels, the help text and the selection by their scene paths. A saved RestartData
 * adds a continue button at the top and shifts the other labels down. Each entry ends with
 * WaitForPanel, so the next step starts only once the panel takes input again.
 */
using Game.Data;
using UnityEngine;
using UnityEngine.InputSystem.LowLevel;
using Xunit;

public class SelectTests
{
    /// <summary>
    /// Path prefix of the panel instance under Canvas; the texts below are read relative to it.
    /// </summary>
    const string Menu = "Canvas/GameSelect(Clone)/";

    // With a suspended run, "はじめから" on the second button deletes it and the buttons are relabelled.
    [Fact]
    public void NewGameDiscardsTheSuspendedRun()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            // Even a default RestartData makes the first button continue the run.
            new QuickSave().Write("savedata", "RestartData", new RestartData());
            Host.Program.Boot("SelectScene");
            Assert.True(Menus.WaitForPanel<GameSelect>());
            Assert.Equal(("つづきから", "はじめから"), (Menus.Text(Menu + "MenuPanel/SelectButton1/Text"), Menus.Text(Menu + "MenuPanel/SelectButton2/Text")));
            Assert.Equal("ちゅうだんしたデータから\n\nゲームを さいかいします", Menus.Text(Menu + "MassagePanel/Text"));

            UnityPlayer.Tap("downArrow");
            UnityPlayer.Tap("enter");
            UnityPlayer.Run(0.5f);
            // Starting anew re-enters the select panel, so the wait sees it block and then unblock
            // input again before the labels are checked.
            Assert.True(Menus.WaitForPanel<GameSelect>());
            Assert.False(new QuickSave().TryRead("savedata", "RestartData", out RestartData _));
            Assert.Equal(("はじめから", "ショップ"), (Menus.Text(Menu + "MenuPanel/SelectButton1/Text"), Menus.Text(Menu + "MenuPanel/SelectButton2/Text")));
            Assert.Equal("SelectButton1", Menus.Selected);
            Assert.Empty(UnityPlayer.Errors);
        }
    }

    // The second, third and fourth buttons open the Shop, Encyclopedia and Config panels.
    [Fact]
    public void EachButtonOpensItsPanel()
    {
        using (new TempDataPath())
        {
            // Reset comes before each boot. All three boots share one data folder with no saved
            // run, so the button order stays the same for each.
            UnityPlayer.Reset();
            Menus.Open<GameShopping>(1);
            Assert.IsType<GameShopping>(GameLoop.Instance);
            UnityPlayer.Reset();
            Menus.Open<GameEncyclopedia>(2);
            Assert.IsType<GameEncyclopedia>(GameLoop.Instance);
            UnityPlayer.Reset();
            Menus.Open<GameConfig>(3);
            Assert.IsType<GameConfig>(GameLoop.Instance);
            // The select panel's instance is gone once another panel has replaced it.
            Assert.Null(GameObject.Find("Canvas/GameSelect(Clone)"));
            Assert.Empty(UnityPlayer.Errors);
        }
    }

    // Cancel goes back to the title.
    [Fact]
    public void CancelGoesBackToTheTitle()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            Host.Program.Boot("SelectScene");
            Assert.True(Menus.WaitForPanel<GameSelect>());
            UnityPlayer.Tap("escape");
            Assert.True(UnityPlayer.RunUntil(() => UnityPlayer.SceneName == "TitleScene", 2f));
            UnityPlayer.Run(0.5f);
            // With nothing saved in the data folder, the title shows its score as 0000.
            Assert.Equal("0000", Menus.Text("Canvas/ScoreText"));
            Assert.Empty(UnityPlayer.Errors);
        }
    }

    // The selected button's help text is shown in the message panel.
    [Fact]
    public void TheSelectedButtonsHelpIsShown()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            Host.Program.Boot("SelectScene");
            Assert.True(Menus.WaitForPanel<GameSelect>());
            Assert.Equal("あたらしく\n\nぼうけんを はじめます", Menus.Text(Menu + "MassagePanel/Text"));
            UnityPlayer.Tap("downArrow");
            UnityPlayer.Tap("downArrow");
            // Two downs from the first button select the third, and the help text follows the
            // selection.
            Assert.Equal("SelectButton3", Menus.Selected);
            Assert.Equal("みつけた アイテムや\n\nモンスターを みます", Menus.Text(Menu + "MassagePanel/Text"));

            // A click on empty space clears the selection: Submit then does nothing, and a clicked button still opens.
            InputFeed.Click(GameObject.Find(Menu + "MassagePanel"));
            UnityPlayer.Tap("enter");
            UnityPlayer.Run(0.5f);
            Assert.Null(Menus.Selected);
            InputFeed.Click(GameObject.Find(Menu + "MenuPanel/SelectButton3"));
            UnityPlayer.Tap("enter");
            Assert.True(Menus.WaitForPanel<GameEncyclopedia>());
            Assert.Empty(UnityPlayer.Errors);
        }
    }
}
