/*
 * Pairs an EventTrigger event type with a sound track number and plays it through the SoundManager
 * singleton.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.Serializable]
public class SoundPlayEvent
{
    [SerializeField] private EventTriggerType _type;
    [SerializeField] private int _trackNo;
    private GameObject button;

    public EventTriggerType Type { get => _type; set => _type = value; }
    public int TrackNo { get => _trackNo; set => _trackNo = value; }
    public GameObject Button { set => button = value; }

    /// <summary>
    /// Needs Button set first. Nothing plays for a Button component that is not interactable, nor
    /// for a Move event whose selected object is this button.
    /// </summary>
    public void PlayEvent(BaseEventData baseEventData)
    {
        var b = button.GetComponent<Button>();
        if (b != null && !b.IsInteractable())
        {
            return;
        }
        if (_type == EventTriggerType.Move)
        {
            if (button == baseEventData.selectedObject)
            {
                return;
            }
        }

        SingletonDontDestroy<SoundManager>.Instance.PlaySE(_trackNo);

    }

    /// <summary>
    /// Plays only when targetType matches Type, and returns whether it did.
    /// </summary>
    public bool TryPlaySE(EventTriggerType targetType)
    {
        if (Type == targetType)
        {
            SingletonDontDestroy<SoundManager>.Instance.PlaySE(TrackNo);
            return true;
        }
        return false;
    }

}
