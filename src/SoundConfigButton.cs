/*
 * Drives one on/off toggle pair for BGM or SE muting on the SoundManager singleton. Start wires
 * the listeners, where turning onToggle on unmutes and turning offToggle on mutes, and then calls
 * Init, which sets offToggle from the current mute state and turns the parent toggle off.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundConfigButton : MonoBehaviour
{
    [SerializeField]
    public Toggle parentToggle;
    [SerializeField]
    public Toggle onToggle;
    [SerializeField]
    public Toggle offToggle;

    [SerializeField]
    private SoundMuteEventType _muteEventType;

    public enum SoundMuteEventType
    {
        BGM,
        SE
    }

    public SoundMuteEventType MuteEventType { get { return _muteEventType; } set { _muteEventType = value; } }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        // Each listener acts only when its toggle turns on; a toggle turning off calls nothing.
        onToggle.onValueChanged.AddListener((bool isOn) =>
        {
            if (isOn)
            {
                SoundMuteOffEvent();
            }
        });
        offToggle.onValueChanged.AddListener((bool isOn) =>
        {
            if (isOn)
            {
                SoundMuteOnEvent();
            }
        });

        // Init runs after the listeners are attached, so when it turns offToggle on,
        // SoundMuteOnEvent fires and sets the mute flag that is already true.
        Init();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        // When the sound is not muted nothing is set here, and the toggles keep their serialized
        // state.
        if(MuteEventType == SoundMuteEventType.BGM)
        {
            if(SingletonDontDestroy<SoundManager>.Instance.IsBgmMuted)
            {
                offToggle.isOn = true;
            }
        }
        else if(MuteEventType == SoundMuteEventType.SE)
        {
            if(SingletonDontDestroy<SoundManager>.Instance.IsSEMuted)
            {
                offToggle.isOn = true;
            }
        }

        // The parent toggle always starts off after initialization.
        parentToggle.isOn = false;
    }

    public void SoundMuteOnEvent()
    {
        if (MuteEventType == SoundMuteEventType.BGM)
        {
            SingletonDontDestroy<SoundManager>.Instance.IsBgmMuted = true;
        }
        else if (MuteEventType == SoundMuteEventType.SE)
        {
            SingletonDontDestroy<SoundManager>.Instance.IsSEMuted = true;
        }
    }

    public void SoundMuteOffEvent()
    {
        if(MuteEventType == SoundMuteEventType.BGM)
        {
            SingletonDontDestroy<SoundManager>.Instance.IsBgmMuted = false;
        }
        else if(MuteEventType == SoundMuteEventType.SE)
        {
            SingletonDontDestroy<SoundManager>.Instance.IsSEMuted = false;
        }
    }
}
