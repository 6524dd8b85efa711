// Stand-in for Unity's ToggleGroup (see README): keeps at most one registered Toggle on, and one
// always on unless allowSwitchOff.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff = false;

        // Toggles register themselves while enabled (not serialized).
        private List<Toggle> m_Toggles;

        private List<Toggle> toggles => m_Toggles ?? (m_Toggles = new List<Toggle>());

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        protected override void Start()
        {
            EnsureValidState();
            base.Start();
        }

        protected override void OnEnable()
        {
            EnsureValidState();
            base.OnEnable();
        }

        /// <summary>
        /// Unity first throws an ArgumentException when the toggle is null or not registered in
        /// this group; this stub skips that check and turns off every other registered toggle.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle other in toggles.ToArray())
            {
                if (other == toggle)
                    continue;
                if (sendCallback)
                    other.isOn = false;
                else
                    other.SetIsOnWithoutNotify(false);
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            toggles.Remove(toggle);
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle))
                toggles.Add(toggle);
        }

        public void EnsureValidState()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && toggles.Count != 0)
            {
                toggles[0].isOn = true;
                NotifyToggleOn(toggles[0]);
            }
            Toggle[] active = ActiveToggles().ToArray();
            if (active.Length > 1)
            {
                Toggle first = GetFirstActiveToggle();
                foreach (Toggle toggle in active)
                {
                    if (toggle != first)
                        toggle.isOn = false;
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return toggles.Find(x => x.isOn) != null;
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return toggles.Where(x => x.isOn);
        }

        public Toggle GetFirstActiveToggle()
        {
            return ActiveToggles().FirstOrDefault();
        }
    }
}
