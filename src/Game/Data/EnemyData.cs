/*
 * Holds enemy definitions in a ScriptableObject, along with the types used inside each entry:
 * stats inherited from BattlerParameter, experience and coin rewards, drop items, weighted skill
 * choices, passives and a movement style. The indexer finds an enemy by ID, IsBoss classifies it
 * by name, and RaffleItem rolls one drop from a list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data
{
    [CreateAssetMenu(menuName = "ScriptableObject/EnemyData")]
    public class EnemyData : ScriptableObject
    {
        [SerializeField]
        private List<EnemyParameter> _list = new List<EnemyParameter>();

        public List<EnemyParameter> List { get => _list; set => _list = value; }

        public EnemyParameter this[int id] => _list.Find(x => x.ID == id);

        public bool IsBoss(int id)
        {
            // Boss status comes from matching the enemy's name against three fixed names rather
            // than from a flag, so renaming one of those enemies in the asset changes the result.
            var name = this[id].Name;
            if(name == "ドラゴン" || name == "クラーケン" || name == "じゃしんちゃん")
            return true;

            return false;
        }
    }

    [Serializable]
    public class ActionPattern
    {
        [SerializeField]
        private int _skillID;
        public int SkillID { get => _skillID; set => _skillID = value; }

        [SerializeField]
        private int _raito;
        public int Raito { get => _raito; set => _raito = value; }
    }

    [Serializable]
    public class EnemyParameter : BattlerParameter
    {
        /// <summary>
        /// Field initializers give new inspector entries an experience type of MaxHP and, further
        /// down, a coin reward of 2.
        /// </summary>
        [SerializeField]
        private ExperienceTypes _expTypes = ExperienceTypes.MaxHP;
        public ExperienceTypes ExpTypes { get => _expTypes; set => _expTypes = value; }

        [SerializeField]
        private int _exp;
        public int Exp { get => _exp; set => _exp = value; }

        [SerializeField]
        private int _coin = 2;
        public int Coin { get => _coin; set => _coin = value; }

        [SerializeField]
        private List<ItemDropParameter> _dropItems;
        public List<ItemDropParameter> DropItems { get => _dropItems; set => _dropItems = value; }

        [SerializeField]
        private List<ActionPattern> _actionPattern;
        public List<ActionPattern> ActionPattern { get => _actionPattern; set => _actionPattern = value; }

        [SerializeField]
        private List<PassiveEffect> _passives;
        public List<PassiveEffect> Passives { get => _passives; set => _passives = value; }

        // 行動タイプ
        public enum AutoMoveType
        {
            Forward, // 正面に攻撃
            Random,  // ランダムにコマンドを決める
            Tracking // 追跡してくる
        }

        [SerializeField]
        private AutoMoveType _moveType;
        public AutoMoveType MoveType { get => _moveType; set => _moveType = value; }
    }

    // ドロップアイテムのパラメーター
    [Serializable]
    public class ItemDropParameter : ItemPopParameter
    {
        public static ItemDropParameter RaffleItem(List<ItemDropParameter> dropList)
        {
            // Ratios act as cumulative percentages against a roll from 0 to 99. With ratios 30 and
            // 50, a roll of 45 skips the first (45 < 30 fails) and returns the second (45 < 80). A
            // roll of 85 passes every threshold and gets null, meaning no drop, as does an empty
            // list.
            var index = 0;
            var random = UnityEngine.Random.Range(0, 100);
            foreach (var item in dropList)
            {
                index += item.Ratio;
                if (random < index)
                    return item;
            }

            return null;
        }
    }
}
