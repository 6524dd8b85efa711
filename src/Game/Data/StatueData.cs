/*
 * StatueData asset holding statue definitions, each a name, ID, sprite and skill ID, looked up by
 * ID through the indexer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data
{
    /// <summary>
    /// 石像データ.
    /// </summary>
    [CreateAssetMenu(menuName = "ScriptableObject/StatueData")]
    public class StatueData : ScriptableObject
    {
        [SerializeField]
        List<StatueParameter> _list;
        /// <summary>
        /// List is write-only, so the indexer is the only read access this class offers.
        /// </summary>
        public List<StatueParameter> List { set => _list = value; }

        /// <summary>
        /// Returns the first entry whose ID equals id, or null when none matches.
        /// </summary>
        public StatueParameter this[int id]
        {
            get { return _list.Find(x => x.ID == id); }
        }
    }

    /// <summary>
    /// 石像パラメータ.
    /// </summary>
    [System.Serializable]
    public class StatueParameter
    {
        [SerializeField]
        private string _name;
        [SerializeField]
        private int _id;
        [SerializeField]
        private Sprite _sprite;
        [SerializeField]
        private int _skillID;

        public int ID { get { return _id; } set { _id = value; } }
        public string Name { get { return _name; } set { _name = value; } }
        public Sprite Sprite { get { return _sprite; } set { _sprite = value; } }
        public int SkillID { get { return _skillID; } set { _skillID = value; } }
    }
}
