/*
 * Holds a message panel and the text to show in its child "Text" label when a bound element is
 * selected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
public class MessageShowEvent
{
    [SerializeField]private GameObject messagePanel;
    private TextMeshProUGUI messageTmp;

    public GameObject MessagePanel { get => messagePanel; set => messagePanel = value; }
    public TextMeshProUGUI MessageTmp { get => messageTmp; set => messageTmp = value; }
    public string InputText { get => _inputText; set => _inputText = value; }
    public string DefalutText { get => _defalutText; set => _defalutText = value; }

    private string _inputText;
    [SerializeField,TextArea(1,5)] private string _defalutText;
    /// <summary>
    /// Default text is copied only while InputText is null, so text set beforehand is kept. Without
    /// a panel, messageTmp stays unset and SelectEvent does nothing.
    /// </summary>
    public void Init()
    {
        if(_inputText == null)
        {
            _inputText = _defalutText;
        }
        if (!messagePanel) return;

        messageTmp = messagePanel.transform.Find("Text").gameObject.GetComponent<TextMeshProUGUI>();
    }
    public void SelectEvent(BaseEventData baseEventData)
    {
        if (!messageTmp) return;
        messageTmp.text = InputText;
    }
}
