/*
 * TrapTableData asset holding a list of trap tables. Each table holds a list of pop entries, each
 * adding a trap ID to the random-pop fields it inherits.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data
{
    [CreateAssetMenu(menuName = "ScriptableObject/TrapTableData")]
    public class TrapTableData : ItemTableDataBase
    {
        [SerializeField, NamedArrayAttirbute("_number + F")]
        private List<TrapTableParameter> _tableList;
        public List<TrapTableParameter> TableList { get { return _tableList; } set { _tableList = value; } }
        /// <summary>
        /// Unlike the ID lookups in the other data assets, this indexer uses list position, so an
        /// out-of-range index throws ArgumentOutOfRangeException.
        /// </summary>
        public TrapTableParameter this[int index] {  get { return _tableList[index]; } }
    }

    [System.Serializable]
    public class TrapTableParameter : ItemTableParameterBase
    {
        [SerializeField]
        public List<TrapPopParameter> popList;
    }

    [System.Serializable]
    public class TrapPopParameter : RandomItemPopParameter
    {
        [SerializeField]
        private int _id;
        public int ID { get { return _id; } set { _id = value; } }
    }
}
