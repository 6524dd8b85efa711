// Stand-in for the Input System's InputAction (see README). Once a frame an enabled action reads its
// bindings (the most actuated one drives it), notes presses and releases (press point 0.5) and
// raises started/performed/canceled as Unity does for its type: Button (performed on press),
// Value (performed on each change while actuated), PassThrough (performed on each change), and the
// Hold interaction (performed once held for its duration, default 0.4 s).
using System;
using System.Globalization;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    public sealed class InputAction
    {
        private const float PressPoint = 0.5f;
        private const float ReleasePoint = PressPoint * 0.75f;

        internal string m_Name;
        internal string m_Id;
        internal InputActionType m_Type;
        internal string m_ExpectedControlType;
        internal string m_Interactions;
        internal InputActionMap m_ActionMap;
        internal InputBinding[] m_Bindings = new InputBinding[0];

        private bool m_Enabled;
        private InputActionPhase m_Phase = InputActionPhase.Disabled;
        private object m_Value;
        private float m_Actuation;
        private bool m_IsPressed;
        private bool m_PressedThisFrame;
        private bool m_ReleasedThisFrame;
        private bool m_PerformedThisFrame;
        private float m_HoldStart;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public string name => m_Name;

        public InputActionMap actionMap => m_ActionMap;

        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(m_Bindings);

        public bool enabled => m_Enabled;

        public InputActionPhase phase => m_Phase;

        public bool triggered => m_PerformedThisFrame;

        public void Enable()
        {
            if (m_Enabled)
                return;
            m_Enabled = true;
            m_Phase = InputActionPhase.Waiting;
            m_Value = DefaultValue();
            m_Actuation = 0f;
            // A button already held when enabled is not a press; a Value action checks its initial state
            // on the next update.
            if (m_Type != InputActionType.Value)
            {
                Evaluate(out m_Value, out m_Actuation);
                m_IsPressed = m_Actuation >= PressPoint;
            }
            InputSystem.s_EnabledActions.Add(this);
        }

        public void Disable()
        {
            if (!m_Enabled)
                return;
            InputSystem.s_EnabledActions.Remove(this);
            bool cancel = m_Phase == InputActionPhase.Started || m_Phase == InputActionPhase.Performed;
            m_Enabled = false;
            m_Value = DefaultValue();
            m_Actuation = 0f;
            m_IsPressed = m_PressedThisFrame = m_ReleasedThisFrame = m_PerformedThisFrame = false;
            if (cancel)
                Raise(InputActionPhase.Canceled, canceled);
            m_Phase = InputActionPhase.Disabled;
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            // A type that does not match the action's value gives default here; Unity throws
            // InvalidOperationException instead.
            return m_Enabled && m_Value is TValue value ? value : default(TValue);
        }

        public bool IsPressed() { return m_Enabled && m_IsPressed; }

        public bool WasPressedThisFrame() { return m_Enabled && m_PressedThisFrame; }

        public bool WasReleasedThisFrame() { return m_Enabled && m_ReleasedThisFrame; }

        public bool WasPerformedThisFrame() { return m_Enabled && m_PerformedThisFrame; }

        public override string ToString()
        {
            return m_ActionMap != null ? m_ActionMap.name + "/" + m_Name : m_Name;
        }

        private bool isVector2 => string.Equals(m_ExpectedControlType, "Vector2", StringComparison.OrdinalIgnoreCase);

        private object DefaultValue()
        {
            return isVector2 ? (object)Vector2.zero : 0f;
        }

        /// <summary>The value and actuation of the most actuated binding (a composite counts as one).</summary>
        private void Evaluate(out object value, out float actuation)
        {
            value = DefaultValue();
            actuation = 0f;
            // Binding processors and binding-level interactions are never applied here, unlike
            // Unity. PassThrough actions also go through this pick of the most actuated binding,
            // whereas Unity skips that disambiguation and reports each binding's changes.
            for (int i = 0; i < m_Bindings.Length; i++)
            {
                InputBinding binding = m_Bindings[i];
                if (binding.isPartOfComposite)
                    continue;
                object v;
                float a;
                if (binding.isComposite)
                {
                    Vector2 vector = Composite2DVector(i);
                    v = vector;
                    a = (float)Math.Sqrt(vector.x * vector.x + vector.y * vector.y);
                }
                else
                {
                    InputControl control = InputSystem.FindControl(binding.effectivePath);
                    if (control is Vector2Control stick)
                        v = stick.ReadValue();
                    else if (control is ButtonControl button)
                        v = button.ReadValue();
                    else
                        continue;
                    a = control.magnitude;
                }
                if (a > actuation && v.GetType() == value.GetType())
                {
                    value = v;
                    actuation = a;
                }
            }
        }

        /// <summary>A "2DVector" composite from its up/down/left/right parts; mode 1 (Digital) gives exact
        /// ±1 per axis, mode 2 (Analog) the raw values, mode 0 (the default) a normalized vector.</summary>
        private Vector2 Composite2DVector(int index)
        {
            float up = 0f, down = 0f, left = 0f, right = 0f;
            for (int i = index + 1; i < m_Bindings.Length && m_Bindings[i].isPartOfComposite; i++)
            {
                InputControl control = InputSystem.FindControl(m_Bindings[i].effectivePath);
                float v = control is ButtonControl button ? button.ReadValue() : 0f;
                switch (m_Bindings[i].name.ToLowerInvariant())
                {
                    case "up": up = Math.Max(up, v); break;
                    case "down": down = Math.Max(down, v); break;
                    case "left": left = Math.Max(left, v); break;
                    case "right": right = Math.Max(right, v); break;
                }
            }
            string mode = Parameter(m_Bindings[index].effectivePath, "mode");
            if (mode == "2")
                return new Vector2(right - left, up - down);
            Vector2 digital = new Vector2(Digital(right) - Digital(left), Digital(up) - Digital(down));
            if (mode != "1" && digital.x != 0f && digital.y != 0f)
                digital = digital * (float)(1 / Math.Sqrt(2));
            return digital;
        }

        private static float Digital(float value) { return value >= PressPoint ? 1f : 0f; }

        /// <summary>The value of a parameter in "name(a=1,b=2)", or null.</summary>
        private static string Parameter(string text, string parameter)
        {
            int open = text.IndexOf('(');
            int close = text.IndexOf(')', open + 1);
            if (open < 0 || close < 0)
                return null;
            foreach (string pair in text.Substring(open + 1, close - open - 1).Split(','))
            {
                string[] kv = pair.Split('=');
                if (kv.Length == 2 && string.Equals(kv[0].Trim(), parameter, StringComparison.OrdinalIgnoreCase))
                    return kv[1].Trim();
            }
            return null;
        }

        /// <summary>The Hold interaction's duration, or a negative number when the action has none.</summary>
        private float HoldDuration()
        {
            // Hold is the only interaction recognized here. Others, such as Tap or SlowTap, are
            // ignored, so the action keeps its type's default behaviour, unlike Unity.
            int start = m_Interactions == null ? -1 : m_Interactions.IndexOf("hold", StringComparison.OrdinalIgnoreCase);
            if (start < 0)
                return -1f;
            string interaction = m_Interactions.Substring(start);
            string duration = interaction.Length > 4 && interaction[4] == '(' ? Parameter(interaction, "duration") : null;
            return duration != null ? float.Parse(duration, CultureInfo.InvariantCulture) : 0.4f;
        }

        internal void Update(float time)
        {
            m_PressedThisFrame = m_ReleasedThisFrame = m_PerformedThisFrame = false;
            object oldValue = m_Value;
            float oldActuation = m_Actuation;
            Evaluate(out m_Value, out m_Actuation);
            if (!m_IsPressed && m_Actuation >= PressPoint)
                m_IsPressed = m_PressedThisFrame = true;
            else if (m_IsPressed && m_Actuation <= ReleasePoint)
            {
                m_IsPressed = false;
                m_ReleasedThisFrame = true;
            }

            float hold = HoldDuration();
            if (hold >= 0f)
            {
                if (m_PressedThisFrame)
                {
                    m_HoldStart = time;
                    Raise(InputActionPhase.Started, started);
                }
                if (m_Phase == InputActionPhase.Started && m_IsPressed && time - m_HoldStart >= hold - 0.0001f)
                    Perform();
                if (m_ReleasedThisFrame && m_Phase != InputActionPhase.Waiting)
                    Cancel();
                return;
            }
            switch (m_Type)
            {
                case InputActionType.Button:
                    if (m_PressedThisFrame)
                    {
                        Raise(InputActionPhase.Started, started);
                        Perform();
                    }
                    else if (m_ReleasedThisFrame)
                        Cancel();
                    break;
                case InputActionType.Value:
                    if (m_Actuation > 0f && oldActuation == 0f)
                        Raise(InputActionPhase.Started, started);
                    if (m_Actuation > 0f && !m_Value.Equals(oldValue))
                        Perform();
                    else if (m_Actuation == 0f && oldActuation > 0f)
                        Cancel();
                    break;
                case InputActionType.PassThrough:
                    if (!m_Value.Equals(oldValue))
                        Perform();
                    break;
            }
        }

        private void Perform()
        {
            m_PerformedThisFrame = true;
            Raise(InputActionPhase.Performed, performed);
        }

        private void Cancel()
        {
            Raise(InputActionPhase.Canceled, canceled);
            m_Phase = InputActionPhase.Waiting;
        }

        private void Raise(InputActionPhase phase, Action<CallbackContext> callback)
        {
            m_Phase = phase;
            if (callback == null)
                return;
            // As in Unity, an exception in a callback is logged and does not stop the update.
            foreach (Action<CallbackContext> call in callback.GetInvocationList())
            {
                try
                {
                    call(new CallbackContext(this, phase));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Carries only the action and the phase; Unity's context also exposes the triggering
        /// control, the time and the interaction, which this stub does not.
        /// </summary>
        public struct CallbackContext
        {
            private readonly InputAction m_Action;
            private readonly InputActionPhase m_Phase;

            internal CallbackContext(InputAction action, InputActionPhase phase)
            {
                m_Action = action;
                m_Phase = phase;
            }

            public InputAction action => m_Action;

            public InputActionPhase phase => m_Phase;

            public bool started => m_Phase == InputActionPhase.Started;

            public bool performed => m_Phase == InputActionPhase.Performed;

            public bool canceled => m_Phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct
            {
                return m_Action.ReadValue<TValue>();
            }
        }
    }
}
