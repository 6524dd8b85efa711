/*
 * Shows a popup with a five-second countdown that closes itself when time runs out. Open resets
 * the count, plays the FadeIn state and, once it finishes, starts the countdown and turns
 * navigation events on; Close plays FadeOut, turns navigation events off and deactivates the
 * object afterwards. IsAnimation is set while either fade runs, so Open and Close are ignored
 * until it clears.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TimeLimitSelectButton : MonoBehaviour
{
    [SerializeField]
    GameObject firstSelect;
    public GameObject FirstSelect { set { firstSelect = value; } }

    GameObject selectedObject;
    public GameObject SelectedObject
    {
        get { return selectedObject; }
        set { selectedObject = value; }
    }

    Animator animator;

    bool _isAnimation; // アニメーション中はtrue
    public bool IsOpen => gameObject.activeSelf;
    public bool IsAnimation { get { return _isAnimation; } set { _isAnimation = value; } }

    InputSystem_Actions inputActions;

    int _timeCount;
    public int TimeCount { 
        get { return _timeCount; } 
        set {  _timeCount = value; } 
    }

    TextMeshProUGUI textTime;

    private void Awake()
    {
        animator = GetComponent<Animator>();

        textTime = transform.Find("TextTime").GetComponent<TextMeshProUGUI>();

        inputActions = new InputSystem_Actions();

        // Open uses animator and textTime from here, so Awake has to run before the first Open.
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        inputActions.Enable();
    }

    private void OnDisable()
    {
        inputActions.Disable();
    }

    private void OnDestroy()
    {
        inputActions.Dispose();
    }

    void Start()
    {
        selectedObject = null;
        EventSystem.current.SetSelectedGameObject(firstSelect);

        // Countdown always starts from 5 seconds; Open sets it again for each reopening.
        _timeCount = 5;
        textTime.text = _timeCount.ToString("0");
    }

    private void Update()
    {
        if (EventSystem.current.currentSelectedGameObject == null) {

            // Pressing a direction while nothing is focused puts focus back on firstSelect.
            if (inputActions.UI.Navigate.WasPressedThisFrame())
                EventSystem.current.SetSelectedGameObject(firstSelect);
        }
    }

    public void Open()
    {
        if (IsOpen || IsAnimation) return;

        _timeCount = 5;
        textTime.text = _timeCount.ToString("0");
        gameObject.SetActive(true);
        animator.SetBool("Open", true);
        StartCoroutine(WaitAnimation("FadeIn", () => {
            StartCoroutine(CountDown());
            EventSystem.current.sendNavigationEvents = true; }));
    }

    // 閉じるボタン
    public void Close(BaseEventData data)
    {
        // The selection is stored even when the close is then refused.
        if(data != null) selectedObject = data.selectedObject; 
        if (!IsOpen || IsAnimation) return;
        animator.SetBool("Open", false);
        SingletonDontDestroy<SoundManager>.Instance.PlaySE("セレクト1");
        StartCoroutine(WaitAnimation("FadeOut", () => { gameObject.SetActive(false); }));
        EventSystem.current.sendNavigationEvents = false;
    }

    //　項目の選択
    public void Select(BaseEventData data)
    {
        // The first pick after Start has no previous selection, so it plays no sound.
        if(selectedObject != null)
             SingletonDontDestroy<SoundManager>.Instance.PlaySE("セレクト1");
        selectedObject = data.selectedObject;
    }

    IEnumerator CountDown()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            // From 5, the text shows 4, 3, 2, 1, 0 a second apart; one more second later
            // Close(null) runs, about six seconds after FadeIn ends.
            _timeCount--;
            textTime.text = _timeCount.ToString("0");
            if (_timeCount <= 0)
            {
                yield return new WaitForSeconds(1);
                Close(null);
                break;
            }
            yield return null;
        }
    }

    // アニメーション完了を待つコルーチン
    private IEnumerator WaitAnimation(string stateName, UnityAction action = null)
    {
        // Set before the first yield, so Open or Close called later in the same frame is already
        // refused.
        IsAnimation = true;
        // normalizedTime >= 1.0f は、アニメーションが1回再生された場合
        yield return new WaitUntil(() => {
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            return stateInfo.IsName(stateName) && stateInfo.normalizedTime >= 1f;
        });
        IsAnimation = false;
        // The action runs after IsAnimation is cleared, so it may itself call Open or Close.
        if(action != null)
            action();
    }
}
