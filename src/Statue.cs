/*
 * Impassable statue whose sprite and skill come from a parameter looked up by id in a static
 * StatueData table. SetParameter must run after the table is assigned and before Init, which reads
 * the parameter and builds the statue's skill action.
 */
using UnityEngine;
using Game.Data;

//像

public class Statue : Actor
{
    //静的フィールド
    private static StatueData statueData;
    public static readonly int DefaultSortingOrder = 1;
    public static readonly bool DefaultIsPassable = false;

    //内部変数
    private StatueParameter baseParameter;
    private GameAction _action;

    //プロパティ
    public static StatueData StatueData
    {
        set { statueData = value; }
    }

    public GameAction Aciton
    {
        get { return _action; }
    }

    public StatueParameter BaseParameter
    {
        get { return baseParameter; }
        set { baseParameter = value; }
    }

    //初期化　＋イベント登録
    public override void Init()
    {
        base.Init();
        IsPassable = DefaultIsPassable;

        spriteRenderer.sprite = baseParameter.Sprite;
        _action = new GameAction(this);
        _action.SetAction(ActionType.Skill, baseParameter.SkillID);

    }

    //パラメータにIDを割り当て、変更する
    public void SetParameter(int id)
    {
        baseParameter = statueData[id];
    }
}
