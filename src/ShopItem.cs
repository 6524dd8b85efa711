/*
 * Pairs a shop offer's ItemTag with a stock flag that starts true and is cleared when the item is
 * bought.
 */
using UnityEngine;
public class ShopItem
{
    Game.Data.ItemTag _itemTag;
    public Game.Data.ItemTag ItemTag { get { return _itemTag; } }
    bool _stock;
    public bool Stock { get { return _stock; } set{_stock = value;} }
    public ShopItem(Game.Data.ItemTag itemTag)
    {
        _itemTag = itemTag;
        _stock = true;
    }
}
