/*
 * Lets a toggle rebind input actions. Turning the toggle on disables it and starts a coroutine
 * that waits for a keyboard key or gamepad button, then offers that key to each configured
 * OverrideInputAction for the matching device. An override is applied only when the key is not a
 * navigation key and no other action in the same map and control scheme already uses it. On
 * success both labels show the new key; either way the toggle is switched off, made interactable
 * and reselected. Mouse input stays off while waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.UI;

public class InputAnyButton : MonoBehaviour
{
    /// <summary>
    /// One rebinding target: an action found by map and action name in InputSystem.actions, plus
    /// the device whose bindings it overrides.
    /// </summary>
    [Serializable]
    public class OverrideInputAction
    {
        [Serializable]
        public enum BindingInputType
        { Keyboard,Gamepad }

        [SerializeField] public string inputActionMapName;
        [SerializeField] public string inputActionName;
        [SerializeField] public BindingInputType bindingInputType;

        public void Init()
        {
             

        }

        /// <summary>
        /// Returns false when the key is rejected as a keyboard navigation key or as a path another
        /// action already uses; otherwise it applies the override and returns true. For example the
        /// keyboard key "space" becomes "&lt;Keyboard&gt;/space" and is checked within the
        /// "Keyboard&amp;Mouse" scheme's binding group.
        /// </summary>
        public bool Apply(string overrideKeyCode)
        {
            var actions = InputSystem.actions;
            var overrideAction = actions.FindActionMap(inputActionMapName, false)
                    .FindAction(inputActionName, false);

            string overridePath = "<" + bindingInputType.ToString() + ">/";

            if (bindingInputType == BindingInputType.Keyboard)
            {

                // ナビゲーションキー 上下左右＆決定＆キャンセルは登録リストから除外
                if(InputActionUtility.GetNavigationKey().Find(x=>x == overrideKeyCode) != null)
                {
                    return false;
                }
                overridePath += overrideKeyCode;




                // KB & mouse のスキームを直接指定（_SchemeNmae と一致させているため定数で OK）
                var kbScheme = actions.FindControlScheme("Keyboard&Mouse").Value;
                if (IsPathAlreadyBound(actions, overridePath, overrideAction , kbScheme.bindingGroup))
                {
                    return false;
                }

                // この action の元の binding を参照
                foreach (var binding in overrideAction.bindings)
                {
                    if (!binding.groups.Contains(kbScheme.bindingGroup))
                        continue;


                    // The break stops after the first binding in the keyboard group, and the
                    // override is matched to that binding by its original path.
                    overrideAction.ApplyBindingOverride(
                        overridePath,
                        group: kbScheme.bindingGroup,
                        path: binding.path
                    );
                    break;
                }

            }
            else if (bindingInputType == BindingInputType.Gamepad)
            {
                // The gamepad key string is mapped back through XKeyCodeString by finding the
                // entry whose value equals it, then converting that entry's key into the control
                // name used in the path.
                var xInputKeycode = InputActionUtility.ConvertBindingKeyCode(InputActionUtility.XKeyCodeString.FirstOrDefault(x => x.Value == overrideKeyCode).Key);

                overridePath = "<" + bindingInputType.ToString() + ">/" + xInputKeycode;


                // Gamepad スキームを直接指定
                var gameScheme = actions.FindControlScheme("Gamepad").Value;


                if (IsPathAlreadyBound(actions, overridePath, overrideAction , gameScheme.bindingGroup))
                {
                    return false;
                }

                // With only a group given, the override applies to this action's bindings in the
                // Gamepad scheme's group rather than to one chosen binding.
                overrideAction.ApplyBindingOverride(
                overridePath,
                 group: gameScheme.bindingGroup
                );
            }
            Debug.Log("Overrid-Apply!");

            if (InputActionUtility.HasOverrideInputAction(actions))
            {
                Debug.Log("hasOverride!!");
            }

            // Reaching here means the key passed the checks; in the keyboard branch this holds
            // even if the action has no binding in the keyboard group and nothing was overridden.
            return true;
        }

        /// <summary>
        /// targetPath をターゲットコントロールに上書きした場合、
        /// group 内の他 Action と重複するかどうか判定する
        /// </summary>
        /// <param name="actions">判定対象の InputActionAsset</param>
        /// <param name="targetPath">上書きしたいコントロールパス（例: "<Keyboard>/space"）</param>
        /// <param name="currentAction">上書き予定の InputAction（重複検出から除外する）</param>
        /// <param name="group">スキームの bindingGroup</param>
        /// <returns>true なら重複あり；false なら重複なし</returns>
        private bool IsPathAlreadyBound(
            InputActionAsset actions,
            string targetPath,
            InputAction currentAction,
            string group)
        {
            // 正規化
            string normalizedTarget = InputActionUtility.GetNormalizedControlPath(targetPath);

            // Only actions in the same map as currentAction are compared, so actions in other maps
            // may share the key. An empty group turns off the scheme filter in step 5.
            var currentMap = currentAction.actionMap;

            // 1) 現在の Action が属する ActionMap のみ対象
            foreach (var map in actions.actionMaps)
            {
                if (map != currentMap)
                    continue;
                // 2) その ActionMap の全 Action
                foreach (var act in map.actions)
                {
                    // 3) その Action のすべての binding
                    for (int i = 0; i < act.bindings.Count; i++)
                    {
                        var b = act.bindings[i];
                        // 4) 合成バインディング（"1DAxis", "2DVector" など）はスキップ
                        if (b.isComposite)
                            continue;

                        // 5) スキーム（bindingGroup）指定がある場合は、その group を含まないとスキップ
                        if (!string.IsNullOrEmpty(group) && !b.groups.Contains(group))
                            continue;

                        // 6) 一番優先される overridePath を使う。空なら path
                        string bindingPath = b.overridePath;
                        // An override set earlier, including one made by Apply, wins over the
                        // authored path, so keys that were already rebound are compared by their
                        // new path.
                        if (string.IsNullOrEmpty(bindingPath))
                            bindingPath = b.path;
                        if (string.IsNullOrEmpty(bindingPath))
                            continue;  // どちらも空ならスキップ

                        // 7) 正規化してから文字列比較
                        if (string.Equals(
                                InputActionUtility.GetNormalizedControlPath(bindingPath),
                                normalizedTarget,
                                StringComparison.OrdinalIgnoreCase)
                        && act != currentAction)
                        {
                            // 同じコントロールパスを既に使用しているアクションを発見
                            return true;
                        }
                    }
                }
            }

            // 重複は検出されませんでした
            return false;
        }

    }

    [SerializeField] private List<OverrideInputAction> _overrideInputActions;

    private List<TextMeshProUGUI> labelTexts;
    private InputAction anyButton;

    public List<OverrideInputAction> OverrideInputActions { get => _overrideInputActions; set => _overrideInputActions = value; }
    [SerializeField] private int _applySETrackNo;
    public int ApplySeTrackNo { get => _applySETrackNo; set => _applySETrackNo = value; }

    /// <summary>
    /// Expects child objects named "Label" and "CheckPanel/ButtonLabel" with TextMeshProUGUI
    /// components; SetLabel writes the same text to both.
    /// </summary>
    private void Awake()
    {
        labelTexts = new List<TextMeshProUGUI>();
        var obj = transform.Find("Label").gameObject;
        labelTexts.Add(obj.GetComponent<TextMeshProUGUI>());
        obj = transform.Find("CheckPanel/ButtonLabel").gameObject;
        labelTexts.Add(obj.GetComponent<TextMeshProUGUI>());

    }

    void Start()
    {
        foreach (var ioa in OverrideInputActions)
        {
            ioa.Init();
        }

        var toggle = gameObject.GetComponent<Toggle>();
        // Only the switch to on is handled. Turning interactable off blocks clicks during the wait
        // and is what OnDisable checks to tell that a wait is running. Setting isOn back to false
        // later fires this listener again, which it ignores.
        toggle.onValueChanged.AddListener((isOn) =>
        {
            if (isOn)
            {
                toggle.interactable = false;

                StartInputAnyKeyWaitEvent();
            }
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// A wait cut off by deactivation (the menu closed) gives mouse input and the toggle back;
    /// at quit the EventSystem may be gone already, and with it the input module.
    /// </summary>
    private void OnDisable()
    {
        var toggle = gameObject.GetComponent<Toggle>();
        // A toggle that is still interactable means no wait was running, so there is nothing to
        // restore.
        if (toggle.interactable || EventSystem.current == null)
            return;
        InputActionUtility.EnableMouse();
        toggle.isOn = false;
        toggle.interactable = true;
    }

    public void StartInputAnyKeyWaitEvent()
    {
        StartCoroutine(InputAnyKeyWait());
    }

    private IEnumerator InputAnyKeyWait()
    {
        // This yield puts the first input check one frame after the frame in which the coroutine
        // started, so the press that switched the toggle on is not read as the new key.
        yield return null;

        // Mouse input is off during the wait; it is turned back on after the loop ends, or in
        // OnDisable when the wait is cut off.
        InputActionUtility.DisablMouse();
        bool isOverrideApplyState = false;
        var keyStr ="";
        // コルーチン上でキー入力を待機＆該当入力は無効に
        while (true)
        {
            
            // ゲームパッドとキーボード入力の両方に対応
            if (InputActionUtility.GamepadAnyButtonDown())
            {
                keyStr = InputActionUtility.GetXInputKeyString();

                if (keyStr != "")
                {
                    foreach (var a in OverrideInputActions.FindAll(x => x.bindingInputType == OverrideInputAction.BindingInputType.Gamepad))
                    {
                        if (a.Apply(keyStr))
                        {
                            isOverrideApplyState = true;
                        }
                    }
                    // When nothing was applied, the loop still ends if any keyboard entry exists,
                    // so a gamepad press on a keyboard widget closes the wait unchanged. With only
                    // gamepad entries it keeps waiting for a key that applies.
                    if (isOverrideApplyState)
                    {
                        break;
                    }
                }
                

                // キーボード用の割当がある場合は ループを抜ける
                if(OverrideInputActions.Find(x=>x.bindingInputType == OverrideInputAction.BindingInputType.Keyboard) != null) break;
            }

            // Input.anyKeyDown comes from the legacy input manager. This branch mirrors the
            // gamepad one: it ends on a successful keyboard override or, failing that, whenever
            // any gamepad entry exists.
            if (Input.anyKeyDown)
            {
                keyStr = InputActionUtility.GetKeyString();

                if (keyStr != "")
                {
                    foreach (var a in OverrideInputActions.FindAll(x => x.bindingInputType == OverrideInputAction.BindingInputType.Keyboard))
                    {
                        if (a.Apply(keyStr))
                        {
                            isOverrideApplyState = true;
                        }
                    }
                    if (isOverrideApplyState)
                    {
                        break;
                    }
                }
                // ゲームパッド用の割当がある場合は ループを抜ける
                if (OverrideInputActions.Find(x => x.bindingInputType == OverrideInputAction.BindingInputType.Gamepad) != null) break;


                
            }


            yield return null;
        }

        // One more frame passes before mouse input and the toggle are restored.
        yield return null;
        InputActionUtility.EnableMouse();

        // keyStr holds the last key read, so the labels change only when an override was applied.
        if (isOverrideApplyState)
        {
            SetLabel(keyStr);
        }

        // トグルオフ & インタラクティブ復帰
        var toggle = this.gameObject.GetComponent<Toggle>();
        toggle.isOn = false;
        toggle.interactable = true;

        // Reselecting the toggle returns keyboard and gamepad focus to it after the wait.
        EventSystem.current.SetSelectedGameObject(toggle.gameObject);

    }

    /// <summary>
    /// If any keyboard entry exists, the label is the key in upper case. Otherwise gamepad names
    /// get a "BT. " prefix, except Select and Start, so "a" shows as "BT. A" and "Start" as
    /// "START".
    /// </summary>
    public void SetLabel(string text)
    {
        foreach (var lblText in labelTexts)
        {
            if (OverrideInputActions.Find(x => x.bindingInputType == OverrideInputAction.BindingInputType.Keyboard) != null)
            {
                lblText.text = text.ToUpper();
            }
            else
            {
                if (text == "Select" || text == "Start")
                {
                    // Gamepad 系は BT. を付けない
                    lblText.text = text.ToUpper();
                }
                else
                {
                    lblText.text = "BT. " + text.ToUpper();
                }
            }
        }

    }

}
