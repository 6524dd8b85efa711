/*
 * Links a row of tab toggles to a list of contents so that switching on, selecting or submitting a
 * tab changes which content is marked selected. Init pairs toggle i with Contents[i], and
 * ChangeActive then clears IsSelect on every content except those whose Kind matches. Submit on a
 * tab moves focus into the active content's view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class TabContentsChanger<TView, TKind> : ContentsChanger<TView, TKind> where TView : Contents where TKind : Enum
{
    // ToggleButton
    [SerializeField]
    private ToggleButtonGroup toggleButtonGroup;
    public ToggleButtonGroup ToggleButtonGroup
    {
        get { return toggleButtonGroup; }
        set { toggleButtonGroup = value; }
    } 

    public override void Init()
    {
        base.Init();

        List<Toggle> toggles = toggleButtonGroup.GetToggles();
        for (int i = 0; i < Contents.Count; i++)
        {
            if (i < toggles.Count)
            {
                // Copied into a local so each closure keeps its own content instead of reading the
                // loop counter after the loop ends.
                var content = Contents[i];
                toggles[i].onValueChanged.AddListener((isOn) =>
                {
                    if (isOn)
                    {
                        ChangeActive(content);
                    }
                }
                );
                content.IsSelect = false;

                // The toggle needs an EventTrigger component; the Select and Submit entries are
                // appended to its list.
                var eventTrigger = toggles[i].GetComponent<EventTrigger>();

                //選択した瞬間
                var entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.Select;
                entry.callback.AddListener((BaseEventData data) =>
                {
                    if (IsSelectChangeActive)
                    {
                        ChangeActive(content);
                    }
                });
                eventTrigger.triggers.Add(entry);

                //キーを入力した瞬間
                entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.Submit;
                entry.callback.AddListener((BaseEventData data) =>
                {
                    SelectContentStartToggle();
                });
                eventTrigger.triggers.Add(entry);

                content.View.SetCancelEvent(toggles[i]);
            }
        }

        // Contents beyond the toggle count get no wiring, and Contents must hold at least one item
        // for this index.
        Contents[0].IsSelect = true;
    }

    [SerializeField]
    bool _isSelectChangeActive;
    public bool IsSelectChangeActive
    {
        get { return _isSelectChangeActive; }
        set { _isSelectChangeActive = value;}
    }

    public void ChangeActive(ContentHolder content)
    {
        foreach (var ct in Contents)
        {
            // With duplicate Kind values, every matching content ends up selected.
            ct.IsSelect = content.Kind.Equals(ct.Kind);
        }
    }

    /// <summary>
    /// コンテンツ開始項目選択
    /// </summary>
    private void SelectContentStartToggle()
    {
        ContentHolder c = GetActiveContent();
        c.View.SelectFirst();
        Debug.Log("TabContentsChanger:" + "StartToggle");
        // When the view has nothing to focus, the tab that is on is switched off without firing
        // onValueChanged, so ChangeActive is not rerun.
        if (c.View.FirstSelected == null)
        {
            var toggles = toggleButtonGroup.GetToggles();
            int index = toggleButtonGroup.GetSelectIndex();
            if (index >= 0)
                toggles[index].SetIsOnWithoutNotify(false);
        }
    }

    public override void Select(int index)
    {
        ToggleButtonGroup.Select(index);
    }
}
