/*
 * Scriptable asset listing shop item tables, where each table extends ItemTableParameter with a
 * list of fixed item tags.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data
{
    [CreateAssetMenu(menuName = "ScriptableObject/ShopItemTableData")]
    public class ShopItemTableData : ItemTableDataBase
    {
        [SerializeField]
        List<ShopItemTableParameter> _tables;
        /// <summary>
        /// Tables has a setter but no getter, so this class only exposes _tables for writing.
        /// </summary>
        public List<ShopItemTableParameter> Tables { set => _tables = value; }

    }

    [System.Serializable]
    public class ShopItemTableParameter : ItemTableParameter
    {
        [SerializeField]
        List<ItemTag> _fixedItems;
        public List<ItemTag> FixedItems { get { return _fixedItems; } set { _fixedItems = value; } }
    }
}
