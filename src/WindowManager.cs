/*
 * Singleton that instantiates dialog and battle-log prefabs under the scene object named "Canvas",
 * which Start finds once, so every creation method needs Start to have run. Each coroutine method
 * opens a dialog, waits on the dialog's own CloseWaitCoroutine, destroys the window and then
 * yields a final value; the confirm variants yield the wait coroutine's Current so a caller
 * stepping the iterator can read it after the window is gone. Both confirm kinds come from one
 * shared creation step and differ only in animation flag and position. Battle-log entries are
 * placed at fixed anchored offsets.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class WindowManager : Singleton<WindowManager>
{
    GameObject canvas;
    [SerializeField] private GameObject prefabBattleLog;
    [SerializeField] private GameObject prefabAlert;
    [SerializeField] private GameObject prefabConfirm;
    [SerializeField] private GameObject prefabConfirmTL;

    /// <summary>
    /// Write-only setters let other code swap prefabs at runtime; windows already created keep
    /// their prefab.
    /// </summary>
    public GameObject PrefabBattleLog { set { prefabBattleLog = value; } }
    public GameObject PrefabAlert { set { prefabAlert = value; } }
    public GameObject PrefabConfirm { set { prefabConfirm = value; } }
    public GameObject PrefabConfirmTL { set { prefabConfirmTL = value; } }

    void Start()
    {
        // GameObject.Find returns only an active object with exactly this name.
        canvas = GameObject.Find("Canvas");
    }

    void Update()
    {
    }

    public IEnumerator AlertCoroutine(string text, bool hasCloseButton = true)
    {
        GameObject window = Alert(text, hasCloseButton);
        // The prefab must carry an AlertDialog; the window is destroyed only after
        // CloseWaitCoroutine has run to its end.
        var alert_dialog = window.GetComponent<AlertDialog>();
        IEnumerator coroutine = alert_dialog.CloseWaitCoroutine();
        yield return coroutine;
        Destroy(window);
        // The last yield is null, so unlike the confirm variants this passes no result on.
        yield return null;
    }

    public GameObject Alert(string text, bool hasCloseButton = true)
    {
        var window = Instantiate(prefabAlert, canvas.transform);
        var alert_window = window.GetComponent<AlertDialog>();
        alert_window.Label.text = text;
        alert_window.HasCloseButton = hasCloseButton;
        alert_window.Open();

        return window;
    }

    public IEnumerator ConfirmCoroutine(string text, string trueText = "はい", string falseText = " いいえ")
    {
        var window = Confirm(text, trueText, falseText);
        var confirm_window = window.GetComponent<ConfirmDialog>();
        IEnumerator coroutine = confirm_window.CloseWaitCoroutine();
        yield return coroutine;
        Destroy(window.gameObject);
        // Re-yields the finished wait coroutine's Current after destruction, so the dialog's
        // outcome outlives its window.
        yield return coroutine.Current;
    }

    public IEnumerator AnimatedConfirmCoroutine(string text, string trueText = "はい", string falseText = " いいえ")
    {
        var window = AnimatedConfirm(text, trueText, falseText);
        var confirm_window = window.GetComponent<ConfirmDialog>();
        IEnumerator coroutine = confirm_window.CloseWaitCoroutine();
        yield return coroutine;
        Destroy(window.gameObject);
        yield return coroutine.Current;
    }

    private GameObject AnimatedConfirm(string text, string trueText = "はい", string falseText = " いいえ")
    {
        var window = CreateConfirm(text, trueText, falseText);
        var confirm_window = window.GetComponent<ConfirmDialog>();
        confirm_window.HasAnimatable = true;
        // The animated variant is moved to (80, -144) before opening, while the plain variant
        // keeps the prefab's own position.
        confirm_window.SetPosition(new Vector2(80, -144));
        confirm_window.Open();

        return window;
    }

    private GameObject Confirm(string text, string trueText = "はい", string falseText = " いいえ")
    {
        var window = CreateConfirm(text, trueText, falseText);
        var confirm_window = window.GetComponent<ConfirmDialog>();
        confirm_window.HasAnimatable = false;
        confirm_window.Open();

        return window;
    }

    private GameObject CreateConfirm(string text, string trueText = "はい", string falseText = " いいえ")
    {
        // The text and button labels are set before either variant calls Open.
        var window = Instantiate(prefabConfirm, canvas.transform);
        var confirm_window = window.GetComponent<ConfirmDialog>();
        confirm_window.Label.text = text;
        confirm_window.SetButtonText(trueText, falseText);

        return window;
    }

    /// <summary>
    /// 経過時間確認用のウィンドウ
    /// </summary>
    /// <param name="startTime">このウィンドウを使ってから経過した時間の計測の始点となりそうな時間</param>
    /// <returns></returns>
    public IEnumerator ConfirmTLCoroutine(int startTime)
    {
        var window = ConfirmTL(startTime);
        var confirm_window = window.GetComponent<ConfirmDialogTL>();
        IEnumerator coroutine = confirm_window.CloseWaitCoroutine();
        yield return coroutine;
        Destroy(window.gameObject);
        yield return coroutine.Current;
    }

    /// <param name="startTime">このウィンドウを使ってから経過した時間の計測の始点となりそうな時間</param>
    /// <returns></returns>
    private GameObject ConfirmTL(int startTime)
    {
        var window = Instantiate(prefabConfirmTL, canvas.transform);
        var confirm_window = window.GetComponent<ConfirmDialogTL>();
        // startTime goes into the dialog's TimeCount before Open, so the dialog starts counting
        // from it.
        confirm_window.TimeCount = startTime;
        confirm_window.Open();
        return window;
    }

    public void BattleLogShow(string text)
    {
        // A single entry uses the same slot as the first entry of the list overload.
        BattleLogShow(text, new Vector2(-80, -16));
    }

    public void BattleLogShow(List<string> texts)
    {
        for (var i = 0; i < texts.Count; i++)
        {
            // Entries stack downward 16 units apart at x = -80: indexes 0, 1, 2 get y = -16, -32,
            // -48.
            var position = new Vector2(-80, -16 * (i + 1));
            BattleLogShow(texts[i], position);
        }
    }

    public void BattleLogShow(string text, Vector2 position)
    {
        // The prefab needs a child named "Text" with a TextMeshProUGUI, otherwise the lookup below
        // throws.
        var battleLog = Instantiate(prefabBattleLog, canvas.transform);
        battleLog.GetComponent<RectTransform>().anchoredPosition = position;
        battleLog.transform.SetParent(canvas.transform);
        // 子オブジェクトの名前で取得
        battleLog.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = text;
    }
}
