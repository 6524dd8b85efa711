/*
 * Keeps a toggle group that allows switching off from ending with no toggle on: when this toggle
 * goes from on to off and the group then reports no active toggle, it turns itself back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour
{
    private Toggle toggle;

    bool _isOn;

    void Start()
    {
        toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(OnValueChanged);
        _isOn = toggle.isOn;
    }

    /// <summary>
    /// Toggle入力を受け取る
    /// </summary>
    /// <param name="isOn">input</param>
    private void OnValueChanged(bool isOn)
    {
        // Groups that forbid switching off already keep one toggle on.
        if (!toggle.group.allowSwitchOff)
            return;

        if (!isOn)
        {
            if(!_isOn)
                return;

            foreach (Toggle tg in toggle.group.ActiveToggles())
            {
                // ,このToggleと一致しない，1つでもtrue ならreturnで返す
                if (this != tg)
                    return;
            }
            toggle.isOn = true;
        }
        _isOn = toggle.isOn;
    }

}
