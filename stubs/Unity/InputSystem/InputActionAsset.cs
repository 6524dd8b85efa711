// Stand-in for the Input System's action asset, maps and references (see README). FromJson reads
// Unity's .inputactions format (maps with actions and bindings, control schemes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public interface IInputActionCollection : IEnumerable<InputAction>
    {
        void Enable();

        void Disable();
    }

    public interface IInputActionCollection2 : IInputActionCollection
    {
        IEnumerable<InputBinding> bindings { get; }

        InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false);
    }

    public sealed class InputActionMap : IInputActionCollection2
    {
        internal string m_Name;
        internal string m_Id;
        internal InputAction[] m_Actions = new InputAction[0];

        public string name => m_Name;

        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(m_Actions);

        public IEnumerable<InputBinding> bindings => m_Actions.SelectMany(a => a.m_Bindings);

        /// <summary>True while any of its actions is enabled.</summary>
        public bool enabled => m_Actions.Any(a => a.enabled);

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            string key = actionNameOrId.Trim('{', '}');
            foreach (InputAction action in m_Actions)
            {
                if (string.Equals(action.name, key, StringComparison.OrdinalIgnoreCase) || string.Equals(action.m_Id, key, StringComparison.OrdinalIgnoreCase))
                    return action;
            }
            if (throwIfNotFound)
                throw new ArgumentException("No action '" + actionNameOrId + "' in map '" + m_Name + "'", nameof(actionNameOrId));
            return null;
        }

        public void Enable()
        {
            foreach (InputAction action in m_Actions)
                action.Enable();
        }

        public void Disable()
        {
            foreach (InputAction action in m_Actions)
                action.Disable();
        }

        public IEnumerator<InputAction> GetEnumerator() { return ((IEnumerable<InputAction>)m_Actions).GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public override string ToString() { return m_Name; }
    }

    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        internal InputActionMap[] m_ActionMaps = new InputActionMap[0];
        internal InputControlScheme[] m_ControlSchemes = new InputControlScheme[0];

        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(m_ActionMaps);

        public ReadOnlyArray<InputControlScheme> controlSchemes => new ReadOnlyArray<InputControlScheme>(m_ControlSchemes);

        public IEnumerable<InputBinding> bindings => m_ActionMaps.SelectMany(m => m.bindings);

        public bool enabled => m_ActionMaps.Any(m => m.enabled);

        /// <summary>Finds an action by "Map/Action", by its name in any map, or by its id.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction found = null;
            int slash = actionNameOrId.IndexOf('/');
            if (slash > 0)
            {
                InputActionMap map = FindActionMap(actionNameOrId.Substring(0, slash));
                found = map != null ? map.FindAction(actionNameOrId.Substring(slash + 1)) : null;
            }
            else
            {
                foreach (InputActionMap map in m_ActionMaps)
                {
                    found = map.FindAction(actionNameOrId);
                    if (found != null)
                        break;
                }
            }
            if (found == null && throwIfNotFound)
                throw new ArgumentException("No action '" + actionNameOrId + "' in '" + name + "'", nameof(actionNameOrId));
            return found;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            string key = nameOrId.Trim('{', '}');
            foreach (InputActionMap map in m_ActionMaps)
            {
                if (string.Equals(map.name, key, StringComparison.OrdinalIgnoreCase) || string.Equals(map.m_Id, key, StringComparison.OrdinalIgnoreCase))
                    return map;
            }
            if (throwIfNotFound)
                throw new ArgumentException("No action map '" + nameOrId + "' in '" + name + "'", nameof(nameOrId));
            return null;
        }

        public InputControlScheme? FindControlScheme(string name)
        {
            foreach (InputControlScheme scheme in m_ControlSchemes)
            {
                if (string.Equals(scheme.name, name, StringComparison.OrdinalIgnoreCase))
                    return scheme;
            }
            return null;
        }

        public void Enable()
        {
            foreach (InputActionMap map in m_ActionMaps)
                map.Enable();
        }

        public void Disable()
        {
            foreach (InputActionMap map in m_ActionMaps)
                map.Disable();
        }

        public IEnumerator<InputAction> GetEnumerator() { return m_ActionMaps.SelectMany(m => m.m_Actions).GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public static InputActionAsset FromJson(string json)
        {
            InputActionAsset asset = CreateInstance<InputActionAsset>();
            using (JsonDocument document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                JsonElement root = document.RootElement;
                asset.name = Text(root, "name");
                List<InputActionMap> maps = new List<InputActionMap>();
                foreach (JsonElement m in Array(root, "maps"))
                {
                    InputActionMap map = new InputActionMap { m_Name = Text(m, "name"), m_Id = Text(m, "id") };
                    List<InputAction> actions = new List<InputAction>();
                    foreach (JsonElement a in Array(m, "actions"))
                    {
                        actions.Add(new InputAction
                        {
                            m_Name = Text(a, "name"),
                            m_Id = Text(a, "id"),
                            m_Type = Enum.TryParse(Text(a, "type"), true, out InputActionType type) ? type : InputActionType.Value,
                            m_ExpectedControlType = Text(a, "expectedControlType"),
                            m_Interactions = Text(a, "interactions"),
                            m_ActionMap = map
                        });
                    }
                    // Each action keeps its own bindings, in the asset's order.
                    List<InputBinding>[] bindings = actions.Select(x => new List<InputBinding>()).ToArray();
                    foreach (JsonElement b in Array(m, "bindings"))
                    {
                        InputBinding binding = new InputBinding
                        {
                            m_Id = Text(b, "id"),
                            name = Text(b, "name"),
                            path = Text(b, "path"),
                            interactions = Text(b, "interactions"),
                            processors = Text(b, "processors"),
                            groups = Text(b, "groups"),
                            action = Text(b, "action"),
                            isComposite = Flag(b, "isComposite"),
                            isPartOfComposite = Flag(b, "isPartOfComposite")
                        };
                        int index = actions.FindIndex(x => string.Equals(x.name, binding.action, StringComparison.OrdinalIgnoreCase));
                        // A binding whose action name matches no action in the map is dropped, so
                        // it never shows up in bindings; Unity keeps such bindings in the map.
                        if (index >= 0)
                            bindings[index].Add(binding);
                    }
                    for (int i = 0; i < actions.Count; i++)
                        actions[i].m_Bindings = bindings[i].ToArray();
                    map.m_Actions = actions.ToArray();
                    maps.Add(map);
                }
                asset.m_ActionMaps = maps.ToArray();
                // Only each scheme's name and binding group are read. The devices list in the
                // .inputactions format, which Unity loads as device requirements, is dropped here.
                asset.m_ControlSchemes = Array(root, "controlSchemes")
                    .Select(s => new InputControlScheme { name = Text(s, "name"), bindingGroup = Text(s, "bindingGroup") })
                    .ToArray();
            }
            return asset;
        }

        private static string Text(JsonElement e, string property)
        {
            return e.TryGetProperty(property, out JsonElement value) && value.ValueKind == JsonValueKind.String ? value.GetString() : "";
        }

        private static bool Flag(JsonElement e, string property)
        {
            return e.TryGetProperty(property, out JsonElement value) && value.ValueKind == JsonValueKind.True;
        }

        private static IEnumerable<JsonElement> Array(JsonElement e, string property)
        {
            return e.TryGetProperty(property, out JsonElement value) && value.ValueKind == JsonValueKind.Array
                ? value.EnumerateArray().ToArray()
                : new JsonElement[0];
        }
    }

    public class InputActionReference : ScriptableObject
    {
        private InputAction m_Action;

        public InputAction action => m_Action;

        public void Set(InputAction action)
        {
            m_Action = action;
            name = action != null ? action.ToString() : "";
        }

        public static InputActionReference Create(InputAction action)
        {
            InputActionReference reference = CreateInstance<InputActionReference>();
            reference.Set(action);
            return reference;
        }
    }
}
