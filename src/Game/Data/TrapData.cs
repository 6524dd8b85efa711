/*
 * TrapData asset holding trap definitions. Each entry is a name, ID, sprite and skill ID, and the
 * asset's indexer finds an entry by its ID field.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Game.Data
{
    /// <summary>
    /// トラップパラメータ.
    /// </summary>
    [System.Serializable]
    public class TrapParameter
    {
        [SerializeField]
        private string _name;
        [SerializeField]
        private int _id;
        [SerializeField]
        private Sprite _sprite;
        [SerializeField]
        private int _skillID;

        public string Name { get { return _name; } set { _name = value; } }
        public int ID { get { return _id; } set { _id = value; } }
        public Sprite Sprite { get { return _sprite; } set { _sprite = value; } }
        public int SkillID { get { return _skillID; }  set { _skillID = value; } }
    }

    /// <summary>
    /// トラップデータ
    /// </summary>
    [CreateAssetMenu(menuName = "ScriptableObject/TrapData")]
    public class TrapData : ScriptableObject
    {
        [SerializeField]
        private List<TrapParameter> _list;
        public List<TrapParameter> List { get { return _list; } set { _list = value; } }

        /// <summary>
        /// Returns the first entry whose ID equals id, or null when no entry matches; for example,
        /// this[3] finds the trap with ID 3 wherever it sits in the list.
        /// </summary>
        public TrapParameter this[int id]
        {
            get { return _list.Find(x => x.ID == id); }
        }
    }
}
