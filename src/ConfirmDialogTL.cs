/*
 * A confirm dialog with a visible countdown that closes itself. Each Open resets the count to five
 * and shows the window. After the "FadeIn" animation, or on the next Invoke without an animator,
 * it starts CountDownCoroutine and selects FirstSelected. The coroutine lowers the count once per
 * second, updates textTime, and closes the dialog one second after reaching zero. It stops early
 * if the window is closed another way.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class ConfirmDialogTL : ConfirmDialog {

    /// <summary>
    /// Remaining seconds, shown in textTime with format "0".
    /// </summary>
    private int _timeCount;  
    
    [SerializeField]
    private TMPro.TextMeshProUGUI textTime;
    
    
    /* プロパティ -------------------------------------------------------*/
    public int TimeCount
    {
        get { return _timeCount; }
        set { _timeCount = value; }
    }
    
    public TMPro.TextMeshProUGUI TextTime
    {
        get { return textTime; }
        set { textTime = value; }
    }
    //-------------------------------------

    

    private void Start()
    {
        //指定したゲームオブジェクトを選択状態にする
        EventSystem.current.SetSelectedGameObject(FirstSelected);
        
        //初期は５秒にする
        TimeCount = 5;
        //作成したカウントのテキストを更新
        textTime.text = TimeCount.ToString("0");
    }

	/// <summary>
	/// ダイアログ(ウィンドウ)を開く.
	/// </summary>
	public override void Open()
    {
        // 開いていたら無視
        if (IsOpen || IsAnimation)
            return;

        // Each opening counts down from five again.
        TimeCount = 5;
        textTime.text = TimeCount.ToString("0");
        gameObject.SetActive(true);

        // アニメーションオブジェクトがあったら
        if (HasAnimatable && Animator)
        {
            // The previous selection is stored before FirstSelected replaces it.
            OldSelected = EventSystem.current.currentSelectedGameObject;
            Animator.SetBool("Open",true);
            // The countdown starts only after the fade-in, so the five seconds begin when the
            // dialog is fully shown.
            StartCoroutine(WaitAnimation("FadeIn",()=>
            {
                StartCoroutine(CountDownCoroutine());
                //指定したゲームオブジェクトを選択状態にする
                EventSystem.current.SetSelectedGameObject(FirstSelected);
            }));
        }
        else
        {
            OldSelected = EventSystem.current.currentSelectedGameObject;
            Invoke(new System.Action(() =>
                {
                    StartCoroutine(CountDownCoroutine());
                    //指定したゲームオブジェクトを選択状態にする
                    EventSystem.current.SetSelectedGameObject(FirstSelected);
                }).Method.Name,
                0.0f);
        }
    }

    /// <summary>
    /// カウントタイム
    /// </summary>
    /// <returns></returns>
    private IEnumerator CountDownCoroutine()
    {
        // Trace from 5: the texts 4, 3, 2, 1 and 0 appear once a second; after one more second
        // Close(null) runs, about six seconds after the countdown starts.
        while (true)
        {
            yield return new WaitForSeconds(1);
            //カウント減らす。
            _timeCount--;
            //カウントのテキストを更新
            textTime.text = TimeCount.ToString("0");
        
            if (_timeCount <= 0)
            {
                yield return new WaitForSeconds(1);
                // The inherited Close records the current selection, so the result is true only if
                // button1 is selected at that moment.
                Close(null);
                break;
            }
            // After an outside close, the coroutine still wakes once more, decrements and redraws,
            // and only then ends here.
            if (!IsOpen)
                yield break;

            yield return null;
        }
    }
}
