/*
 * Describes a dungeon as a ScriptableObject: a list of per-floor parameters (map size, wall and
 * ground tiles, and how many enemies, treasure boxes and traps to place) plus references to the
 * item, enemy and trap placement tables. GetFloor maps any floor number onto the entry whose band
 * covers it, so one entry can serve a run of consecutive floors. MaxFloorNum and Floors expose
 * only setters, so reads go through GetFloor and the serialized fields.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Game.Data
{
    [CreateAssetMenu(menuName = "ScriptableObject/DungeonData")]
    public class DungeonData : ScriptableObject
    {
        [SerializeField] private int _maxFloorNum;
        public int MaxFloorNum { set => _maxFloorNum = value; }

        [SerializeField, NamedArrayAttirbute("_number + F")] private List<DungeonFloorParameter> _floors;
        public List<DungeonFloorParameter> Floors { set => _floors = value; }

        /// <summary>
        /// 指定された階層のパラメーターを取得
        /// </summary>
        public DungeonFloorParameter GetFloor(int floorNum)
        {
            // Entries must be sorted by ascending Number, and each covers floors from its own
            // Number up to the next entry's Number minus one. With entries numbered 1, 5 and 10,
            // floor 7 fails 1 <= 7 < 5, matches 5 <= 7 < 10 at i = 1, and returns the entry
            // numbered 5.
            int index = 0;

            // Floors at or beyond the last entry's Number, such as 12 in that example, all use the
            // last entry.
            if (floorNum >= _floors.Last().Number)
                index = _floors.Count - 1;
            else
            {
                for(int i = 0; i < _floors.Count; i++)
                {
                    if(_floors[i].Number <= floorNum && floorNum < _floors[i + 1].Number)
                    {
                        index = i;
                        break;
                    }
                }
            }

            return _floors[index];
        }

        // 各テーブルデータ
        [SerializeField] private ItemTableData itemTables;
        public ItemTableData ItemTables { get => itemTables; set => itemTables = value; }

        [SerializeField] private EnemyTableData enemyTables;
        public EnemyTableData EnemyTables { get => enemyTables; set => enemyTables = value; }

        [SerializeField] private TrapTableData trapTables;
        public TrapTableData TrapTables { get => trapTables; set => trapTables = value; }
    }

    /// <summary>
    /// ダンジョン階層ごとのパラメーター
    /// </summary>
    [System.Serializable]
    public class DungeonFloorParameter
    {
        [SerializeField]
        private int _number;
        public int Number { get => _number; set => _number = value; }

        [SerializeField]
        private int _width;
        public int Width { get => _width; set => _width = value; }

        [SerializeField]
        private int _height;
        public int Height { get => _height; set => _height = value; }

        [SerializeField]
        private TileBase _wallTile;
        public TileBase WallTile { get => _wallTile; set => _wallTile = value; }

        [SerializeField]
        private TileBase _groundTile;
        public TileBase GroundTile { get => _groundTile; set => _groundTile = value; }

        [SerializeField]
        private int _floorExpandNum;
        public int FloorExpandNum { get => _floorExpandNum; set => _floorExpandNum = value; }

        [SerializeField]
        private int _enemyPopNum;
        public int EnemyPopNum { get => _enemyPopNum; set => _enemyPopNum = value; }

        [SerializeField]
        private int _treasureBoxPopNum;
        public int TreasureBoxPopNum { get => _treasureBoxPopNum; set => _treasureBoxPopNum = value; }

        [SerializeField]
        private int _trapPopNum;
        public int TrapPopNum { get => _trapPopNum; set => _trapPopNum = value; }
    }
}
