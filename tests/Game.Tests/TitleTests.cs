/*
 * Each test resets the simulated player, gives persistent data a fresh temporary folder, boots
 * TitleScene and checks one behaviour: the best-score display, the move to the menu, or music
 * pausing under a jingle. Each ends by asserting that no errors were logged.
 */
using UnityEngine;
using Xunit;

public class TitleTests
{
    // The saved best score is shown with four digits.
    [Fact]
    public void TheBestScoreIsShownWithFourDigits()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            // The score is written before booting, so it is already saved when the title loads; 42
            // padded to four digits is "0042".
            new QuickSave().Write("savedata", "BestScore", 42);
            Host.Program.Boot("TitleScene");
            UnityPlayer.Run(0.5f);
            Assert.Equal("0042", Menus.Text("Canvas/ScoreText"));
            Assert.Empty(UnityPlayer.Errors);
        }
    }

    // Submit leaves the title for the menu.
    [Fact]
    public void SubmitGoesToTheMenu()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            Host.Program.Boot("TitleScene");
            UnityPlayer.Run(0.5f);
            UnityPlayer.Tap("enter");
            // This waits for the GameSelect panel to block and then unblock input, so the
            // selection is checked only once the panel is ready.
            Assert.True(Menus.WaitForPanel<GameSelect>());
            Assert.Equal("SelectScene", UnityPlayer.SceneName);
            Assert.Equal("SelectButton1", Menus.Selected);
            Assert.Empty(UnityPlayer.Errors);
        }
    }

    // A jingle pauses the title's music for its length (2 s), then the music plays on.
    [Fact]
    public void AJinglePausesTheMusicForItsLength()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            Host.Program.Boot("TitleScene");
            UnityPlayer.Run(0.5f);
            SoundManager sound = SoundManager.Instance;
            Assert.True(sound.IsPlayingBGM());
            sound.PlayME("クリア");
            // At 1.5 s into the 2 s jingle, the music should still be paused.
            UnityPlayer.Run(1.5f);
            Assert.False(sound.IsPlayingBGM());
            // One more second brings the total to 2.5 s, past the end of the jingle, so the music
            // should be playing again.
            UnityPlayer.Run(1f);
            Assert.True(sound.IsPlayingBGM());
            Assert.Empty(UnityPlayer.Errors);
        }
    }
}
