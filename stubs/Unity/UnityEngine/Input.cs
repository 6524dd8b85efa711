// Stand-in for Unity's legacy Input Manager (see README), fed by UnityPlayer.Press/Release with the
// Input System's control names ("enter", "a", "leftShift", "buttonSouth" ...).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Return = 13,
        Space = 32,
        Delete = 127,
        Insert = 277,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287,
        F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308
    }

    public class Input
    {
        private static readonly Dictionary<string, KeyCode> s_KeyCodes = new Dictionary<string, KeyCode>
        {
            { "tab", KeyCode.Tab }, { "enter", KeyCode.Return }, { "space", KeyCode.Space },
            { "delete", KeyCode.Delete }, { "insert", KeyCode.Insert },
            { "f1", KeyCode.F1 }, { "f2", KeyCode.F2 }, { "f3", KeyCode.F3 }, { "f4", KeyCode.F4 },
            { "f5", KeyCode.F5 }, { "f6", KeyCode.F6 }, { "f7", KeyCode.F7 }, { "f8", KeyCode.F8 },
            { "f9", KeyCode.F9 }, { "f10", KeyCode.F10 }, { "f11", KeyCode.F11 }, { "f12", KeyCode.F12 },
            { "rightShift", KeyCode.RightShift }, { "leftShift", KeyCode.LeftShift },
            { "rightCtrl", KeyCode.RightControl }, { "leftCtrl", KeyCode.LeftControl },
            { "rightAlt", KeyCode.RightAlt }, { "leftAlt", KeyCode.LeftAlt },
        };

        private static readonly Dictionary<string, char> s_Chars = new Dictionary<string, char>
        {
            { "space", ' ' }, { "enter", '\n' }, { "backspace", '\b' }, { "minus", '-' }, { "equals", '=' },
            { "comma", ',' }, { "period", '.' }, { "slash", '/' }, { "semicolon", ';' }, { "quote", '\'' },
            { "leftBracket", '[' }, { "rightBracket", ']' }, { "backslash", '\\' }, { "backquote", '`' },
        };

        private static readonly HashSet<string> s_Held = new HashSet<string>();
        private static readonly List<string> s_DownThisFrame = new List<string>();
        private static readonly List<KeyValuePair<string, bool>> s_Pending = new List<KeyValuePair<string, bool>>();

        public static bool anyKeyDown => s_DownThisFrame.Count > 0;

        /// <summary>
        /// Only the keys in s_KeyCodes can be reported, so letter and digit keys, which Unity's
        /// KeyCode has, always give false.
        /// </summary>
        public static bool GetKey(KeyCode key)
        {
            foreach (string control in s_Held)
            {
                if (s_KeyCodes.TryGetValue(control, out KeyCode k) && k == key)
                    return true;
            }
            return false;
        }

        /// <summary>The characters typed this frame.</summary>
        public static string inputString
        {
            get
            {
                // Shift is not applied: a pressed "a" gives "a" even with a shift key held, unlike
                // Unity, which gives "A".
                string s = "";
                foreach (string control in s_DownThisFrame)
                {
                    if (control.Length == 1)
                        s += control;
                    else if (control.Length == 6 && control.StartsWith("digit"))
                        s += control[5];
                    else if (s_Chars.TryGetValue(control, out char c))
                        s += c;
                }
                return s;
            }
        }

        internal static void Press(string control) { s_Pending.Add(new KeyValuePair<string, bool>(control, true)); }

        internal static void Release(string control) { s_Pending.Add(new KeyValuePair<string, bool>(control, false)); }

        // Presses and releases since the last frame take effect.
        internal static void BeginFrame()
        {
            s_DownThisFrame.Clear();
            foreach (KeyValuePair<string, bool> p in s_Pending)
            {
                if (p.Value && s_Held.Add(p.Key))
                    s_DownThisFrame.Add(p.Key);
                else if (!p.Value)
                    s_Held.Remove(p.Key);
            }
            s_Pending.Clear();
        }

        internal static void Clear()
        {
            s_Held.Clear();
            s_DownThisFrame.Clear();
            s_Pending.Clear();
        }
    }
}
