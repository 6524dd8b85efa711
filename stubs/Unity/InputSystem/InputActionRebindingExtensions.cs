// Stand-in for the Input System's rebinding extension methods (see README): binding overrides, and
// saving/loading them as Unity's JSON: {"bindings":[{"action":"Map/Action","id":..,"path":..,...}]}.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        /// <summary>Overrides every binding of the action that matches group and path (when given) with newPath.</summary>
        public static void ApplyBindingOverride(this InputAction action, string newPath, string group = null, string path = null)
        {
            ApplyBindingOverride(action, new InputBinding { overridePath = newPath, groups = group, path = path });
        }

        public static void ApplyBindingOverride(this InputAction action, InputBinding bindingOverride)
        {
            for (int i = 0; i < action.m_Bindings.Length; i++)
            {
                // Only overridePath is copied in this stub; Unity's ApplyBindingOverride also
                // applies the mask's overrideInteractions and overrideProcessors to each matching
                // binding.
                if (bindingOverride.Matches(action.m_Bindings[i]))
                    action.m_Bindings[i].overridePath = bindingOverride.overridePath;
            }
        }

        private static void RemoveAllBindingOverrides(InputActionAsset actions)
        {
            foreach (InputAction action in actions)
            {
                for (int i = 0; i < action.m_Bindings.Length; i++)
                    action.m_Bindings[i].overridePath = null;
            }
        }

        public static string SaveBindingOverridesAsJson(this InputActionAsset actions)
        {
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
            foreach (InputAction action in actions)
            {
                foreach (InputBinding binding in action.m_Bindings)
                {
                    if (!binding.hasOverrides)
                        continue;
                    // In this stub, interactions and processors are always written as empty
                    // strings, whereas Unity writes each binding's interaction and processor
                    // overrides there.
                    list.Add(new Dictionary<string, string>
                    {
                        { "action", action.ToString() },
                        { "id", binding.id.ToString() },
                        { "path", binding.overridePath },
                        { "interactions", "" },
                        { "processors", "" }
                    });
                }
            }
            JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            return JsonSerializer.Serialize(new Dictionary<string, object> { { "bindings", list } }, options);
        }

        /// <summary>Applies saved overrides, each to the binding with its id.</summary>
        public static void LoadBindingOverridesFromJson(this InputActionAsset actions, string json, bool removeExisting = true)
        {
            if (removeExisting)
                RemoveAllBindingOverrides(actions);
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                if (!document.RootElement.TryGetProperty("bindings", out JsonElement list))
                    return;
                foreach (JsonElement entry in list.EnumerateArray())
                {
                    string id = entry.TryGetProperty("id", out JsonElement i) ? i.GetString() : null;
                    // Only id and path are read here; Unity also applies the saved interactions
                    // and processors.
                    string path = entry.TryGetProperty("path", out JsonElement p) ? p.GetString() : null;
                    bool found = false;
                    foreach (InputAction action in actions)
                    {
                        for (int b = 0; b < action.m_Bindings.Length; b++)
                        {
                            if (!string.IsNullOrEmpty(id) && action.m_Bindings[b].id == new Guid(id))
                            {
                                action.m_Bindings[b].overridePath = path;
                                found = true;
                            }
                        }
                    }
                    if (!found)
                        Debug.LogWarning("Could not override binding as no existing binding was found with the id: " + id);
                }
            }
        }
    }
}
