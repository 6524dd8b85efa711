/*
 * Defines the enemy placement table: an asset holding a list of EnemyTableParameter entries, each
 * with enemies that always appear and a weighted list to draw from at random. RafflePopItem picks
 * an enemy ID from such a list, optionally after excluding IDs that must not appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Data
{
    /// <summary>
    /// 敵配置テーブル
    /// </summary>
    [CreateAssetMenu(menuName = "ScriptableObject/EnemyTableData")]
    public class EnemyTableData : ItemTableDataBase
    {
        // 各テーブルデータのリスト
        [SerializeField, NamedArrayAttirbute("_number + F")] private List<EnemyTableParameter> _tableList;
        public List<EnemyTableParameter> TableList { get => _tableList; set => _tableList = value; }

        public EnemyTableParameter this[int index] { get => _tableList[index]; }
    }

    [Serializable]
    public class EnemyTableParameter : ItemTableParameterBase
    {
        /// <summary>
        /// 確定ポップのリスト
        /// </summary>
        [SerializeField]
        public List<EnemyPopParameter> fixedPopList;

        /// <summary>
        /// ランダムでポップするポップのリスト
        /// </summary>
        [SerializeField]
        public List<EnemyPopParameter> popList;

        /// <summary>
        /// ポップするアイテムをIDで返す
        /// </summary>
        public int RafflePopItem(List<EnemyPopParameter> list, List<int> notIncidenceIDs)
        {
            // 出現させないポップをリストから除外
            var alivePopListList = list.ToList();
            // Removing from a copy made by ToList leaves the caller's list and the serialized
            // table untouched.
            alivePopListList.RemoveAll(x => notIncidenceIDs.Contains(x.ID));

            // When every candidate is excluded, 0 is returned without drawing, which also keeps
            // the raffle from indexing an empty list.
            if (alivePopListList.Count == 0) return 0;
            return RafflePopItem(alivePopListList);
        }
        public int RafflePopItem(List<EnemyPopParameter> list)
        {
            // The shared Raffle helper returns an index into the given list, which is turned back
            // into the enemy's ID here.
            var index = RandomItemPopParameter.Raffle<EnemyPopParameter>(list);
            return list[index].ID;
        }
    }

    /// <summary>
    /// 処理が分かりやすくなるよに分けた
    /// </summary>
    [Serializable]
    public class EnemyFixedPopParameter
    {
        [SerializeField]
        private int _id;
        public int ID { get => _id; set => _id = value; }
    }

    [Serializable]
    public class EnemyPopParameter : RandomItemPopParameter
    {
        [SerializeField]
        private int _id;
        public int ID { get => _id; set => _id = value; }
    }
}
