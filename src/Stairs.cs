/*
 * Stairs actor that starts hidden after Init and is shown only when ChangeToMagicCircle swaps it
 * to the circle sprite. Restart reapplies a saved MagicCircle type.
 */
using UnityEngine;
using Game.Data;


//階段
public class Stairs : Actor
{
    public static readonly int DefaultSortingOrder = 0;
    public static readonly bool DefaultIsPassable = true;

    //内部変数
    [SerializeField]
    private StairsType _currentType;
    [SerializeField]
    private Sprite _ascendingSprite;
    [SerializeField]
    private Sprite _descendingSprite;
    [SerializeField]
    private Sprite _descendingCircleSprite;

    public enum StairsType { Normal, MagicCircle }

    //プロパティ
    public StairsType CurrentType
    {
        get { return _currentType; }
        set { _currentType = value; }
    }

    public Sprite AscendingSprite
    {
        set { _ascendingSprite = value; }
    }

    public Sprite DescendingSprite
    {
        set { _descendingSprite = value; }
    }

    public Sprite DescendingCircleSprite
    {
        set { _descendingCircleSprite = value; }
    }

    public override void Init()
    {
        base.Init();
        IsPassable = DefaultIsPassable;
        gameObject.SetActive(false);
    }

    //メソッド
    //転移魔法陣に切り替える
    public void ChangeToMagicCircle()
    {
        // Because of this early return, stairs whose serialized type is already MagicCircle stay
        // hidden and are not shown by this call.
        if(_currentType == StairsType.MagicCircle) { return; }
        _currentType = StairsType.MagicCircle;
        spriteRenderer.sprite = _descendingCircleSprite;
        gameObject.SetActive(true);
    }

    public override void Restart(ActorSaveData saveData)
    {
        base.Restart(saveData);
        // The save data must be StairsSaveData, or the cast throws.
        if(((StairsSaveData)saveData).currentType == StairsType.MagicCircle)
        {
            ChangeToMagicCircle();
        }
    }
}
