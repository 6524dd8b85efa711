/*
 * Serialized asset holding the category weights and a list of floor-keyed pop tables, read through
 * TableList or the indexer. The floor lookup itself comes from the base class.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data {
    [CreateAssetMenu(menuName = "ScriptableObject/ItemTableData")]
    public class ItemTableData : ItemTableDataBase {
        [SerializeField]
        private ItemPopCategoryRatio _itemCategoryRatio;
        public ItemPopCategoryRatio ItemCategoryRate { get => _itemCategoryRatio; }

        [SerializeField, NamedArrayAttirbute("_number + F")]
        private List<ItemTableParameter> _tableList;

        public List< ItemTableParameter > TableList { set => _tableList = value;
            get => _tableList; }

        public ItemTableParameter this[int index] { get => _tableList[index]; }
    }
}
