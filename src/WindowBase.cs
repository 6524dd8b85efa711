/*
 * Base for UI windows that show and hide their own GameObject, optionally through FadeIn and
 * FadeOut animator states, and move EventSystem focus around that. Open stores the focused object
 * and moves focus to FirstSelected; Close hides the window and gives focus back to the stored
 * object. While a fade runs IsAnimation is true and further Open and Close calls return early.
 * Subclasses can override Awake, Open, Close and the OnDisableInteractions hook.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// UIウィドウのベースクラス
/// </summary>
public class WindowBase : MonoBehaviour
{
    [SerializeField] GameObject panel, firstSelected;    // panel:表示非表示の単位, firstSelected:当該Window最初に選択
    public GameObject Panel { get { return panel; } set { panel = value; } }
    public GameObject FirstSelected { get { return firstSelected; } set { firstSelected = value; } }

    GameObject oldSelected;    // 最後に選択したオブジェクト
    public GameObject OldSelected { get { return oldSelected; } set { oldSelected = value; } }

    [SerializeField] TextMeshProUGUI label;// デバック用ラベル
    public TextMeshProUGUI Label { get { return label; } set { label = value; } }

    bool _isAnimation;  // アニメーション中はtrue

    public bool IsOpen => gameObject.activeSelf;
    public bool IsAnimation { get { return _isAnimation; } set { _isAnimation = value; } }

    // アニメーション設定されているかどうか
    bool _hasAnimatable;
    public bool HasAnimatable { get { return _hasAnimatable; } set { _hasAnimatable = value; } }
    // アニメーションクラス
    [SerializeField] Animator animator;
    public Animator Animator { get { return animator; } set { animator = value; } }

    /// <summary>
    /// ウィドウの位置計算
    /// </summary>
    /// <param name="pos"></param>
    public void SetPosition(Vector2 pos)
    {
        if (panel)
        {
            RectTransform rt = panel.GetComponent<RectTransform>();
            // The panel is placed half its height below pos: height 200 and pos (100, 50) give
            // (100, -50).
            float h = rt.rect.height / 2;
            rt.anchoredPosition = new Vector2(pos.x, pos.y - h);
        }
    }

    public virtual void Awake()
    {
        // Only an animator assigned in the inspector turns on the animated path; one found by
        // GetComponent leaves HasAnimatable false until other code sets it.
        if (animator)
        {
            HasAnimatable = true;
        }
        else if (!animator)
        {
            animator = GetComponent<Animator>();
        }

        // The window starts hidden; Open activates it.
        gameObject.SetActive(false);
    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// UIサブウィンドウを開く
    /// </summary>
    public virtual void Open()
    {
        if (IsOpen || IsAnimation) return;

        gameObject.SetActive(true);
        // Read before focus moves to FirstSelected, so it holds what was focused outside the
        // window.
        oldSelected = EventSystem.current.currentSelectedGameObject;
        if (HasAnimatable && animator)
        {
            animator.SetBool("Open", true);
            StartCoroutine(WaitAnimation("FadeIn", () =>
            {
                EventSystem.current.SetSelectedGameObject(FirstSelected);
            }));
        }
        else
        {
            // Focus moves later through Invoke with zero delay, not during this call.
            Invoke(nameof(OpenFirstSelectedGameObject), 0.0f);
        }
    }

    /// <summary>
    /// UIサブウィンドウを閉じる
    /// </summary>
    public virtual void Close(BaseEventData data)
    {
        if (!IsOpen || IsAnimation) return;
        if (HasAnimatable && animator)
        {
            animator.SetBool("Open", false);
            // The hook runs as FadeOut starts, before the window is deactivated.
            OnDisableInteractions();
            StartCoroutine(WaitAnimation("FadeOut", () =>
            {
                gameObject.SetActive(false);
                EventSystem.current.SetSelectedGameObject(oldSelected);
            }));
        }
        else
        {
            gameObject.SetActive(false);
            // The window is hidden at once; only the focus restore is deferred.
            Invoke(nameof(CloseOldSelectedGameObject), 0.0f);
        }
    }

    /// <summary>
    /// 開いたときに最初の項目を選択
    /// </summary>
    void OpenFirstSelectedGameObject()
    {
        EventSystem.current.SetSelectedGameObject(FirstSelected);
    }

    /// <summary>
    /// 閉じたときに前回選択していた項目を選択
    /// </summary>
    void CloseOldSelectedGameObject()
    {
        EventSystem.current.SetSelectedGameObject(oldSelected);
    }

    /// <summary>
    /// アニメーション完了を待つコルーチン
    /// </summary>
    /// <param name="stateName">アニメーション名</param>
    /// <param name="action">アクションの種類</param>
    /// <returns></returns>
    
    protected IEnumerator WaitAnimation(string stateName, UnityAction action = null)
    {
        IsAnimation = true;
        // normalizedTime >= 1.0f は、アニメーションが1回再生された場合
        yield return new WaitUntil(() => {
            // Reads layer 0 only, so FadeIn and FadeOut have to be states on the base layer.
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            return stateInfo.IsName(stateName) && stateInfo.normalizedTime >= 1f;
        });
        IsAnimation = false;

        if (action != null)
            action();
    }


    /// <summary>
    /// JoyButton.Bでのキャンセル処理で使用
    /// </summary>
    /// <returns></returns>
    public virtual IEnumerator CloseWaitCoroutine()
    {
        // Lets a caller wait until the window is inactive, which with animation is after FadeOut
        // ends.
        yield return new WaitUntil(
                                 () => !IsOpen);
    }

    /// <summary>
    /// アニメーション終了後処理
    /// 子クラスで使用
    /// </summary>
    protected virtual void OnDisableInteractions() { }
}
