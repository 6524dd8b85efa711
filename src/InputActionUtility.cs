/*
 * Static helpers around Unity's Input System and the legacy Input manager. Binding overrides of an
 * InputActionAsset are serialized to JSON and written to, or read from, a file in the persistent
 * data path or a given folder. Gamepad buttons are mapped between enum values, control-path names
 * and short labels, and the key or gamepad button pressed now is turned into a display string. It
 * also detaches the UI input module's left-click action, keeping the reference in a static
 * dictionary so EnableMouse can put it back; DisablMouse must run first for anything to be
 * restored.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.UI;

public static class InputActionUtility
{
    /// <summary>
    /// Labels for keys that GetKeyString reports by name instead of by typed character; left and
    /// right modifiers share one label, so "Shift" does not tell which side was pressed.
    /// </summary>
    private static Dictionary<KeyCode, string> KeyCodeString = new()
    {
        {KeyCode.Tab,"Tab" },
        {KeyCode.Return,"Enter" },
        {KeyCode.Space,"Space" },
        {KeyCode.Delete,"Delete" },
        {KeyCode.Insert,"Insert" },
        {KeyCode.F1,"F1" },
        {KeyCode.F2,"F2" },
        {KeyCode.F3,"F3" },
        {KeyCode.F4,"F4" },
        {KeyCode.F5,"F5" },
        {KeyCode.F6,"F6" },
        {KeyCode.F7,"F7" },
        {KeyCode.F8,"F8" },
        {KeyCode.F9,"F9" },
        {KeyCode.F10,"F10" },
        {KeyCode.F11,"F11" },
        {KeyCode.F12,"F12" },
        {KeyCode.RightShift,"Shift" },
        {KeyCode.LeftShift,"Shift" },
        {KeyCode.RightControl,"Control" },
        {KeyCode.LeftControl,"Control" },
        {KeyCode.RightAlt,"Alt" },
        {KeyCode.LeftAlt,"Alt" },
    };

    /// <summary>
    /// Labels for the ten buttons GetXInputKeyString scans, e.g. South gives "A" and East gives
    /// "B"; the dictionary is public and mutable, and adding an entry extends that scan.
    /// </summary>
    public static Dictionary<GamepadButton, string> XKeyCodeString = new()
    {
        {GamepadButton.South,"A" },
        {GamepadButton.East,"B" },
        {GamepadButton.West,"X" },
        {GamepadButton.North,"Y" },
        {GamepadButton.LeftShoulder,"LB" },
        {GamepadButton.RightShoulder,"RB" },
        {GamepadButton.LeftTrigger,"LT" },
        {GamepadButton.RightTrigger,"RT" },
        {GamepadButton.Select,"Select" },
        {GamepadButton.Start,"Start" },   
    };

    /// <summary>
    /// Holds the click action reference detached by DisablMouse; only the "leftClick" key is ever
    /// written or read.
    /// </summary>
    private static Dictionary<string, InputActionReference> MouseDisables = new Dictionary<string, InputActionReference>() { };

    /// <summary>
    /// 上書きされたアクションのかどうかを返す
    /// </summary>
    /// <param name="asset"></param>
    /// <returns></returns>
    public static bool HasOverrideInputAction(InputActionAsset asset)
    {
        // Returns on the first overridden binding, so an asset with no overridden bindings, or
        // with no bindings at all, yields false.
        foreach (var b in asset.bindings)
        {
            if (b.hasOverrides)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 上書きされたInputActionを保存する
    /// </summary>
    /// <param name="asset"></param>
    /// <param name="fileName"></param>
    public static void SaveOverrideInputAction(InputActionAsset asset, string fileName)
    {
        // The JSON holds only the overridden bindings, not the whole asset.
        var json = asset.SaveBindingOverridesAsJson();
        SaveOverrideInputAction(json, fileName);
    }

    /// <summary>
    /// json形式で保存
    /// </summary>
    /// <param name="json"></param>
    /// <param name="fileName"></param>
    private static void SaveOverrideInputAction(string json, string fileName)
    {
        var settingPath = Path.Combine(Application.persistentDataPath, fileName);
        // Overwrites any existing file of that name; unlike the load method, the folder is always
        // the persistent data path.
        File.WriteAllText(settingPath, json);
    }

    /// <summary>
    /// ロードしてアクションを上書きする
    /// </summary>
    /// <param name="asset"></param>
    /// <param name="fileName"></param>
    /// <param name="folderPath"></param>
    public static bool LoadOverrideInputAction(InputActionAsset asset, string fileName, string folderPath = "persistentDataPath")
    {
        // The literal "persistentDataPath" is a sentinel default that means
        // Application.persistentDataPath; any other value is used as a real folder.
        if (folderPath == "persistentDataPath"){
            folderPath = Application.persistentDataPath;
        }
        var settingPath = Path.Combine(folderPath, fileName);

        // 設定が保存されているかを判定し、保存されている場合は読み込みを行う
        if (File.Exists(settingPath))
        {
            var json = File.ReadAllText(settingPath);
            // Applies the stored overrides onto the asset's current bindings; a missing file
            // leaves the asset untouched and returns false.
            asset.LoadBindingOverridesFromJson(json);
            return true;
        }

        return false;
    }

    public static GamepadButton ConvertXKeyCode(string bindingName)
    {
        // Strips the lowercase "button" substring and parses case-insensitively, so "buttonSouth"
        // becomes "South" and then GamepadButton.South, and "leftShoulder" parses as it is; a name
        // matching no enum member makes Enum.Parse throw.
        var t = bindingName.Replace("button", "");
        return (GamepadButton)System.Enum.Parse(typeof(GamepadButton), t, true);
    }

    public static string ConvertBindingKeyCode(GamepadButton gamepadButton)
    {
        // Inverse of ConvertXKeyCode for the ten labelled buttons, e.g. East gives "buttonEast",
        // which ConvertXKeyCode turns back into East.
        switch (gamepadButton)
        {
            case GamepadButton.South:
                return "buttonSouth";
            case GamepadButton.East:
                return "buttonEast";
            case GamepadButton.West:
                return "buttonWest";
            case GamepadButton.North:
                return "buttonNorth";
            case GamepadButton.LeftShoulder:
                return "leftShoulder";
            case GamepadButton.RightShoulder:
                return "rightShoulder";
            case GamepadButton.LeftTrigger:
                return "leftTrigger";
            case GamepadButton.RightTrigger:
                return "rightTrigger";
            case GamepadButton.Select:
                return "select";
            case GamepadButton.Start:
                return "start";
            default:
                // Any other button falls back to its lowercased enum name, e.g. LeftStick gives
                // "leftstick".
                return gamepadButton.ToString().ToLower();
        }
    }

    public static string GetKeyString()
    {
        var res = "";

        // Uses the legacy Input manager, so a string is produced only on a frame where some key
        // went down; other frames give "".
        if (Input.anyKeyDown)
        {
            // The loop never breaks, so when several listed keys are held, the last match in the
            // dictionary's enumeration wins.
            foreach (var k in KeyCodeString)
            {
                if (Input.GetKey(k.Key))
                {
                    res = k.Value;
                }
            }

            // Only when no named key matched does it fall back to the characters typed this frame.
            if (res == "")
            {
                string str = Input.inputString;
                // Both branches break, so only the first character is examined: backspace, tab,
                // newline or carriage return gives "", anything else becomes the result, e.g.
                // typed "ab" yields "a".
                foreach (char c in str)
                {
                    if (c == "\b"[0] ||
                        c == "\t"[0] ||
                        c == "\n"[0] ||
                        c == "\r"[0])
                        break;
                    else
                    {
                        res += c;
                        break;
                    }
                }
            }
        }

        return res;
    }

    public static string GetXInputKeyString()
    {
        string res = "";

        // Without a current gamepad the result is the empty string.
        if (Gamepad.current == null)
            return res;

        foreach (var button in InputActionUtility.XKeyCodeString)
        {
            var button_control = Gamepad.current[button.Key];
            if (button_control != null)
            {
                // A button counts if it went down this frame, is held, or reads above 0.05, so a
                // lightly pulled trigger also registers.
                bool isButton = button_control is ButtonControl && (
                                    button_control.wasPressedThisFrame
                                    || button_control.isPressed
                                    || button_control.ReadValue() > 0.05f
                                    );

                if (isButton)
                {
                    res = button.Value;
                    // Stops at the first match, so with several buttons held the one earlier in
                    // XKeyCodeString's enumeration wins, unlike GetKeyString.
                    break;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// 押されているキーの返却
    /// </summary>
    /// <returns></returns>
    public static bool GamepadAnyButtonDown()
    {
        if (Gamepad.current == null)
            return false;

        // Only the gamepad's direct children are scanned, and the exact-type test skips any
        // control whose type is a subclass of ButtonControl.
        foreach (var control_c in Gamepad.current.children)
        {
            if (control_c.GetType() == typeof(ButtonControl))
            {
                // Looks the same control up by name as a typed ButtonControl to read
                // wasPressedThisFrame, so a button that is only held does not count.
                var t = Gamepad.current.GetChildControl<ButtonControl>(control_c.name);
                if (t.wasPressedThisFrame)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Action:Navigateのキーボードキー取得
    /// </summary>
    /// <returns></returns>
    public static List<string> GetNavigationKey()
    {
        List<string> lists = new List<string>();

        // A "Navigate" action must exist in the project-wide actions asset, since the result is
        // iterated with no null check.
        InputAction action = InputSystem.actions.FindAction("Navigate");
        foreach (var binding in action.bindings)
        {
            // Splits a binding path into components, e.g. "<Keyboard>/upArrow" gives layout
            // "Keyboard" and then name "upArrow", which is added; keyboard paths must have at
            // least two components.
            var parsedPath = InputControlPath.Parse(binding.path);
            var paths = parsedPath.ToArray();
            if (paths[0].layout == "Keyboard")
            {
                lists.Add(paths[1].name);
            }
        }

        return lists;
    }

    /// <summary>
    /// InputActionを探す
    /// </summary>
    /// <param name="mapName"></param>
    /// <param name="actionName"></param>
    /// <returns></returns>
    public static InputAction FindInputAction(string mapName, string actionName)
    {
        // mapName must name an existing map of the project-wide asset; only the action lookup
        // tolerates a missing name by returning null.
        return InputSystem.actions.FindActionMap(mapName).FindAction(actionName);
    }

    /// <summary>
    /// マウスのクリックを無効化する
    /// </summary>
    public static void DisablMouse()
    {
        // The current EventSystem's input module must be an InputSystemUIInputModule, otherwise
        // the cast throws.
        var inputSystemUIInputModule = (InputSystemUIInputModule)EventSystem.current.currentInputModule;

        // Replaces any earlier stored reference, so calls must alternate with EnableMouse: a
        // second call in a row would store the null set below.
        MouseDisables = new Dictionary<string, InputActionReference>();
        MouseDisables.Add("leftClick", inputSystemUIInputModule.leftClick);
        // With leftClick cleared the module reacts to no left clicks until EnableMouse restores
        // the saved reference.
        inputSystemUIInputModule.leftClick = null;
    }

    /// <summary>
    /// マウスのクリックを有効化する
    /// </summary>
    public static void EnableMouse()
    {
        var inputSystemUIInputModule = (InputSystemUIInputModule)EventSystem.current.currentInputModule;
        // If DisablMouse was never called the dictionary is empty and the module is left as it is.
        foreach (var mouse in MouseDisables)
        {
            if (mouse.Key == "leftClick")
                inputSystemUIInputModule.leftClick = mouse.Value;
        }

        // Clearing the store makes a repeated EnableMouse call do nothing.
        MouseDisables = new Dictionary<string, InputActionReference>();
    }

    /// <summary>
    /// パス末尾をキー文字として返す
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static string GetNormalizedControlPath(string path)
    {
        if (string.IsNullOrEmpty(path))
            return string.Empty;

        // Keeps the text after the last '/', drops every '#' and lowercases, e.g.
        // "<Gamepad>/buttonSouth" gives "buttonsouth"; a path without '/' is used whole.
        var parts = path.Split('/');
        var actionKey = parts[parts.Length - 1]; // 最後の部分を取得
        
        actionKey = actionKey.Replace("#", "");
        return actionKey.ToLower();
    }
}
