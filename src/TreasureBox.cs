/*
 * Impassable treasure box that holds one item, swaps between closed and open sprites, and can
 * spawn a popup showing the item's icon. Restart rebuilds the item and open state from save data.
 */
using UnityEngine;
using Game.Data;


public class TreasureBox : Actor
{
    public static readonly int DefaultSortingOrder = 1;
    public static readonly bool DefaultIsPassable = false;

    //内部変数
    //閉じているときのスプライト
    [SerializeField]
    private Sprite _closeSprite;
    //開いているときのスプライト
    [SerializeField]
    private Sprite _openSprite;
    //獲得したアイテムの表示
    [SerializeField]
    private GameObject itemPopUpPrefab;

    private bool _isOpen;
    private Item _item;

    //プロパティ
    public bool IsOpen
    {
        get { return _isOpen; }
    }

    public Item Item
    {
        get { return _item; }
        set { _item = value; }
    }

    public Sprite CloseSprite
    {
        get { return _closeSprite; }
        set { _closeSprite = value; }
    }

    public Sprite OpenSprite
    {
        get { return _openSprite; }
        set { _openSprite = value; }
    }

    public GameObject ItemPopUpPrefab
    {
        get { return itemPopUpPrefab; }
        set { itemPopUpPrefab = value; }
    }

    //成長の記録から状態を復元する
    public override void Restart(ActorSaveData saveData)
    {
        TreasureBoxSaveData boxData = (TreasureBoxSaveData)saveData;
        base.Restart(saveData);

        // Saved weapon data takes priority over a saved use item; with neither, _item keeps its
        // current value.
        if(boxData.weaponItem != null)
        {
            _item = new WeaponItem(boxData.weaponItem);
        }
        else if(boxData.useItem != null)
        {
            _item = new UseItem(boxData.useItem.id);
        }
        _isOpen = boxData.isOpen;

        // Only an open box gets a sprite here; a closed box keeps whatever sprite it already
        // shows.
        if(_isOpen)
        {
            spriteRenderer.sprite = _openSprite;
        }

    }

    //初期化
    public override void Init()
    {
        base.Init();
        IsPassable = DefaultIsPassable;
    }

    //メソッド
    //箱を開く
    public void Open()
    {
        spriteRenderer.sprite = _openSprite;
        _isOpen = true;
        // Opening plays the chest sound effect; Close is silent.
        SingletonDontDestroy<SoundManager>.Instance.PlaySE("宝箱");
    }

    //箱を閉じる
    public void Close()
    {
        spriteRenderer.sprite = _closeSprite;
        _isOpen = false;
    }

    public void StartItemPopUp()
    {
        // Needs a scene object named "WorldCanvas" and a non-null _item; the popup is placed 4
        // units above the box.
        GameObject canvas = GameObject.Find("WorldCanvas");
        GameObject instantiatePrefab = Instantiate(itemPopUpPrefab, canvas.transform);
        instantiatePrefab.GetComponent<SpriteRenderer>().sprite = _item.BaseParameter.Icon;

        Vector3 parentPosition = transform.position;
        instantiatePrefab.transform.position = new Vector3(parentPosition.x, parentPosition.y + 4, parentPosition.z);
    }
}
