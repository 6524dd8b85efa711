using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SoundConfigContents : Contents
{
    [SerializeField]
    private GameObject messagePanel;

    public GameObject MessagePanel { get { return messagePanel; } set { messagePanel = value; } }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        // The panel is hidden until SelectFirst shows it and hidden again on cancel.
        if(messagePanel)
        {
            messagePanel.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void SelectFirst()
    {
        base.SelectFirst();

        if (messagePanel)
        {
            messagePanel.SetActive(true);
        }
    }

    public override void SetCancelEvent(Selectable selected)
    {
        // This class's own CancelEvent is registered, so cancelling also hides the panel.
        SetCancelEvent(selected, CancelEvent);
    }

    public override void CancelEvent(BaseEventData data)
    {
        base.CancelEvent(data);

        if (messagePanel)
        {
            messagePanel.SetActive(false);
        }
    }
}
