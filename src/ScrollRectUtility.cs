/*
 * Scrolls a vertical ScrollRect so that a child element of its content becomes visible, by turning
 * the element's position in the content into a verticalNormalizedPosition. The three-argument
 * overload places the element at a chosen fraction of the viewport. The two-argument overload
 * first checks whether the element is already fully visible and, if not, calls the other overload
 * with align 0 or 1 depending on the direction it has to scroll.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ScrollRect関連のユーティリティ拡張メソッドを提供する静的クラス
/// </summary>
public static class ScrollRectUtility
{
    /// <summary>
    /// 指定した座標が対象セル位置になるようスクロールする
    /// </summary>
    /// <param name="scrollRect"></param>
    /// <param name="gameObject"></param>
    /// <param name="align">0～1 上～下の位置。 <0下位置 >1上位置</param>
    public static void ScrollToCell(ScrollRect scrollRect, GameObject gameObject, float align)
    {
        var rTransform = gameObject.transform.GetComponent<RectTransform>();

        // Contentの高さ
        var contentHeight = scrollRect.content.rect.height;
        // Scrollの表示範囲の高さ
        var viewHeight = scrollRect.viewport.rect.height;

        // Content shorter than the viewport has nothing to scroll, so the position stays as it is.
        if (contentHeight < viewHeight)
            return;

        // ScrollRect計算
        var top = contentHeight + GetPosY(rTransform) + rTransform.rect.height * align;
        var sub = viewHeight * align;
        // Example: content 1000, view 200, element lower edge at -300, height 50, align 1: top =
        // 750, sub = 200, nrmY = 550 / 800 = 0.6875, putting the element's top at the viewport's
        // top.
        var nrmY = (top - sub) / (contentHeight - viewHeight);

        // Keeps elements near either end from asking for a position beyond the content.
        nrmY = Mathf.Clamp01(nrmY);
        scrollRect.verticalNormalizedPosition = nrmY;
    }

    /// <summary>
    /// 対象の座標へスクロールする
    /// 対象座標が範囲内であれば何もしない、範囲外であれば範囲内に収まるようにスクロールする
    /// </summary>
    /// <param name="scrollRect"></param>
    /// <param name="gameObject"></param>
    public static void ScrollToCell(ScrollRect scrollRect, GameObject gameObject)
    {
        var rTransform = gameObject.transform.GetComponent<RectTransform>();
        var contentHeight = scrollRect.content.rect.height;
        var viewHeight = scrollRect.viewport.rect.height;
        var subHeight = contentHeight - viewHeight;

        // 対象の最上部の座標を算出
        var top = contentHeight + GetPosY(rTransform);
        var now_nrmY = scrollRect.verticalNormalizedPosition;
        // s is how far the content is scrolled down from its top, 0 at position 1 and subHeight at
        // position 0, truncated to whole pixels.
        var s = (int)(subHeight - subHeight * now_nrmY);
        // スクロール移動
        if (contentHeight - s >= top + rTransform.rect.height    // 対象の下部が表示範囲内にある場合
            && top >= contentHeight - s - viewHeight) // 対象の上部が表示範囲内にある場合
            return;

        // ScrollRect計算
        float nrmY = top / (contentHeight - viewHeight);
        nrmY = Mathf.Clamp01(nrmY);

        if (nrmY < scrollRect.verticalNormalizedPosition)
        {
            ScrollToCell(scrollRect, gameObject, 0f);
        }
        else if (nrmY > scrollRect.verticalNormalizedPosition)
        {
            ScrollToCell(scrollRect, gameObject, 1f);
        }
    }

    /// <summary>
    /// transformのYの位置を返す
    /// </summary>
    /// <param name="transform"></param>
    /// <returns></returns>
    private static float GetPosY(RectTransform transform)
    {
        // rect.y is the lower edge's offset from the pivot, so the sum is the element's lower edge
        // in the parent's space.
        var pos = transform.localPosition;

        return pos.y + transform.rect.y;
    }
}
