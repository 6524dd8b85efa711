/*
 * Holds one panel of selectable UI: the Selectable to focus when it opens, the one to return to on
 * cancel, and the buttons whose EventTrigger components get a Cancel handler. SetCancelEvent
 * stores the cancel target that CancelEvent later selects, so it must run first. Both SelectFirst
 * and CancelEvent move the EventSystem selection 0.01 seconds later through Invoke rather than at
 * once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Contents : MonoBehaviour
{

    [SerializeField] private Selectable firstSelected;
    private Selectable cancelSelected;
    [SerializeField] private List<Selectable> buttons;

    public Selectable FirstSelected { get => firstSelected; set => firstSelected = value; }
    public Selectable CancelSelected { get => cancelSelected; set => cancelSelected = value; }
    public List<Selectable> Buttons { get => buttons; set => buttons = value; }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Does nothing when FirstSelected is unset; otherwise the selection change is handed to Invoke
    /// by its delegate's method name, with a 0.01 second delay.
    /// </summary>
    public virtual void SelectFirst()
    {
        Debug.Log("Contents:SelectFirst");
        if (FirstSelected)
        {
            Invoke(new Action(() => {
                EventSystem.current.SetSelectedGameObject(FirstSelected.gameObject);
            }).Method.Name, 0.01f);
        }
    }

    /// <summary>
    /// Each call adds one more listener, and a button that already has a Cancel entry gets it
    /// appended, so calling this twice runs the action twice per cancel. Every listed button needs
    /// an EventTrigger component.
    /// </summary>
    public void SetCancelEvent(Selectable selected,Action<BaseEventData> action)
    {
        CancelSelected = selected;
        foreach (var btn in Buttons)
        {

            var trigger = btn.GetComponent<EventTrigger>();
            var entry = trigger.triggers.Find(x => x.eventID == EventTriggerType.Cancel);
            if (entry == null)
            {
                entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.Cancel;
                entry.callback.AddListener(x => { action(x); });
                trigger.triggers.Add(entry);
            }
            else
            {
                entry.callback.AddListener(x => { action(x); });
            }
        }
    }
    /// <summary>
    /// Same as the overload above, except that the listener calls the virtual CancelEvent, so
    /// subclasses can change what a cancel does.
    /// </summary>
    public virtual void SetCancelEvent(Selectable selected)
    {
        CancelSelected = selected;
        foreach (var btn in Buttons)
        {

            var trigger = btn.GetComponent<EventTrigger>();
            var entry = trigger.triggers.Find(x => x.eventID == EventTriggerType.Cancel);
            if (entry == null)
            {
                entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.Cancel;
                entry.callback.AddListener(x => { CancelEvent(x); });
                trigger.triggers.Add(entry);
            }
            else
            {
                entry.callback.AddListener(x => { CancelEvent(x); });
            }
        }
    }

    public virtual void CancelEvent(BaseEventData data)
    {
        Invoke(new Action(() => {
            EventSystem.current.SetSelectedGameObject(cancelSelected.gameObject);
            // SetIsOnWithoutNotify turns the toggle off without calling its onValueChanged
            // listeners.
            if (cancelSelected is Toggle toggle)
            {
                // アニメーションを無視してOFF状態に
                toggle.SetIsOnWithoutNotify(false);
            }
        }).Method.Name, 0.01f); // 空フレーム待機
    }

    public virtual void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }
}
