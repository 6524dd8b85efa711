/*
 * A two-button WindowBase dialog whose closing coroutine reports which button was chosen. Close
 * records the EventSystem's current selection before the base close runs. CloseWaitCoroutine waits
 * for the base coroutine, re-enables both buttons, then yields true if the recorded object is
 * button1 and false otherwise. OnDisableInteractions turns both buttons off.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ConfirmDialog : WindowBase {

    //１つ目のボタン
    [SerializeField]
    private GameObject button1;

    //２つ目のボタン
    [SerializeField]
    private GameObject button2;
    
    //選択されていたボタンオブジェクトを保持
    private GameObject selectedObject;


    //プロパティ--------------------------
    public GameObject Button1
    {
        set { button1 = value; }
    }
    
    public GameObject Button2
    {
        set { button2 = value; }
    }
    //-------------------------------------

    //ボタン名を変更
    public void SetButtonText(string trueText, string falseText)
    {
        //ボタンのテキストをセット
        button1.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = trueText;
        button2.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = falseText;
    }


    public override void Close(BaseEventData data)
    {
        // Recorded before base.Close so the result reflects what was selected when closing began.
        selectedObject = EventSystem.current.currentSelectedGameObject;
        
        base.Close(data);
    }

    /// <summary>
    /// 閉じる処理待ちコルーチン
    /// </summary>
    /// <returns></returns>
    public override IEnumerator CloseWaitCoroutine()
    {
        yield return base.CloseWaitCoroutine();

        // Re-enables the buttons turned off by OnDisableInteractions so the dialog can be reused.
        SetButtonsInteractable(true);
        // Yields true only when the selected object is the first button.
        if (selectedObject == button1)
        {
            yield return true;
        }
        else
        {
            yield return false;
        }
    }

    /// <summary>
    /// ボタンの押下可能設定
    /// </summary>
    public void SetButtonsInteractable(bool state)
    {
        // Null checks let the dialog run with either button unassigned.
        if (button1 != null)
        {
            button1.GetComponent<Button>().interactable = state;
        }

        if (button2 != null)
        {
            button2.GetComponent<Button>().interactable = state;
        }
    }
    
    protected override void OnDisableInteractions()
    {
        //ボタンのインタラクションを無効化させる
        Invoke(new System.Action(() => {SetButtonsInteractable(false);}).Method.Name, 0.0f);
    }

}
