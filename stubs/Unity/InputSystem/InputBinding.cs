// Stand-in for the Input System's InputBinding, InputControlScheme and InputControlPath (see README).
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        public const char Separator = ';';

        internal string m_Id;

        public string name { get; set; }

        /// <summary>
        /// Read-only in this stub; Unity's id also has a setter.
        /// </summary>
        public Guid id => string.IsNullOrEmpty(m_Id) ? Guid.Empty : new Guid(m_Id);

        public string path { get; set; }

        public string overridePath { get; set; }

        public string interactions { get; set; }

        public string processors { get; set; }

        public string groups { get; set; }

        /// <summary>The name of the action the binding triggers.</summary>
        public string action { get; set; }

        public bool isComposite { get; set; }

        public bool isPartOfComposite { get; set; }

        public string effectivePath => overridePath ?? path;

        /// <summary>
        /// Here only an override path counts; Unity's hasOverrides is also true for overridden
        /// interactions or processors.
        /// </summary>
        public bool hasOverrides => overridePath != null;

        /// <summary>As Unity matches a binding against a mask: every field set in the mask must share an
        /// element (';'-separated, case-insensitive) with the binding.</summary>
        internal bool Matches(InputBinding binding)
        {
            return Shares(path, binding.path) && Shares(groups, binding.groups) && Shares(action, binding.action)
                && Shares(name, binding.name) && (string.IsNullOrEmpty(m_Id) || binding.id == id);
        }

        private static bool Shares(string mask, string value)
        {
            if (mask == null)
                return true;
            if (value == null)
                return false;
            foreach (string m in mask.Split(Separator, StringSplitOptions.RemoveEmptyEntries))
            {
                foreach (string v in value.Split(Separator, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (string.Equals(m, v, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }
            return false;
        }

        public override string ToString()
        {
            return (action != null ? action + ":" : "") + effectivePath + (string.IsNullOrEmpty(groups) ? "" : "[" + groups + "]");
        }
    }

    public struct InputControlScheme
    {
        public string name { get; set; }

        public string bindingGroup { get; set; }
    }

    public static class InputControlPath
    {
        public struct ParsedPathComponent
        {
            public string layout { get; internal set; }

            public string name { get; internal set; }
        }

        /// <summary>Splits a path such as "&lt;Keyboard&gt;/leftShift" into its parts: {layout "Keyboard"}, {name "leftShift"}.</summary>
        public static IEnumerable<ParsedPathComponent> Parse(string path)
        {
            // Only '/' and a leading "<layout>" are recognised here; Unity's parser also reads
            // {usage} and #(displayName) parts.
            foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                ParsedPathComponent component = new ParsedPathComponent { layout = "", name = part };
                if (part.StartsWith("<") && part.IndexOf('>') > 0)
                {
                    int end = part.IndexOf('>');
                    component.layout = part.Substring(1, end - 1);
                    component.name = part.Substring(end + 1);
                }
                yield return component;
            }
        }
    }
}
