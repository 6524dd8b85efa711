/*
 * Passable trap configured from a static TrapData table by SetTrapParameter, which must precede
 * Init. Init sets the sprite, builds the trap's skill action and decides whether it starts
 * visible.
 */
using UnityEngine;
using Game.Data;

//罠
public class Trap : Actor
{
    //静的フィールド
    private static TrapData trapData;
    public static readonly int DefaultSortingOrder = 0;
    public static readonly bool DefaultIsPassable = true;

    //内部変数
    private TrapParameter baseParameter;
    private GameAction _action;
    
    //プロパティ
    public static TrapData TrapData
    {
        set { trapData = value; }
    }

    public TrapParameter BaseParameter
    {
        get { return baseParameter; }
    }

    public GameAction Action
    {
        get { return _action; }
        set { _action = value; }
    }
    

    //初期化　+イベント登録
    public void SetTrapParameter(int id)
    {
        baseParameter = trapData[id];
    }

    public override void Init()
    {
        base.Init();
        IsPassable = DefaultIsPassable;

        spriteRenderer.sprite = baseParameter.Sprite;
        // Only the trap with ID 5 or with this exact name starts visible; every other trap starts
        // hidden.
        if(baseParameter.ID == 5 || baseParameter.Name == "ワープ") 
        {
            gameObject.SetActive(true);
        }
        else
        {

            gameObject.SetActive(false);
        }
        _action = new GameAction(this);
        _action.SetAction(ActionType.Skill, baseParameter.SkillID);
    }
}
