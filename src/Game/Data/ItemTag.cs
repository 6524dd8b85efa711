using UnityEngine;

namespace Game.Data
{
    /// <summary>
    /// アイテムの種別と ID の組。ショップの品物や仲間がくれるアイテムを指す。
    /// JSON（ShopItems のセーブ）からはコンストラクタで作り直される。
    /// </summary>
    [System.Serializable]
    public class ItemTag
    {
        [SerializeField]
        private ItemCategory _category;
        [SerializeField]
        private int _id;

        public ItemCategory Category { get { return _category; } }
        public int ID { get { return _id; } }

        public ItemTag(ItemCategory category, int id)
        {
            _category = category;
            _id = id;
        }
    }

    /// <summary>
    /// アイテムの大分類。抽選のカテゴリ番号 0 が武器、1 から先が持ち物。
    /// </summary>
    public enum ItemCategory
    {
        Weapon,
        UseItem,
    }

    /// <summary>
    /// 持ち物の分類。0～3 は抽選のカテゴリ番号 1～4（(int)category + 1）になる。
    /// JobBox は抽選表に載らない仕事の箱。
    /// </summary>
    public enum UseItemCategory
    {
        Potion = 0,
        Scroll = 1,
        Charm = 2,
        Food = 3,
        JobBox,
    }

    /// <summary>
    /// 持ち物の使われ方。Normal は持ち歩く、Instant は拾うとすぐ使う、
    /// Timed はフロア終了で消える、Special は捨てられない。
    /// </summary>
    public enum ItemType
    {
        Normal,
        Instant,
        Timed,
        Special,
    }
}
