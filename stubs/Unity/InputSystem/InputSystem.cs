// Stand-in for the Input System's InputSystem class (see README): the project-wide actions, and the
// update that runs the enabled actions once a frame (InputFeed.BeginFrame calls it).
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static InputActionAsset s_Actions;

        internal static readonly List<InputAction> s_EnabledActions = new List<InputAction>();

        /// <summary>The project-wide actions; setting them disables the old asset and enables the new one.</summary>
        public static InputActionAsset actions
        {
            get { return s_Actions; }
            set
            {
                if (ReferenceEquals(s_Actions, value))
                    return;
                if (s_Actions != null)
                    s_Actions.Disable();
                s_Actions = value;
                if (s_Actions != null)
                    s_Actions.Enable();
            }
        }

        internal static void Update()
        {
            float time = Time.unscaledTime;
            foreach (InputAction action in s_EnabledActions.ToArray())
                action.Update(time);
        }

        /// <summary>The control a binding path names ("&lt;Keyboard&gt;/a", "&lt;Gamepad&gt;/dpad/up"), or null.</summary>
        internal static InputControl FindControl(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith("<"))
                return null;
            int end = path.IndexOf('>');
            if (end < 0)
                return null;
            string layout = path.Substring(1, end - 1);
            InputDevice device = null;
            if (string.Equals(layout, "Keyboard", StringComparison.OrdinalIgnoreCase))
                device = Keyboard.current;
            else if (string.Equals(layout, "Gamepad", StringComparison.OrdinalIgnoreCase))
                device = Gamepad.current;
            return device == null ? null : device.TryGetChildControl(path.Substring(end + 1));
        }
    }
}
