/*
 * Plays a move sound when a navigate input action fires, using the Move entry of the ButtonEvent
 * on the currently focused object. The action is attached through RegisterNavigateAction and
 * released by UnregisterNavigateAction or on destruction.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

/// <summary>
/// UIのナビゲーションサウンドをボタン間で操作する処理
/// </summary>
public class UINavigationSoundController : MonoBehaviour
{
    [SerializeField] private InputAction _navigateAction;

    /// <summary>
    /// ナビゲーションアクションを登録
    /// </summary>
    /// <param name="navigateAction"></param>
    public void RegisterNavigateAction(InputAction navigateAction)
    {
        // A null argument keeps the current registration.
        if (navigateAction == null) return;

        // Dropping the old subscription first keeps OnNavigate from being attached twice or left
        // on a previous action.
        UnregisterNavigateAction();

        _navigateAction = navigateAction;
        _navigateAction.performed += OnNavigate;
    }

    /// <summary>
    /// ナビゲーションアクションを解除
    /// </summary>
    public void UnregisterNavigateAction()
    {
        if (_navigateAction != null)
        {
            _navigateAction.performed -= OnNavigate;
            _navigateAction = null;
        }
    }

    /// <summary>
    /// ナビゲーションアクションが実行されたときの処理
    /// サウンドを再生
    /// </summary>
    /// <param name="context"></param>
    private void OnNavigate(InputAction.CallbackContext context)
    {
        // A zero vector carries no direction, so it plays nothing.
        if (context.ReadValue<Vector2>() == Vector2.zero) return;

        GameObject targetObj = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        if (targetObj == null) return;

        // ボタンにアタッチされているScriptObjectの値でサウンドを設定する
        if (targetObj.TryGetComponent<ButtonEvent>(out ButtonEvent target))
        {
            // Only the first entry of type Move is used.
            if (target.IsSoundPlayable)
            {
                // 音の設定値
                var se = target.SoundPlayEvents.Find(e => e.Type == EventTriggerType.Move);
                if (se != null)
                {
                    SingletonDontDestroy<SoundManager>.Instance.PlaySE(se.TrackNo);
                }
            }
        }
    }

    /// <summary>
    /// スクリプトが破棄されるときにナビゲーションアクションを解除
    /// </summary>
    private void OnDestroy()
    {
        // Without this the action would keep calling into a destroyed component.
        UnregisterNavigateAction();
    }
}
