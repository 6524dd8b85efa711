/*
 * Save-data snapshots for stage objects and items. Each ActorSaveData subclass copies the
 * changeable values of one live object on top of what the base class captures: the stairs type,
 * switch state, box contents and open flag, statue or trap ID, or dropped item. Items are reduced
 * to their BaseParameter ID, and weapons also keep their AttackPower, Durability and
 * ModifyDurability values. Classes that hold an item use two typed fields, of which the
 * constructor fills at most one.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Game.Data
{
    /// <summary>
    /// 階段セーブデータ
    /// </summary>
    public class StairsSaveData : ActorSaveData
    {
        public Stairs.StairsType currentType;

        /// <summary>
        /// The parameterless constructors of these classes set no fields, so every value stays at
        /// its default until it is assigned.
        /// </summary>
        public StairsSaveData() : base()
        {
        }
        public StairsSaveData(Stairs stairs) : base(stairs)
        {
            currentType = stairs.CurrentType;
        }
    }

    /// <summary>
    /// スイッチセーブデータ
    /// </summary>
    public class SwitchSaveData : ActorSaveData
    {
        public bool isState;

        public SwitchSaveData() : base()
        {
        }
        public SwitchSaveData(Switch sw) : base(sw)
        {
            isState = sw.IsState;
        }
    }

    /// <summary>
    /// 宝箱セーブデータ
    /// </summary>
    public class TreasureBoxSaveData : ActorSaveData
    {
        public UseItemSaveData useItem;
        public WeaponItemSaveData weaponItem;
        public bool isOpen;

        public TreasureBoxSaveData() : base()
        {
        }
        public TreasureBoxSaveData(TreasureBox treasureBox) : base(treasureBox)
        {
            // アイテム生成
            if (treasureBox.Item != null)
            {
                // GetType() is compared for an exact match, so an item of a subclass of WeaponItem
                // or UseItem fills neither field. A null Item also leaves both fields null.
                if (treasureBox.Item.GetType() == typeof(WeaponItem))
                {
                    weaponItem = new WeaponItemSaveData((WeaponItem)treasureBox.Item);
                }
                else if (treasureBox.Item.GetType() == typeof(UseItem))
                {
                    useItem = new UseItemSaveData((UseItem)treasureBox.Item);
                }
            }
            isOpen = treasureBox.IsOpen;
        }
    }

    /// <summary>
    /// 石像セーブデータ
    /// </summary>
    public class StatueSaveData : ActorSaveData
    {
        public int id;

        public StatueSaveData() : base()
        {
        }
        public StatueSaveData(Statue statue) : base(statue)
        {
            id = statue.BaseParameter.ID;
        }
    }

    /// <summary>
    /// トラップセーブデータ
    /// </summary>
    public class TrapSaveData : ActorSaveData
    {
        public int id;

        public TrapSaveData() : base()
        {
        }
        public TrapSaveData(Trap trap) : base(trap)
        {
            id = trap.BaseParameter.ID;
        }
    }

    /// <summary>
    /// ドロップアイテムセーブデータ
    /// </summary>
    public class DropItemSaveData : ActorSaveData
    {
        public UseItemSaveData useItem;
        public WeaponItemSaveData wepItem;

        public DropItemSaveData() : base() { }

        public DropItemSaveData(DropItem dropItem) : base(dropItem)
        {
            // Only an item whose type is exactly UseItem fills useItem. Every other item is cast
            // to WeaponItem, so it must be one.
            if(dropItem.Item.GetType() == typeof(UseItem))
            {
                useItem = new UseItemSaveData((UseItem)dropItem.Item);
                return;
            }
            wepItem = new WeaponItemSaveData((WeaponItem)dropItem.Item);
        }
    }

    /// <summary>
    /// アイテムセーブデータ
    /// </summary>
    public class ItemSaveData
    {
        public int id;

        public ItemSaveData() { }

        /// <summary>
        /// Only the ID from the item's BaseParameter is kept, so an item is recreated from the
        /// parameters stored under that ID.
        /// </summary>
        public ItemSaveData(Item item)
        {
            id = item.BaseParameter.ID;
        }
    }

    /// <summary>
    /// 消費アイテムセーブデータ
    /// </summary>
    public class UseItemSaveData : ItemSaveData
    {
        /// <summary>
        /// Adds no fields; the separate type lets containers keep a use item apart from a weapon
        /// item.
        /// </summary>
        public UseItemSaveData() : base() { }
        public UseItemSaveData(UseItem item) : base(item)
        {

        }
    }

    /// <summary>
    /// 武器アイテムセーブデータ
    /// </summary>
    public class WeaponItemSaveData : ItemSaveData
    {
        public int atk;
        public int dcy;
        public int _modifyDcy;

        public WeaponItemSaveData() : base() { }

        /// <summary>
        /// Keeps the live per-instance values on top of the ID; for example, a weapon with
        /// AttackPower 5 and Durability 20 stores atk 5 and dcy 20.
        /// </summary>
        public WeaponItemSaveData(WeaponItem item) : base(item)
        {
            atk = item.AttackPower;
            dcy = item.Durability;
            _modifyDcy = item.ModifyDurability;
        }
    }
}
