using System.IO;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using Xunit;
using static EncyclopediaTests;

public class ConfigTests
{
    static string Label(string page, string action)
    {
        return GameObject.Find($"Canvas/ConfigPanel(Clone)/KeyConfigContents/{page}/{action}/Label").GetComponent<TMP_Text>().text;
    }

    // The OFF toggles mute BGM (and ME) and SE; ON unmutes.
    [Fact]
    public void TheSoundTogglesMuteAndUnmute()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            OpenPanel(4);
            Keys("enter", "rightArrow", "enter", "downArrow", "enter");
            SoundManager sound = SoundManager.Instance;
            Assert.True(sound.IsBgmMuted && sound.BgmAudioSource.mute && sound.MeAudioSource.mute);
            Assert.True(sound.IsSEMuted && sound.SEAudioSources.TrueForAll(x => x.mute));
            Keys("leftArrow", "enter");
            Assert.False(sound.IsSEMuted || sound.SEAudioSources[0].mute);
            Assert.True(sound.IsBgmMuted);
            Assert.Empty(UnityPlayer.Errors);
        }
    }

    // A new key is bound and shown on its button; a key another Player action uses is refused.
    [Fact]
    public void AKeyIsReboundAndAUsedOneRefused()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            OpenPanel(4);
            Keys("downArrow", "enter");
            Assert.Equal("Pose", Selected);
            Assert.Equal("Q", Label("KeyBordPage", "Pose"));
            Keys("enter", "k");
            Assert.Equal("K", Label("KeyBordPage", "Pose"));
            Assert.Equal("Pose", Selected);
            InputAction pose = InputSystem.actions.FindAction("Player/Pose");
            Assert.Equal("<Keyboard>/k", pose.bindings[0].overridePath);

            // "e" is UseItem's: refused, the button keeps waiting; "l" is free.
            Keys("enter", "e");
            Assert.Equal("K", Label("KeyBordPage", "Pose"));
            Assert.Equal("<Keyboard>/k", pose.bindings[0].overridePath);
            Keys("l");
            Assert.Equal("L", Label("KeyBordPage", "Pose"));

            // A wait cut off by leaving the tab (its Cancel entry's call) gives the mouse and the button back.
            Keys("enter");
            ((GameConfig)GameLoop.Instance).SelectTabContentsBack();
            Keys("upArrow", "upArrow", "enter", "enter", "j");
            Assert.Equal("J", Label("KeyBordPage", "Pose"));
            Assert.NotNull(((InputSystemUIInputModule)EventSystem.current.currentInputModule).leftClick);
            Assert.Empty(UnityPlayer.Errors);
        }
    }

    // ToggleButton keeps the last toggle of a switch-off group on: one that starts on, and again once forced back on.
    [Fact]
    public void AToggleButtonKeepsItsGroupsLastToggleOn()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            Host.Program.Boot("TitleScene");
            ToggleGroup group = new GameObject("Group").AddComponent<ToggleGroup>();
            group.allowSwitchOff = true;
            Toggle toggle = new GameObject("Toggle").AddComponent<Toggle>();
            toggle.group = group;
            toggle.isOn = true;
            toggle.gameObject.AddComponent<ToggleButton>();
            UnityPlayer.RunFrame();
            for (int i = 0; i < 2; i++)
            {
                InputFeed.Click(toggle.gameObject);
                Assert.True(toggle.isOn);
            }
            Assert.Empty(UnityPlayer.Errors);
        }
    }

    // Leaving writes config.json, on a new install too (no data folder yet); the next scene's GameLoop.Init
    // reads it back.
    [Fact]
    public void ConfigIsSavedOnLeavingAndReadAtTheNextStart()
    {
        UnityPlayer.Reset();
        using (var temp = new TempDataPath())
        {
            string folder = UnityPlayer.PersistentDataPath = Path.Combine(temp.Path, "new");
            OpenPanel(4);
            Keys("enter", "rightArrow", "enter", "escape", "downArrow", "enter", "enter", "k", "escape", "escape", "enter");
            UnityPlayer.Run(1f);
            Assert.Equal("SelectButton1", Selected);
            JObject json = JObject.Parse(File.ReadAllText(Path.Combine(folder, "config.json")));
            Assert.True((bool)json["BGM"]);
            Assert.False((bool)json["SE"]);
            Assert.Equal("<Keyboard>/k", (string)json["bindings"][0]["path"]);

            UnityPlayer.Reset();
            Host.Program.Boot("TitleScene");
            UnityPlayer.Run(0.5f);
            Assert.True(SoundManager.Instance.IsBgmMuted && SoundManager.Instance.BgmAudioSource.mute);
            Assert.False(SoundManager.Instance.IsSEMuted);
            Assert.Equal("<Keyboard>/k", InputSystem.actions.FindAction("Player/Pose").bindings[0].overridePath);
            Assert.Empty(UnityPlayer.Errors);
        }
    }

    // DropdownSample.OnButtonClick shows both values, or the error text when nothing is selected (-1).
    [Fact]
    public void DropdownSampleShowsTheValuesOrAnError()
    {
        UnityPlayer.Reset();
        var obj = new GameObject("DropdownSample");
        TextMeshProUGUI text = obj.AddComponent<TextMeshProUGUI>();
        TMP_Dropdown without = new GameObject("Dropdown").AddComponent<TMP_Dropdown>();
        TMP_Dropdown with = new GameObject("DropdownWithPlaceholder").AddComponent<TMP_Dropdown>();
        DropdownSample sample = obj.AddComponent<DropdownSample>();
        Host.Build.Set(sample, "text", text);
        Host.Build.Set(sample, "dropdownWithoutPlaceholder", without);
        Host.Build.Set(sample, "dropdownWithPlaceholder", with);

        without.value = 2;
        with.value = 1;
        sample.OnButtonClick();
        Assert.Equal("Selected values:\n2 - 1", text.text);

        with.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);
    }
}
