/*
 * Map actor that holds an item, shows its icon and can be passed over.
 */
using Game.Data;
using UnityEngine;

[System.Serializable]
public class DropItem : Actor
{
    public static readonly int DefaultSortingOrder = 0;

    public static readonly bool DefaultIsPassable = true;

    Item _item;
    public Item Item
    {
        get { return _item; }
        set
        {
            // Null clears the item but keeps the previous sprite.
            _item = value;
            if (_item != null)
            {
                spriteRenderer.sprite = Item.BaseParameter.Icon;
            }
        }
    }
    public void SetItem(ItemCategory category, int id)
    { }
    public override void Init()
    {
        IsPassable = DefaultIsPassable;
    }
}
