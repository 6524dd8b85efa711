using UnityEngine;
using Xunit;

public class TitleTests
{
    // T1: the saved best score is shown with four digits.
    [Fact]
    public void TheBestScoreIsShownWithFourDigits()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            new QuickSave().Write("savedata", "BestScore", 42);
            Host.Program.Boot("TitleScene");
            UnityPlayer.Run(0.5f);
            Assert.Equal("0042", Menus.Text("Canvas/ScoreText"));
            Assert.Empty(UnityPlayer.Errors);
        }
    }

    // T2: Submit leaves the title for the menu.
    [Fact]
    public void SubmitGoesToTheMenu()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            Host.Program.Boot("TitleScene");
            UnityPlayer.Run(0.5f);
            UnityPlayer.Tap("enter");
            Assert.True(Menus.WaitForPanel<GameSelect>());
            Assert.Equal("SelectScene", UnityPlayer.SceneName);
            Assert.Equal("SelectButton1", Menus.Selected);
            Assert.Empty(UnityPlayer.Errors);
        }
    }
}
