/*
 * Pages through the inherited list of views one at a time, keeping one view active and showing
 * back and next buttons that match the position. Init must run first: it deactivates every page,
 * opens page 0 and sets the buttons. NextSelect and BackSelect work out the neighbouring index,
 * wrapping or clamping at the ends, then switch pages through Select and focus the new page's
 * first Selectable.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class PageContentsChanger<TView, TKind> : ContentsChanger<TView, TKind>
    where TView : Contents
    where TKind : Enum
{
    [SerializeField] private Button backButton;
    [SerializeField] private Button nextButton;
    [SerializeField] private bool wrapAround;
    public Button BackButton { get => backButton; set => backButton = value; }
    public Button NextButton { get => nextButton; set => nextButton = value; }
    public bool WrapAround { get => wrapAround; set => wrapAround = value; }

    public override void Init()
    {
        base.Init();

        for (int i = 0; i < Contents.Count; i++)
        {
            Contents[i].IsSelect = false;
        }
        // Contents must hold at least one page, since index 0 is opened without a check.
        Contents[0].IsSelect = true; // 最初のページを開く

        ChangePageButtonActive();
    }


    /// <summary>
    /// Out-of-range indexes are ignored. Otherwise the active page is closed first, which expects
    /// one page to be active, as Init leaves it.
    /// </summary>
    public override void Select(int index)
    {
        if (index < 0 || Contents.Count <= index)
        {
            return;
        }

        Contents[GetActiveContentIndex()].IsSelect = false;
        Contents[index].IsSelect = true;

        ChangePageButtonActive();



    }
    public bool NextSelect()
    {
        if (Contents.Count <= 1)
        {
            // 2つ未満ならページの切り替え処理は不要
            return false;
        }

        int index = GetActiveContentIndex();
        // ループ設定であれば 次のコンテンツへ　またはコンテンツ数より大きいなら先頭のコンテンツへ
        if (WrapAround)
        {
            // With three pages, active index 2 wraps to (2 + 1) % 3 = 0. Without wrapping it is
            // clamped to 2, which equals the active index, so the method returns false.
            index = (index + 1) % Contents.Count;
        }
        else
        {
            index++;
            if (index >= Contents.Count)
            {
                index = Contents.Count - 1;
            }
        }

        if (index == GetActiveContentIndex())
        {
            // 有効なページはない
            return false;
        }

        Select(index);
        Contents[index].View.SelectFirst();


        return true;
    }
    public bool BackSelect()
    {
        if (Contents.Count <= 1)
        {
            // 2つ未満ならページの切り替え処理は不要
            return false;
        }

        int index = GetActiveContentIndex();

        if (WrapAround)
        {
            // Adding Contents.Count before the modulo keeps the result non-negative: from index 0
            // with three pages, (0 - 1 + 3) % 3 = 2.
            index = (index - 1 + Contents.Count) % Contents.Count;
        }
        else
        {
            index--;
            // Any result below 1 becomes 0. From page 1 the index becomes 0; from page 0 it
            // becomes -1 and then 0, which matches the active page, so the method returns false.
            if (index - 1 < 0)
            {
                index = 0;
            }
        }

        if (index == GetActiveContentIndex())
        {
            // 有効なページはない
            return false;
        }

        Select(index);
        Contents[index].View.SelectFirst();


        return true;
    }


    /// <summary>
    /// In wrap mode the buttons are left as they are. With a single page, index 0 hides both
    /// buttons, because next is shown only when Count &gt; 1.
    /// </summary>
    public void ChangePageButtonActive()
    {
        if (!wrapAround)
        {
            var activeIndex = GetActiveContentIndex();

            if (activeIndex == 0)
            {
                backButton.gameObject.SetActive(false);
                nextButton.gameObject.SetActive(Contents.Count > 1);
            }
            else if (activeIndex == Contents.Count - 1)
            {
                nextButton.gameObject.SetActive(false);
                backButton.gameObject.SetActive(true);
            }
            else
            {
                backButton.gameObject.SetActive(true);
                nextButton.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Every button on every page needs an EventTrigger. Each call appends a new Move entry, so the
    /// action runs once per call made.
    /// </summary>
    public void AddPageMoveEvent(Action<BaseEventData> action)
    {
        for (int i = 0; i < Contents.Count; i++)
        {
            foreach (var obj in Contents[i].View.Buttons)
            {
                var trigger = obj.GetComponent<EventTrigger>();

                var entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.Move;
                entry.callback.AddListener(x =>
                {
                    action(x);
                });

                trigger.triggers.Add(entry);
            }
        }
    }

    private void MoveEvent(BaseEventData data)
    {

    }

    private void ChangeNavigation(int index)
    {
        ChangeNavigation(index, backButton);
        ChangeNavigation(index, nextButton);
    }

    /// <summary>
    /// Navigation is a struct, so it is copied, edited and assigned back. This links the button
    /// down to the page's first Selectable, and that Selectable up to the button.
    /// </summary>
    private void ChangeNavigation(int index, Button button)
    {
        if (button)
        {
            var pageItemNavigation = button.navigation;
            pageItemNavigation.selectOnDown = Contents[index].View.FirstSelected;
            button.navigation = pageItemNavigation;

            pageItemNavigation = Contents[index].View.FirstSelected.navigation;
            pageItemNavigation.selectOnUp = button;
            Contents[index].View.FirstSelected.navigation = pageItemNavigation;
        }
    }
}
