/*
 * At Awake, wires the events set in the Inspector into this GameObject's EventTrigger through
 * EventTriggerUtility.Attach. Each SoundPlayEvent is first bound to this button and attached under
 * its own trigger type. The message event is attached under Select. Both flags are checked only at
 * Awake, so changing them later through the properties adds or removes nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 各ボタンに付けるコンポーネント、ボタン押下時に各イベントを発生させる
/// チェックが付いていればUIメッセージ表示と効果音再生が起動する
/// </summary>
public class ButtonEvent : MonoBehaviour, ISelectHandler
{
    //音声を再生できるボタンチェック
    [SerializeField]
    private bool _isSoundPlayable;

    //--------------------------
    //効果音再生イベントの設定
    [SerializeField] 
    private List<SoundPlayEvent> _soundPlayEvents;

    //UIメッセージの表示できる設定のチェック
    [SerializeField]
    private bool _isMessageShowable;

    //ボタンの説明をUIに表示させる設定
    [SerializeField]
    private MessageShowEvent _messageShowEvent;
    
    /* プロパティ -------------------------------------------------------*/
    public bool IsSoundPlayable
    {
        get { return _isSoundPlayable; }
        set { _isSoundPlayable = value; }
    }
    public List<SoundPlayEvent> SoundPlayEvents
    {
        get { return _soundPlayEvents; }
        set { _soundPlayEvents = value; }
    }
    public bool IsMessageShowable
    {
        get { return _isMessageShowable; }
        set { _isMessageShowable = value; }
    }
    public MessageShowEvent MessageShowEvent
    {
        get { return _messageShowEvent; }
        set { _messageShowEvent = value; }
    }
    //-------------------------------------

    private void Awake()
    {
        // Init runs even when IsMessageShowable is false, so _messageShowEvent must be assigned on
        // every button using this component.
        MessageShowEvent.Init();
        
        // Both branches fetch an EventTrigger from the same GameObject, so one must be present
        // whenever either flag is on.
        if(IsSoundPlayable)
        {
            //ボタンのインスペクタ画面で設定したイベントを
            //ボタンコンポネントの関数として動的に追加する
            EventTrigger eventTrigger = GetComponent<EventTrigger>();
        
            //ボタンイベント取得
            foreach (SoundPlayEvent soundPlayEvent in _soundPlayEvents)
            {
                //ボタンを設定
                soundPlayEvent.Button = gameObject;
                //関数追加
                EventTriggerUtility.Attach(eventTrigger,soundPlayEvent.PlayEvent,soundPlayEvent.Type);
            }
        }
        
        // The message handler is always attached under EventTriggerType.Select, whatever type the
        // sound events use.
        if (IsMessageShowable)
        {
            //Canvasにボタンの説明文を出すコンポーネントをアタッチする
            EventTrigger eventTrigger = GetComponent<EventTrigger>();
            //メッセージが選ばれた時にUIのメッセージを変更するイベントを追加
            EventTriggerUtility.Attach(eventTrigger, MessageShowEvent.SelectEvent, EventTriggerType.Select);
        }
        
    }

    void Start()
    {
    }
    
    /// <summary>
    /// Unity calls this through ISelectHandler when this object becomes selected; it returns early
    /// when sound is off or no list is assigned.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        if (!IsSoundPlayable || SoundPlayEvents == null)
            return;
    
        //Selectイベントの取得
        SoundPlayEvents.Find(e => e.Type == EventTriggerType.Move || e.Type == EventTriggerType.Select);
    }
}
