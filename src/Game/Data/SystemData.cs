/*
 * SystemData asset wrapping one system sound setting, which serialises a name and a track number
 * that can be edited in the inspector.
 */
using UnityEngine;

namespace Game.Data
{
    [CreateAssetMenu(menuName = "ScriptableObject/SystemData")]
    public class SystemData : ScriptableObject
    {
        [SerializeField]
        private SystemSoundSettingParameter _systemSESetting;
        public SystemSoundSettingParameter SystemSESetting { get { return _systemSESetting; } set { _systemSESetting = value; } }
    }

    [System.Serializable]
    public class SystemSoundSettingParameter
    {
        /// <summary>
        /// These fields have no properties, so they are reachable only through Unity serialisation.
        /// </summary>
        [SerializeField]
        private string _name;
        [SerializeField]
        private int _trackNo;
    }
}
