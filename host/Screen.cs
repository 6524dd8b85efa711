// The text screen: what the player would see, printed after each command (see README).
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Screen
    {
        /// <summary>Prints the scene, every visible text with where it is (marked when its Toggle is on), the selected object and, in the dungeon, the map.</summary>
        public static void Print(TextWriter output)
        {
            output.WriteLine($"=== {UnityPlayer.SceneName} ===");
            string map = MapView.Draw();
            if (map != null) output.Write(map);
            foreach (GameObject obj in UnityPlayer.SceneObjects)
            {
                TMP_Text tmp = obj.GetComponent<TMP_Text>();
                if (tmp == null || !obj.activeInHierarchy || !tmp.enabled || string.IsNullOrWhiteSpace(tmp.text)) continue;
                // A text on a Toggle that is on is marked with '*'.
                Toggle toggle = obj.transform.parent != null ? obj.transform.parent.GetComponent<Toggle>() : null;
                string mark = toggle != null && toggle.isOn ? "*" : "";
                output.WriteLine($"[{PathOf(obj.transform)}] {mark}{tmp.text.Replace("\n", " / ")}");
            }
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            output.WriteLine($"selected: {(selected != null ? PathOf(selected.transform) : "-")}");
        }

        /// <summary>The object's path from its root, e.g. "Canvas/Panel/Status01/TextHP".</summary>
        public static string PathOf(Transform t)
        {
            StringBuilder path = new StringBuilder(t.name);
            for (Transform p = t.parent; p != null; p = p.parent) path.Insert(0, p.name + "/");
            return path.ToString();
        }
    }
}
