using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// What the menu tests read and wait for on the real scenes: texts by path, the selected object,
/// and a panel of SelectScene taking input (its Start phase done).
/// </summary>
public static class Menus
{
    public static string Text(string path)
    {
        GameObject obj = GameObject.Find(path);
        return obj != null ? obj.GetComponent<TMP_Text>().text : null;
    }

    public static string Selected => EventSystem.current.currentSelectedGameObject?.name;

    /// <summary>Runs until a live T has blocked the panels' CanvasGroup (its Init or the way in) and then unblocked it.</summary>
    public static bool WaitForPanel<T>() where T : GameLoop
    {
        CanvasGroup Group() => GameObject.Find("Canvas")?.GetComponent<CanvasGroup>();
        return UnityPlayer.RunUntil(() => GameLoop.Instance is T panel && panel && Group() != null && !Group().interactable, 3f)
            && UnityPlayer.RunUntil(() => Group().interactable, 3f);
    }

    /// <summary>Boots SelectScene and goes down the menu to the given button and presses it.</summary>
    public static void Open<T>(int downs) where T : GameLoop
    {
        Host.Program.Boot("SelectScene");
        Assert.True(WaitForPanel<GameSelect>());
        for (int i = 0; i < downs; i++)
            UnityPlayer.Tap("downArrow");
        UnityPlayer.Tap("enter");
        Assert.True(WaitForPanel<T>());
    }
}
