/*
 * StateData asset storing StateParameter definitions, each with a name, ID, icon, SE track number,
 * how it lasts, a turn count and passive effects, looked up by ID. BattleState is a separate plain
 * object holding a valid flag and a turn counter for one combatant, and it is reset through Clear.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data
{
    [CreateAssetMenu(menuName = "ScriptableObject/StateData")]
    public class StateData : ScriptableObject
    {
        [SerializeField]
        private List<StateParameter> _list;
        public List<StateParameter> List { get { return _list; } set { _list = value; } }

        /// <summary>
        /// Looks the entry up by its ID field rather than by position, and returns null when no
        /// entry matches.
        /// </summary>
        public StateParameter this[int id]
        {
            get { return _list.Find(x => x.ID == id); }
        }

        /// <summary>
        /// Returns the number of entries, not the highest ID; for example, IDs 1, 2 and 7 give 3.
        /// </summary>
        public int GetCount()
        {
            return _list.Count;
        }
    }

    [System.Serializable]
    public class StateParameter
    {
        [SerializeField]
        private string _name;
        [SerializeField]
        private int _id;
        [SerializeField]
        private Sprite _icon;
        [SerializeField]
        private int _seTrackNo;
        [SerializeField]
        private StateLastsType _lastsType;
        [SerializeField]
        private int _turn;
        [SerializeField]
        private List<PassiveEffect> _passives;

        public string Name { get { return _name; } set { _name = value; } }
        public int ID { get { return _id; } set { _id = value; } }
        public Sprite Icon { get { return _icon; } set { _icon = value; } }
        public int SETrackNo { get { return _seTrackNo; } set { _seTrackNo = value; } }
        public StateLastsType LastsType { get { return _lastsType; } set { _lastsType = value; } }
        public int Turn { get { return _turn; } set { _turn = value; } }
        public List<PassiveEffect> Passives { get { return _passives; } set { _passives = value; } }
    }

    /// <summary>
    /// 戦闘ごと（敵、仲間）が持つ特有のステート
    /// </summary>
    public class BattleState
    {
        private bool _isValid;
        private int _turn;

        public bool IsValid {  get { return _isValid; }  set { _isValid = value; } }
        public int Turn {  get { return _turn; }  set { _turn = value; } }
        /// <summary>
        /// Calling Clear here means a new state starts exactly like a reset one, invalid with turn
        /// 0.
        /// </summary>
        public BattleState()
        {
            Clear();
        }

        public void Clear()
        {
            _isValid = false;
            _turn = 0;
        }
    }
}
