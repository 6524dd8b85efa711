// Stand-in for the Input System's controls and devices (see README): a keyboard and a virtual gamepad,
// always present, whose buttons read the stand-in player's feed (InputFeed).
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal string m_Name;
        internal InputControl m_Parent;
        internal readonly List<InputControl> m_Children = new List<InputControl>();

        public string name => m_Name;

        /// <summary>For example "/Gamepad/dpad/up".</summary>
        public string path => m_Parent == null ? "/" + m_Name : m_Parent.path + "/" + m_Name;

        public ReadOnlyArray<InputControl> children => new ReadOnlyArray<InputControl>(m_Children.ToArray());

        // The name the feed knows this control by: its path below the device, e.g. "dpad/up".
        internal string feedKey => m_Parent == null || m_Parent is InputDevice ? InputFeed.Key(m_Name) : m_Parent.feedKey + "/" + InputFeed.Key(m_Name);

        /// <summary>How far the control is actuated, 0..1 (for a stick, the vector's length).</summary>
        internal abstract float magnitude { get; }

        internal T Add<T>(T child, string childName) where T : InputControl
        {
            child.m_Name = childName;
            child.m_Parent = this;
            m_Children.Add(child);
            return child;
        }

        public TControl GetChildControl<TControl>(string path) where TControl : InputControl
        {
            InputControl control = TryGetChildControl(path);
            if (control == null)
                throw new ArgumentException("Cannot find input control '" + path + "' in " + this.path);
            if (!(control is TControl result))
                throw new ArgumentException("Expected control '" + path + "' to be of type " + typeof(TControl).Name + " but is of type " + control.GetType().Name);
            return result;
        }

        /// <summary>The control at a path below this one ("buttonSouth", "dpad/up"), case-insensitive, or null.</summary>
        public InputControl TryGetChildControl(string path)
        {
            InputControl control = this;
            foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                // Only control names match here. Unity also resolves aliases such as "a" or
                // "cross" for buttonSouth, which in this stub find nothing.
                control = control.m_Children.Find(c => string.Equals(c.m_Name, part, StringComparison.OrdinalIgnoreCase));
                if (control == null)
                    return null;
            }
            return control;
        }

        public override string ToString()
        {
            // Unity prints the layout name here, as in "Button:/Gamepad/buttonSouth"; this stub
            // prints the class name, as in "ButtonControl:/Gamepad/buttonSouth".
            return GetType().Name + ":" + path;
        }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public abstract TValue ReadValue();
    }

    public class InputDevice : InputControl
    {
        internal override float magnitude => 0f;
    }

    public class Keyboard : InputDevice
    {
        private static Keyboard s_Current;

        /// <summary>
        /// Never null in this stub: a keyboard is made on first use, whereas Unity's
        /// Keyboard.current is null while no keyboard is connected.
        /// </summary>
        public static Keyboard current => s_Current ?? (s_Current = new Keyboard());

        /// <summary>
        /// Only these keys exist here. Unity's keyboard also has keys such as capsLock, leftMeta
        /// and the numpad keys, and asking for those here gives null from TryGetChildControl.
        /// </summary>
        public Keyboard()
        {
            m_Name = "Keyboard";
            for (char c = 'a'; c <= 'z'; c++)
                Add(new ButtonControl(), c.ToString());
            for (char c = '0'; c <= '9'; c++)
                Add(new ButtonControl(), c.ToString());
            for (int i = 1; i <= 12; i++)
                Add(new ButtonControl(), "f" + i);
            foreach (string key in new[] { "space", "enter", "escape", "tab", "backspace", "delete", "insert",
                "upArrow", "downArrow", "leftArrow", "rightArrow", "home", "end", "pageUp", "pageDown",
                "leftShift", "rightShift", "leftCtrl", "rightCtrl", "leftAlt", "rightAlt",
                "minus", "equals", "comma", "period", "slash", "semicolon", "quote",
                "leftBracket", "rightBracket", "backslash", "backquote" })
                Add(new ButtonControl(), key);
            // Either of the pair, as the Input System's synthetic keys.
            Add(new ButtonControl("leftshift", "rightshift"), "shift");
            Add(new ButtonControl("leftctrl", "rightctrl"), "ctrl");
            Add(new ButtonControl("leftalt", "rightalt"), "alt");
        }
    }

    public class Gamepad : InputDevice
    {
        private static Gamepad s_Current;

        /// <summary>The virtual pad: always connected.</summary>
        public static Gamepad current => s_Current ?? (s_Current = new Gamepad());

        /// <summary>
        /// The triggers here are plain buttons that read only 0 or 1, while Unity's triggers are
        /// analog and read any value from 0 to 1.
        /// </summary>
        public Gamepad()
        {
            m_Name = "Gamepad";
            foreach (string button in new[] { "buttonSouth", "buttonEast", "buttonWest", "buttonNorth",
                "leftShoulder", "rightShoulder", "leftTrigger", "rightTrigger", "start", "select",
                "leftStickPress", "rightStickPress" })
                Add(new ButtonControl(), button);
            Add(new DpadControl(), "dpad");
            Add(new StickControl(), "leftStick");
            Add(new StickControl(), "rightStick");
        }

        public ButtonControl this[GamepadButton button]
        {
            get
            {
                switch (button)
                {
                    case GamepadButton.DpadUp: return GetChildControl<ButtonControl>("dpad/up");
                    case GamepadButton.DpadDown: return GetChildControl<ButtonControl>("dpad/down");
                    case GamepadButton.DpadLeft: return GetChildControl<ButtonControl>("dpad/left");
                    case GamepadButton.DpadRight: return GetChildControl<ButtonControl>("dpad/right");
                    case GamepadButton.North: return GetChildControl<ButtonControl>("buttonNorth");
                    case GamepadButton.East: return GetChildControl<ButtonControl>("buttonEast");
                    case GamepadButton.South: return GetChildControl<ButtonControl>("buttonSouth");
                    case GamepadButton.West: return GetChildControl<ButtonControl>("buttonWest");
                    case GamepadButton.LeftStick: return GetChildControl<ButtonControl>("leftStickPress");
                    case GamepadButton.RightStick: return GetChildControl<ButtonControl>("rightStickPress");
                    case GamepadButton.LeftShoulder: return GetChildControl<ButtonControl>("leftShoulder");
                    case GamepadButton.RightShoulder: return GetChildControl<ButtonControl>("rightShoulder");
                    case GamepadButton.Start: return GetChildControl<ButtonControl>("start");
                    case GamepadButton.Select: return GetChildControl<ButtonControl>("select");
                    case GamepadButton.LeftTrigger: return GetChildControl<ButtonControl>("leftTrigger");
                    case GamepadButton.RightTrigger: return GetChildControl<ButtonControl>("rightTrigger");
                    default: throw new ArgumentOutOfRangeException(nameof(button));
                }
            }
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    /// <summary>A button: 1 while the feed holds it (or, for a synthetic key, any of its keys), else 0.</summary>
    public class ButtonControl : InputControl<float>
    {
        private readonly string[] m_Keys;

        public ButtonControl() { }

        internal ButtonControl(params string[] keys) { m_Keys = keys; }

        private bool Down(bool lastFrame)
        {
            foreach (string key in m_Keys ?? new[] { feedKey })
            {
                if (lastFrame ? InputFeed.WasDown(key) : InputFeed.IsDown(key))
                    return true;
            }
            return false;
        }

        public override float ReadValue() { return Down(false) ? 1f : 0f; }

        public bool isPressed => Down(false);

        public bool wasPressedThisFrame => Down(false) && !Down(true);

        public bool wasReleasedThisFrame => !Down(false) && Down(true);

        internal override float magnitude => ReadValue();
    }

    /// <summary>Up, down, left and right buttons read as a vector (exact ±1 per axis).</summary>
    public class Vector2Control : InputControl<Vector2>
    {
        /// <summary>
        /// Unity's Vector2Control has x and y axis children instead. Here every vector, sticks
        /// included, is four buttons, so each component is exactly -1, 0 or 1 and a stick gets no
        /// deadzone processing.
        /// </summary>
        public Vector2Control()
        {
            Add(new ButtonControl(), "up");
            Add(new ButtonControl(), "down");
            Add(new ButtonControl(), "left");
            Add(new ButtonControl(), "right");
        }

        public override Vector2 ReadValue()
        {
            return new Vector2(Read("right") - Read("left"), Read("up") - Read("down"));
        }

        private float Read(string child) { return GetChildControl<ButtonControl>(child).ReadValue(); }

        internal override float magnitude
        {
            get
            {
                Vector2 v = ReadValue();
                return (float)Math.Sqrt(v.x * v.x + v.y * v.y);
            }
        }
    }

    public class DpadControl : Vector2Control { }

    public class StickControl : Vector2Control { }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public enum GamepadButton
    {
        DpadUp = 0,
        DpadDown = 1,
        DpadLeft = 2,
        DpadRight = 3,
        North = 4,
        East = 5,
        South = 6,
        West = 7,
        LeftStick = 8,
        RightStick = 9,
        LeftShoulder = 10,
        RightShoulder = 11,
        Start = 12,
        Select = 13,
        LeftTrigger = 32,
        RightTrigger = 33,
        X = West,
        Y = North,
        A = South,
        B = East,
        Cross = South,
        Square = West,
        Triangle = North,
        Circle = East
    }
}
