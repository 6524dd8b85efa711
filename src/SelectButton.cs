/*
 * Runs a two-button popup that hides itself in Awake, opens and closes through the Animator bool
 * "Open", and plays a select sound as focus moves. Open activates the object and turns EventSystem
 * navigation events on once the FadeIn state has finished. Close turns them off at once and
 * deactivates the object after FadeOut. IsAnimation is set while either transition runs, and Open,
 * Close and the reselect in Update are ignored until it clears.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class SelectButton : MonoBehaviour
{
    [SerializeField] private GameObject firstSelect;
    private GameObject selectedObject;
    [SerializeField] private bool _isSelectLoopable;

    private InputSystem_Actions inputActions;

    private Animator animator;
    private bool _isAnimation;
    [SerializeField] private GameObject button1;
    [SerializeField] private GameObject button2;



    public GameObject FirstSelect { set => firstSelect = value; }
    public GameObject SelectedObject { get => selectedObject; set => selectedObject = value; }
    public bool IsSelectLoopable { set => _isSelectLoopable = value; }
    public bool IsOpen { get => gameObject.activeSelf; }
    public bool IsAnimation { get => _isAnimation; set => _isAnimation = value; }

    public GameObject Button1 { set => button1 = value; }
    public GameObject Button2 { set => button2 = value; }

    /// <summary>
    /// Button1 gets the first text and Button2 the second; each needs a child named "Text" with a
    /// TextMeshProUGUI.
    /// </summary>
    public void SetButtonText(string trueText,string falseText)
    {
        button1.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = trueText;
        button2.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = falseText;
    }

    void Awake()
    {
        animator = GetComponent<Animator>();
        // Created here because OnEnable and OnDisable enable and disable it.
        inputActions = new InputSystem_Actions();
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        inputActions.Enable();
    }
    void OnDisable()
    {
        inputActions.Disable();
    }

    //// Start is called once before the first execution of Update after the MonoBehaviour is created
    private void Start()
    {
        // Start runs only on the first frame the popup is active, so the cleared selection and the
        // looping navigation are set up once, not on every Open.
        selectedObject = null;
        EventSystem.current.SetSelectedGameObject(firstSelect);

        if (_isSelectLoopable)
        {
            SelectLoop();
        }
    }

    //// Update is called once per frame
    void Update()
    {
        // When the popup is open and idle but nothing is selected, a Navigate press selects
        // firstSelect again.
        if (IsOpen && !IsAnimation && EventSystem.current.currentSelectedGameObject == null)
        {
            if (inputActions.UI.Navigate.WasPressedThisFrame())
            {
                EventSystem.current.SetSelectedGameObject(firstSelect);
            }
        }
    }

    /// <summary>
    /// 子ゲームオブジェクトのSelectableコンポーネントをループさせるメソッド
    /// </summary>
    private void SelectLoop()
    {
        //　指定した親以下のSelectableを取得
        var children = GetComponentsInChildren<Selectable>();
        for (int i = 0; i < children.Length; i++)
        {
            var naviModel = children[i].navigation;
            if (naviModel.mode == Navigation.Mode.Automatic)
            {
                // たまにされるから無視する
                continue;
            }
            if (naviModel.mode == Navigation.Mode.Vertical)
            {
                naviModel.mode = Navigation.Mode.Explicit;
                //　上下へのナビゲーションを実装
                //　上に向かっている場合
                naviModel.selectOnUp = children[i == 0 ? children.Length - 1 : i - 1];
                // With three children, child 0 gets up = child 2 and down = child 1, and child 2
                // gets down = child 0, in GetComponentsInChildren order.
                naviModel.selectOnDown = children[(i + 1) % children.Length];
            }
            else if (naviModel.mode == Navigation.Mode.Horizontal)
            {
                naviModel.mode = Navigation.Mode.Explicit;
                //　横へのナビゲーションを実装
                //　左に向かっている場合
                naviModel.selectOnLeft = children[i == 0 ? children.Length - 1 : i - 1];
                naviModel.selectOnRight = children[(i + 1) % children.Length];
            }
            // Navigation is a struct, so the edited copy must be assigned back. Explicit or None
            // modes are written back unchanged.
            children[i].navigation = naviModel;
        }
    }

    public void Open()
    {
        if (IsOpen || IsAnimation) return;
        gameObject.SetActive(true);

        animator.SetBool("Open", true);

        StartCoroutine(WaitAnimation(nameof(Estate.FadeIn), () => {

            EventSystem.current.sendNavigationEvents = true;
        }));
    }

    public void Close(BaseEventData data)
    {
        // The selection is recorded even when the close is refused.
        selectedObject = data.selectedObject;
        
        if (!IsOpen || IsAnimation) return;

        SingletonDontDestroy<SoundManager>.Instance.PlaySE("セレクト1");


        animator.SetBool("Open", false);
        SingletonDontDestroy<SoundManager>.Instance.PlaySE("セレクト1");

        StartCoroutine(WaitAnimation(nameof(Estate.FadeOut), () => {
            gameObject.SetActive(false);
        }));


        // Navigation events stop as soon as closing starts, before the fade-out ends.
        EventSystem.current.sendNavigationEvents = false;
    }

    public void Select(BaseEventData data)
    {
        // No sound plays while no previous selection is recorded, as after Start clears it.
        if (selectedObject != null)
        {
            SingletonDontDestroy<SoundManager>.Instance.PlaySE("セレクト1");
        }

        selectedObject = data.selectedObject;
    }

    private IEnumerator WaitAnimation(string stateName, UnityAction action = null)
    {
        IsAnimation = true;
        // Waits until animator layer 0 is in the named state and its normalized time has reached
        // 1, meaning at least one full play.
        yield return new WaitUntil(() =>
        {
            var stateinfo = animator.GetCurrentAnimatorStateInfo(0);
            return stateinfo.IsName(stateName) && stateinfo.normalizedTime >= 1;
        });
        IsAnimation = false;
        action?.Invoke();

    }
}
