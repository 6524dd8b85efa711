// Stand-in for Unity's Animator (see README): nothing is animated, but states are entered as the
// controller maps triggers, bools and Play to them, and each state reports its time as it plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimatorControllerParameter
    {
        public string name { get; internal set; }

        public int nameHash => Animator.StringToHash(name);
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_Name;
        private readonly float m_Length;
        private readonly float m_NormalizedTime;

        internal AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            m_Name = name;
            m_Length = length;
            m_NormalizedTime = normalizedTime;
        }

        /// <summary>The state's name, or "Layer.Name".</summary>
        public bool IsName(string name)
        {
            // Unity compares the name with the state's short name or its full path under the real
            // layer name; here any prefix ending in a dot matches, so "Any.Idle" passes for a
            // state named Idle.
            return m_Name != null && (name == m_Name || name.EndsWith("." + m_Name));
        }

        public float normalizedTime => m_NormalizedTime;

        public float length => m_Length;
    }

    public sealed class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private float m_Speed = 1f;

        private RuntimeAnimatorController.StateDef[] m_States = new RuntimeAnimatorController.StateDef[0];
        private float[] m_Times = new float[0];
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly List<System.Action> m_Pending = new List<System.Action>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                Rebind();
            }
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                List<AnimatorControllerParameter> result = new List<AnimatorControllerParameter>();
                RuntimeAnimatorController definition = Definition;
                if (definition != null)
                {
                    foreach (string name in definition.m_Parameters)
                        result.Add(new AnimatorControllerParameter { name = name });
                }
                return result.ToArray();
            }
        }

        private RuntimeAnimatorController Definition => m_Controller ? m_Controller.Definition : null;

        /// <summary>Unity's hash of a name (CRC-32).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        /// <summary>Enters the state at the next animator update (or Update(0)).</summary>
        public void Play(string stateName)
        {
            // Unity logs a warning when no layer has the state; here an unknown name is dropped
            // silently at the next update.
            m_Pending.Add(() =>
            {
                RuntimeAnimatorController definition = Definition;
                for (int layer = 0; definition != null && layer < m_States.Length; layer++)
                {
                    if (definition.FindState(layer, stateName) != null)
                    {
                        Enter(layer, stateName);
                        return;
                    }
                }
            });
        }

        public void SetTrigger(string name)
        {
            // Unlike Unity, where a trigger stays set until a transition consumes it or
            // ResetTrigger clears it, a trigger here is used once at the next update and is lost
            // if no layer maps it.
            m_Pending.Add(() =>
            {
                RuntimeAnimatorController definition = Definition;
                for (int layer = 0; definition != null && layer < m_States.Length; layer++)
                {
                    if (definition.m_Layers[layer].triggers.TryGetValue(name, out string state))
                        Enter(layer, state);
                }
            });
        }

        /// <summary>A change of the value enters the state the controller maps it to.</summary>
        public void SetBool(string name, bool value)
        {
            m_Bools.TryGetValue(name, out bool old);
            m_Bools[name] = value;
            if (old == value)
                return;
            m_Pending.Add(() =>
            {
                RuntimeAnimatorController definition = Definition;
                for (int layer = 0; definition != null && layer < m_States.Length; layer++)
                {
                    if (definition.m_Layers[layer].bools.TryGetValue((name, value), out string state))
                        Enter(layer, state);
                }
            });
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        /// <summary>
        /// Unlike Unity, where floats can drive transitions and blend trees, a float here is only
        /// stored and changes no state.
        /// </summary>
        public void SetFloat(int id, float value)
        {
            m_Floats[id] = value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (layerIndex < 0 || layerIndex >= m_States.Length || m_States[layerIndex] == null)
                return default(AnimatorStateInfo);
            RuntimeAnimatorController.StateDef state = m_States[layerIndex];
            float normalized = state.length > 0f ? m_Times[layerIndex] / state.length : 1f;
            return new AnimatorStateInfo(state.name, state.length, normalized);
        }

        /// <summary>Applies pending Play/SetTrigger/SetBool at once, then advances the states by deltaTime * speed.</summary>
        public void Update(float deltaTime)
        {
            System.Action[] pending = m_Pending.ToArray();
            m_Pending.Clear();
            foreach (System.Action apply in pending)
                apply();
            RuntimeAnimatorController definition = Definition;
            for (int layer = 0; definition != null && layer < m_States.Length; layer++)
            {
                if (m_States[layer] == null)
                    continue;
                float before = m_Times[layer];
                m_Times[layer] += deltaTime * m_Speed;
                RuntimeAnimatorController.StateDef played = m_States[layer];
                // Unity fires animation events at any time set on the clip; here the event fires
                // only at the end, once, when the time first passes the state's length.
                if (played.endEvent != null && before < played.length && m_Times[layer] >= played.length)
                    PlayerLoop.SendMessage(gameObject, played.endEvent);
                // Unity moves on through a transition that may blend the two states; here the next
                // state is entered at once with the overshoot carried over, at most 100 hops per
                // update.
                for (int hops = 0; hops < 100 && m_States[layer].next != null && m_Times[layer] >= m_States[layer].length; hops++)
                {
                    float over = m_Times[layer] - m_States[layer].length;
                    Enter(layer, m_States[layer].next);
                    m_Times[layer] = over;
                }
            }
        }

        private void Enter(int layer, string stateName)
        {
            RuntimeAnimatorController.StateDef state = Definition.FindState(layer, stateName);
            if (state == null)
                return;
            m_States[layer] = state;
            m_Times[layer] = 0f;
        }

        // Back to every layer's default state with parameters cleared, as when Unity enables the Animator.
        private void Rebind()
        {
            m_Bools.Clear();
            m_Floats.Clear();
            m_Pending.Clear();
            RuntimeAnimatorController definition = Definition;
            int count = definition != null ? definition.m_Layers.Count : 0;
            m_States = new RuntimeAnimatorController.StateDef[count];
            m_Times = new float[count];
            for (int layer = 0; layer < count; layer++)
            {
                List<RuntimeAnimatorController.StateDef> states = definition.m_Layers[layer].states;
                m_States[layer] = states.Count > 0 ? states[0] : null;
            }
        }

        internal override void OnEngineEnable()
        {
            Rebind();
        }

        internal override void EngineTick()
        {
            Update(Time.deltaTime);
        }
    }

    /// <summary>
    /// The controller: as .controller assets don't exist here, the host builds it in code with State,
    /// Trigger, Bool, Float and Event (a stand-in-only API).
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        internal class StateDef
        {
            public string name;
            public float length;
            public string next;
            public string endEvent;
        }

        internal class LayerDef
        {
            public readonly List<StateDef> states = new List<StateDef>();
            public readonly Dictionary<string, string> triggers = new Dictionary<string, string>();
            public readonly Dictionary<(string, bool), string> bools = new Dictionary<(string, bool), string>();
        }

        internal readonly List<LayerDef> m_Layers = new List<LayerDef>();
        internal readonly List<string> m_Parameters = new List<string>();

        public RuntimeAnimatorController() { }

        internal virtual RuntimeAnimatorController Definition => this;

        /// <summary>A state of `length` seconds; the first state of a layer is its default; after `length` it enters `next` (null: it holds).</summary>
        public RuntimeAnimatorController State(string name, float length, int layer = 0, string next = null)
        {
            Layer(layer).states.Add(new StateDef { name = name, length = length, next = next });
            return this;
        }

        /// <summary>An animation event at the end of the state's clip: calls `function` on the object's scripts.</summary>
        public RuntimeAnimatorController Event(string state, string function, int layer = 0)
        {
            FindState(layer, state).endEvent = function;
            return this;
        }

        /// <summary>SetTrigger(trigger) enters the state.</summary>
        public RuntimeAnimatorController Trigger(string trigger, string state, int layer = 0)
        {
            Layer(layer).triggers[trigger] = state;
            AddParameter(trigger);
            return this;
        }

        /// <summary>SetBool(parameter, value) enters the state.</summary>
        public RuntimeAnimatorController Bool(string parameter, bool value, string state, int layer = 0)
        {
            Layer(layer).bools[(parameter, value)] = state;
            AddParameter(parameter);
            return this;
        }

        /// <summary>A float parameter (listed in Animator.parameters).</summary>
        public RuntimeAnimatorController Float(string parameter)
        {
            AddParameter(parameter);
            return this;
        }

        private LayerDef Layer(int layer)
        {
            while (m_Layers.Count <= layer)
                m_Layers.Add(new LayerDef());
            return m_Layers[layer];
        }

        private void AddParameter(string name)
        {
            if (!m_Parameters.Contains(name))
                m_Parameters.Add(name);
        }

        internal StateDef FindState(int layer, string name)
        {
            if (layer >= m_Layers.Count)
                return null;
            return m_Layers[layer].states.Find(s => s.name == name);
        }
    }

    /// <summary>Plays its base controller's states (the clip overrides are art, which is not simulated).</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;

        public AnimatorOverrideController() { }

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            m_Controller = controller;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        internal override RuntimeAnimatorController Definition => m_Controller ? m_Controller.Definition : this;
    }
}
