/*
 * Key-config screen holding keyboard and gamepad pages in a page changer. Start initializes the
 * changer, hooks left and right page moves, shows page 0, labels every rebinding button from the
 * current bindings, and hides the message panel. SelectFirst selects inside the active page and
 * shows the panel, while CancelEvent hides it again; SetCancelEvent passes the cancel target and
 * this class's handler to each page's view.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;

public class KeyConfigContents : Contents
{
    [SerializeField]
    private KeyConfigPageContentsChanger _pageContentsChanger;

    [SerializeField]
    private GameObject messagePanel;

    public KeyConfigPageContentsChanger PageContentsChanger { get { return _pageContentsChanger; } set { _pageContentsChanger = value; } }

    public GameObject MessagePanel { get { return messagePanel; } set { messagePanel = value; } }

    /// <summary>
    /// 任意のボタンのラベル変更
    /// </summary>
    public void SetAnyButtonLabel()
    {
        // For each button, the bindings of its first override action are scanned; an override path
        // is read before the default path so a rebind shows its new control.
        InputActionAsset asset = InputSystem.actions;
        foreach (var pageContent in PageContentsChanger.Contents)
        {
            foreach (var button in pageContent.View.Buttons)
            {
                InputAnyButton inputAnyButton = button.GetComponent<InputAnyButton>();

                foreach (InputBinding binding in asset.FindActionMap(inputAnyButton.OverrideInputActions[0].inputActionMapName).FindAction(inputAnyButton.OverrideInputActions[0].inputActionName).bindings)
                {
                    InputControlPath.ParsedPathComponent[] path;
                    if (binding.hasOverrides)
                    {
                        path = InputControlPath.Parse(binding.overridePath).ToArray();
                    }
                    else
                    {
                        path = InputControlPath.Parse(binding.path).ToArray();
                    }

                    // A binding matches when the button's binding input type name equals the
                    // device layout of the path's first part; "<Keyboard>/space" parses to layout
                    // "Keyboard" and control "space". The first match labels the button and ends
                    // the scan.
                    if (inputAnyButton.OverrideInputActions[0].bindingInputType.ToString() == path[0].layout)
                    {
                        // Layouts other than Keyboard and Gamepad leave the label empty.
                        string text = "";
                        if(path[0].layout == "Keyboard")
                        {
                            // Keyboard labels use the raw control name, while gamepad names go
                            // through the conversion tables.
                            text = path[1].name;
                        }
                        else if(path[0].layout == "Gamepad")
                        {
                            GamepadButton keyCode = InputActionUtility.ConvertXKeyCode(path[1].name);
                            text = InputActionUtility.XKeyCodeString[keyCode];
                        }

                        inputAnyButton.SetLabel(text);
                        break;
                    }
                }
            }
        }
    }

    void Awake()
    {

    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        PageContentsChanger.Init();
        PageContentsChanger.AddPageMoveEvent(PageMoveEvent);
        PageContentsChanger.Select(0);

        // ボタンのラベルの初期化
        SetAnyButtonLabel();
        if (messagePanel)
        {
            messagePanel.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 最初に選択状態にするものを取得
    /// </summary>
    public override void SelectFirst()
    {
        // With no active page nothing is selected and the panel is left as it is.
        if (PageContentsChanger.GetActiveContent() == null) return;

        PageContentsChanger.GetActiveContent().View.SelectFirst();
        if (messagePanel)
        {
            messagePanel.SetActive(true);
        }
    }

    /// <summary>
    /// Cancel時に選択するものを格納
    /// </summary>
    /// <param name="selected"></param>
    public override void SetCancelEvent(Selectable selected)
    {
        // Stored here and also handed to every page's view with this class's CancelEvent, so
        // cancelling from any page hides the panel.
        CancelSelected = selected;

        // 各ページでのキャンセル時選択ボタンのセットとキャンセル時の小パネルの非表示イベントの実装
        foreach (var content in PageContentsChanger.Contents)
        {
            content.View.SetCancelEvent(selected, CancelEvent);
        }
    }

    public override void CancelEvent(BaseEventData data)
    {
        base.CancelEvent(data);
        if (messagePanel)
        {
            messagePanel.SetActive(false);
        }
    }

    /// <summary>
    /// ページ移動
    /// </summary>
    /// <param name="data"></param>
    public void PageMoveEvent(BaseEventData data)
    {
        // Reads UI/Navigate directly; only an x of exactly -1 or 1 changes page, so a diagonal
        // such as (0.707, 0.707) does nothing. The sound plays only when the changer reports a
        // move.
        Vector2 move = InputSystem.actions.FindActionMap("UI").FindAction("Navigate").ReadValue<Vector2>();
        if (move.x == -1)
        {
            if (PageContentsChanger.BackSelect())
            {
                SingletonDontDestroy<SoundManager>.Instance.PlaySE("セレクト1");
            }
        }
        else if (move.x == 1)
        {
            if (PageContentsChanger.NextSelect())
            {
                SingletonDontDestroy<SoundManager>.Instance.PlaySE("セレクト1");
            }
        }
    }

    /// <summary>
    /// 表示ページ類
    /// </summary>
    public enum PageContentsKind
    {
        /// <summary>
        /// Kinds of pages the changer switches between.
        /// </summary>
        KeyBord,
        GamePad
    }

    /// <summary>
    /// キーコンフィグ ページチェンジャー
    /// </summary>
    [System.Serializable]
    public class KeyConfigPageContentsChanger : PageContentsChanger<Contents, PageContentsKind>
    {
       
    }
}
