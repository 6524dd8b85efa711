/*
 * Gives index-based access to the Toggle children of a ToggleGroup: listing them, finding which
 * one is on, and moving EventSystem focus to one of them. Focus changes here do not switch a
 * toggle on; they only select its object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ToggleButtonGroup : MonoBehaviour
{
    // childrenにあるToggleを回収できる
    private ToggleGroup toggleGroup;

    /// <summary>
    /// Toggleを取得
    /// </summary>
    /// <returns>List&lt;Toggle&gt;</returns>
    public List<Toggle> GetToggles()
    {
        List<Toggle> toggles = new List<Toggle>(); 
        foreach (Toggle tg in toggleGroup.GetComponentsInChildren<Toggle>())
        {
            // Skips a Toggle on the group's own object; children on inactive objects are also left
            // out, so indices shift when one is hidden.
            if (tg.gameObject != toggleGroup.gameObject)
                toggles.Add(tg);
        }
        return toggles;
    }

    private void Awake()
    {
        toggleGroup = GetComponent<ToggleGroup>();
    }

    /// <summary>
    /// Toggleボタンインデックス選択
    /// </summary>
    /// <param name="index"></param>
    public void Select(int index)
    {
        var toggles = GetToggles();
        // Out-of-range indices, including -1, are ignored.
        if (0 <= index && toggles.Count > index)
        {
            toggles[index].IsActive();

            EventSystem.current.SetSelectedGameObject(toggles[index].gameObject);
        }
    }

    /// <summary>
    /// Toggleボタン選択番号取得
    /// </summary>
     public int GetSelectIndex()
     {
        var toggles = GetToggles();
        for (int i = 0; i < toggles.Count; i++)
        {
            if (toggles[i] == toggleGroup.GetFirstActiveToggle())
            {
                return i;
            }
        }
        // -1 means no toggle in the group is on.
        return -1;
     }

    /// <summary>
    /// ボタンゲームオブジェクト項目選択
    /// </summary>
    public void SetSelectedToggle()
    {
        // Focus is applied 0.1 seconds later through Invoke, so it lands after changes made in the
        // current frame.
        Invoke(nameof(InvokeSelectedToggle), 0.1f);
    }
   
    /// <summary>
    /// ボタンゲームオブジェクト項目選択処理
    /// </summary>
    void InvokeSelectedToggle()
    {
        var tg = toggleGroup.GetFirstActiveToggle();
        if (tg)
        {
            EventSystem.current.SetSelectedGameObject(tg.gameObject);
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(toggleGroup.GetComponentInChildren<Toggle>().gameObject);
        }
    }
}
