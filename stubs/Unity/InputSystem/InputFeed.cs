// Stand-in: not part of Unity's API. The stand-in player's keyboard/pad feed into the Input System stand-in.
// UnityPlayer calls it; the Input System stand-in reads from it.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;

namespace UnityEngine.InputSystem.LowLevel
{
    public static class InputFeed
    {
        // Controls held now, and those pressed since the last frame (a tap between two frames still counts).
        private static readonly HashSet<string> s_Held = new HashSet<string>();
        private static readonly HashSet<string> s_Tapped = new HashSet<string>();

        // The state latched for this frame and for the frame before.
        private static HashSet<string> s_Down = new HashSet<string>();
        private static HashSet<string> s_WasDown = new HashSet<string>();

        /// <summary>Presses a control by its Input System name: a key ("enter", "upArrow", "a"), or a pad control ("buttonSouth", "dpad/up", "start").</summary>
        public static void Press(string control)
        {
            string key = Key(control);
            s_Held.Add(key);
            s_Tapped.Add(key);
        }

        /// <summary>Releases a control pressed by Press.</summary>
        public static void Release(string control)
        {
            s_Held.Remove(Key(control));
        }

        /// <summary>Called by UnityPlayer at the start of every frame, before any Update: presses and releases since the last frame take effect now.</summary>
        public static void BeginFrame()
        {
            s_WasDown = s_Down;
            s_Down = new HashSet<string>(s_Held);
            s_Down.UnionWith(s_Tapped);
            s_Tapped.Clear();
            InputSystem.Update();
        }

        /// <summary>A pointer click on target, as the UI input module sends it: the object under the pointer
        /// is selected (if selectable) and gets PointerDown and PointerClick. Nothing happens while the
        /// module's leftClick is unset, or when a CanvasGroup or the Selectable itself blocks it.</summary>
        public static void Click(GameObject target)
        {
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem == null || target == null || !target.activeInHierarchy)
                return;
            if (eventSystem.currentInputModule is InputSystemUIInputModule module && module.leftClick == null)
                return;
            GameObject handler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (!InputSystemUIInputModule.AcceptsPointer(target) || (handler != null && !InputSystemUIInputModule.AcceptsInput(handler)))
                return;
            PointerEventData data = new PointerEventData(eventSystem);
            data.button = PointerEventData.InputButton.Left;
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(target) != eventSystem.currentSelectedGameObject)
                eventSystem.SetSelectedGameObject(null, data);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>Releases everything (a new run of the player).</summary>
        internal static void Clear()
        {
            s_Held.Clear();
            s_Tapped.Clear();
            s_Down = new HashSet<string>();
            s_WasDown = new HashSet<string>();
        }

        internal static bool IsDown(string key) { return s_Down.Contains(key); }

        internal static bool WasDown(string key) { return s_WasDown.Contains(key); }

        /// <summary>Control names are case-insensitive; "digit1" is the key the Input System calls "1".</summary>
        internal static string Key(string control)
        {
            string key = control.ToLowerInvariant();
            if (key.Length == 6 && key.StartsWith("digit"))
                key = key.Substring(5);
            return key;
        }
    }
}
