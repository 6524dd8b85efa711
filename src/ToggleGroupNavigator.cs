/*
 * Moves EventSystem focus through a fixed list of toggles from directional input in place of
 * Unity's built-in navigation, and plays sounds from each toggle's ButtonEvent. Each frame Update
 * checks that the focused object is one of the listed toggles, then handles Cancel and Navigate
 * presses; MoveFocus finds the next usable toggle and PlayTargetSE plays the matching sound. The
 * list order is the order of movement.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Toggleグループの上下左右ナビゲーション
/// </summary>
public class ToggleGroupNavigator : MonoBehaviour
{
    [Header("ナビゲーション設定")]
    [SerializeField] private NaviType naviType = NaviType.Vertical; // 上下か左右どちらか
    [SerializeField] private Toggle[] toggles;              // ここにトグルをすべて割り当てる
    [SerializeField] private bool isLoop;                   // ループ処理（最初と最後で繋げる）するかどうか

    /// <summary>
    /// 内部的なNavigationをオフにする
    /// </summary>
    public void Awake()
    {
        // An empty inspector list falls back to the child toggles in hierarchy order.
        if(toggles == null || toggles.Length == 0)
            toggles = GetComponentsInChildren<Toggle>();

        foreach (var t in toggles)
        {
            if (t != null)
            {
                var nav = t.navigation;
                // Turned off so Unity's own navigation does not also move focus on the same input.
                nav.mode = Navigation.Mode.None;
                t.navigation = nav;
            }
        }
    }
    /// <summary>
    /// 指定した方向キーが押されたフレームだけ処理を実行
    /// </summary>
    void Update()
    {
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        if (selected == null) return;

        // 選択中のTransformがリストの何番目にあるか取得
        int currentIndex = Array.IndexOf(toggles, selected.GetComponent<Toggle>());
        // Objects outside the list, including ones without a Toggle, are ignored.
        if (currentIndex == -1) return;

        // キャンセルボタンの入力処理
        InputAction cancelAction = InputSystem.actions.FindAction("UI/Cancel");
        if (cancelAction != null && cancelAction.WasPressedThisFrame())
        {
            PlayTargetSE(selected, EventTriggerType.Cancel);
        }

        // 移動ボタンの入力処理
        InputAction navigateAction = InputSystem.actions.FindAction("UI/Navigate");
        if (navigateAction != null && navigateAction.WasPressedThisFrame()) {
            Vector2 dir = InputSystem.actions.FindAction("UI/Navigate").ReadValue<Vector2>();
            switch (naviType)
            {
                // Only axis values of exactly 1 or -1 count, so a normalized diagonal such as
                // (0.71, 0.71) moves nothing; up means the previous index.
                case NaviType.Vertical:
                    // 上下ナビゲーション移動
                    if (dir.y == 1) MoveFocus(currentIndex, -1);
                    else if (dir.y == -1) MoveFocus(currentIndex, 1);
                    break;
                case NaviType.Horizontal:
                    // 左右ナビゲーション移動
                    if (dir.x == -1) MoveFocus(currentIndex, -1);
                    else if (dir.x == 1) MoveFocus(currentIndex, 1);
                    break;
                case NaviType.Both:
                    // Up or left moves back, down or right moves forward; input matching neither
                    // does nothing.
                    if (dir.y == 1 || dir.x == -1) MoveFocus(currentIndex, -1);
                    else if (dir.y == -1 || dir.x == 1) MoveFocus(currentIndex, 1);
                    break;
            }
        }

    }

    /// <summary>
    /// ボタンの移動処理
    /// </summary>
    /// <param name="startIndex"></param>
    /// <param name="direction">移動する方向</param>
    void MoveFocus(int startIndex, int direction)
    {
        // Example with four toggles, start 3, direction +1: index 4 is out of range, so with
        // isLoop it wraps to 0, and a disabled toggle at 0 is skipped so 1 gets focus; without
        // isLoop focus stays on 3.
        int targetIndex = startIndex + direction;

        while (true)
        {
            // インデックスが配列の範囲外になった場合の処理
            if (targetIndex < 0 || targetIndex >= toggles.Length)
            {
                if (isLoop)
                {
                    // ループ有効なら反対側から探す
                    targetIndex = (targetIndex < 0) ? toggles.Length - 1 : 0;
                }
                else
                {
                    return; // ループ無効なら終了
                }
            }

            // With isLoop this ends a full lap when no other toggle is usable, and it stops a
            // one-toggle list at once.
            if (targetIndex == startIndex) return; // 1周して戻ってきたら終了

            Toggle target = toggles[targetIndex];

            // Null, inactive and non-interactable toggles are skipped.
            if (target != null && target.gameObject.activeInHierarchy && target.IsInteractable())
            {
                EventSystem.current.SetSelectedGameObject(target.gameObject);
                PlayTargetSE(target.gameObject);
                return;
            }

            // 非アクティブならループして次を確認、という処理を続ける
            targetIndex += direction;
        }
    }

    /// <summary>　
    /// 効果音を再生
    /// </summary>
    /// <param name="targetObj"></param>
    /// <param name="targetType"></param>
    private void PlayTargetSE(GameObject targetObj, EventTriggerType targetType = EventTriggerType.Select)
    {
        if (targetObj.TryGetComponent<ButtonEvent>(out ButtonEvent target))
        {
            if (target.IsSoundPlayable && target.SoundPlayEvents != null)
            {
                foreach (var se in target.SoundPlayEvents)
                {
                    // For Select, the Submit fallback is tried on each entry right after that
                    // entry's own check, before later entries are looked at.
                    if (se.TryPlaySE(targetType))
                    {
                        break;
                    }
                    else
                    {
                        // もし指定したタイプがなければSubmitタイプで再生する
                        if(targetType == EventTriggerType.Select && se.TryPlaySE(EventTriggerType.Submit))
                            break;
                    }
                }
            }
        }
    }

    public enum NaviType
    {
        Vertical,
        Horizontal,
        Both
    }
}
