/*
 * Passable switch that starts off and, when pressed, shows its on sprite and activates the actor
 * passed to Connect. Restart presses it again if the save marks it on.
 */
using UnityEngine;
using Game.Data;

//スイッチ 
public class Switch : Actor
{
    //静的フィールド
    public static readonly int DefaultSortingOrder = 0;
    public static readonly bool DefaultIsPassable = true;
    //内部変数

    [SerializeField]
    private Sprite _onSwitchSprite;
    [SerializeField]
    private Sprite _offSwitchSprite;

    private bool _isState;
    
    private Actor _connectedObject;

    //プロパティ
    public bool IsState { get { return _isState; } }

    public Sprite OnSwitchSprite { set { _onSwitchSprite = value; } }
    public Sprite OffSwitchSprite { set { _offSwitchSprite = value; } }

    //初期化
    public override void Init()
    {
        base.Init();
        IsPassable = DefaultIsPassable;
        _isState = false;
        spriteRenderer.sprite = _offSwitchSprite;

    }

    //成長の記録からステータスを反映させる
    public override void Restart(ActorSaveData saveData)
    {
        SwitchSaveData switchData = (SwitchSaveData)saveData;
        base.Restart(saveData);
        if(switchData.isState) { Press(); }
    }

    //メソッド
    //つながっているオブジェクトを登録
    public void Connect(Actor connectObject)
    {
        _connectedObject = connectObject;
    }

    //スイッチを押して、つながっているオブジェクトを起動する
    public void Press()
    {
        _isState = true;
        spriteRenderer.sprite = _onSwitchSprite;
        // Connect must have been called first; this code only ever activates the connected object,
        // never deactivates it.
        _connectedObject.gameObject.SetActive(true);

    }
}
