/*
 * A WindowBase dialog that can be made impossible to close. When HasCloseButton is set to false,
 * either through the property or before Awake, HideCloseButton runs. It moves the initial
 * selection to the frame button, turns that button's interactability off, deactivates the close
 * button and shrinks the "AlertPanel" child by the close button's height.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertDialog : WindowBase
{
    //アラートウィンドウが閉じれるがどうか
    private bool _hasCloseButton = true;

    //ウィンドウが出た時に開かれている選択個所が変更になる
    [SerializeField]
    private GameObject frameButton;

    //閉じるボタン
    [SerializeField]
    private GameObject closeButton;

    /* プロパティ -------------------------------------------------------*/
    public bool HasCloseButton
    {
        // Setting true only stores the flag; a close button that was already hidden is not shown
        // again.
        set
        {
            _hasCloseButton = value;

            if (!_hasCloseButton)
            {
                //ウィンドウが閉じれなくされた場合は常に開かれたままになる
                //閉じるボタンも表示させない
                HideCloseButton();
            }
        }
    }

    public GameObject FrameButton
    {
        set { frameButton = value; }
    }

    public GameObject CloseButton
    {
        set { closeButton = value; }
    }
    //-------------------------------------
    public override void Awake()
    {
        base.Awake();
        
        if (!_hasCloseButton)
        {
            //Closeを使用しないなら最初から非アクティブ
            HideCloseButton();
        }
    }

    public void HideCloseButton()
    {
        // FirstSelected belongs to WindowBase; pointing it at the frame button leaves a selection
        // target once the close button is gone.
        FirstSelected = frameButton;
        // Interactability mirrors the flag, so with closing disabled (false) the frame button
        // becomes non-interactable.
        frameButton.GetComponent<Button>().interactable = !_hasCloseButton;
        // Once hidden, the panel has already lost the close button's height.
        if (!closeButton.activeSelf)
            return;
        closeButton.SetActive(false);
        
        RectTransform rt = closeButton.GetComponent<RectTransform>();
        float closeButtonHeight = rt.rect.height;
        // Needs a child named "AlertPanel"; the panel loses the close button's height, e.g. 300 −
        // 60 = 240.
        rt = transform.Find("AlertPanel").GetComponent<RectTransform>();
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rt.rect.height - closeButtonHeight);
        
    }
}
