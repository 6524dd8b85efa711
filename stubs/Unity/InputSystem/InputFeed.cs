// Stand-in: not part of Unity's API. The stand-in player's keyboard/pad feed into the Input System stand-in.
// UnityPlayer calls it; the Input System stand-in reads from it.
using System.Collections.Generic;

namespace UnityEngine.InputSystem.LowLevel
{
    public static class InputFeed
    {
        /// <summary>Presses a control by its Input System name: a key ("enter", "upArrow", "a"), or a pad control ("buttonSouth", "dpad/up", "start").</summary>
        public static void Press(string control) { }

        /// <summary>Releases a control pressed by Press.</summary>
        public static void Release(string control) { }

        /// <summary>Called by UnityPlayer at the start of every frame, before any Update: presses and releases since the last frame take effect now.</summary>
        public static void BeginFrame() { }
    }
}
