/*
 * Projectile actor that flies straight across the grid and gathers targets for its GameAction.
 * SetBulletParameter must run before Init, which reads the parameter's speed and ID, and the
 * static BulletData must be set before either. Shot places it and starts a grid move of the
 * bullet's Distance, Update checks for targets after each finished step, and Death hands
 * everything collected to the action and hides the object. TestShot runs the same checks step by
 * step at once with the object hidden.
 */
using Game.Data;
using UnityEngine;

[System.Serializable]
public class Bullet : Actor
{

    public static readonly bool DefaultIsPassable = true;


    private static BulletData bulletData;
    public static BulletData BulletData
    {
        get { return bulletData; }
        set { bulletData = value; }
    }

    public bool CanPiercing()
    {
        return baseParameter.Range.HasPierceAttribute;
    }

    private BulletParameter baseParameter;
    public BulletParameter BaseParameter
    {
        get { return baseParameter; }
        set { baseParameter = value; }
    }
    private GameAction _action;
    public GameAction Action
    {
        get { return _action; }
        set { _action = value; }
    }
    private Battler source;
    public Battler Source
    {
        get { return source; }
        set { source = value; }
    }

    /// <summary>
    /// Collects targets over the whole flight, so a piercing bullet can gather several; passed to
    /// the action in Death.
    /// </summary>
    System.Collections.Generic.List<Actor> Targets;



    // 生存状態
    private bool _isDead;
    public bool IsDead
    {
        get { return _isDead; }
    }


    /// <summary>
    /// Reset by Init; Update copies _gridMoveCount into it after each check so a step is examined
    /// only once.
    /// </summary>
    private int _checkCount;

    
    public override void Init()
    {
        base.Init();
        MoveSpeed = baseParameter.Speed;
        IsPassable = DefaultIsPassable;
        _action = new GameAction(this);
        _action.SetAction(ActionType.Bullet, baseParameter.ID);
        Targets = new System.Collections.Generic.List<Actor>();
        CommandState = CommandStates.Accept;
        _checkCount = 0;
    }

    public void SetBulletParameter(int id)
    {
        baseParameter = bulletData[id];
        Animator.runtimeAnimatorController = bulletData[id].AnimatorOVController; 
    }

    public void Shot(Vector3Int pos, Direct direct)
    {
        // アクター
        gameObject.SetActive(true);
        SpriteDirect = direct;
        _action.SetAction(ActionType.Bullet, baseParameter.ID);
        // 出現可能な場所かチェック
        if (!Place(pos,0))
        {
            // すぐ消滅
            Death();
            return;
        }
        // 直進
        if (!GridMove(direct,baseParameter.Distance))
        {
            // 移動できず即時終了
            CommandState = CommandStates.EsecutionEnd;
        }


    }
    public void TestShot(Vector3Int pos, Direct direct)
    {
        // アクター
        gameObject.SetActive(false);
        SpriteDirect = direct;
        _action.SetAction(ActionType.Bullet, baseParameter.ID);
        int distance = baseParameter.Distance;
        // Advances before placing, so the start tile itself is never checked; a non-piercing
        // bullet stops at the first tile with targets or where the player or an enemy stands.
        for(int i=0;i< distance; i++)
        {
            // 前に進む
            Vector2Int dirVec = GetDirection(direct);
            pos.x += dirVec.x;
            pos.y += dirVec.y;
            // 出現可能な場所かチェック
            if (!Place(pos, 0))
            {
                // 移動できず即時終了
                break;
            }
            // ターゲットが見つかった
            if (ActionMakeTargets() && !CanPiercing())
            {
                // 移動できず即時終了
                break;
            }
            // 貫通攻撃ではないので、
            if (!CanPiercing())
            {
                bool hit = false;
                // Stops on the player's or an enemy's tile even when MakeTargets found no target
                // there.
                if (GridPosition == player.Unit.GridPosition)
                {
                    hit = true;
                }

                foreach (var enemy in enemyManager.EnemyList)
                {
                    if (GridPosition == enemy.GridPosition)
                    {
                        hit = true;
                        break;
                    }
                }
                if (hit)
                {
                    break;
                }
            }

        }
        // Ends with Death in every case, so the action receives the targets collected along the
        // path.
        Death();

    }
    protected override void Update()
    {
        base.Update();

        if(IsDead)
        {
            return;
        }
        // 動いていない && 前の進んだ回数の更新が行われていない = 移動した
        if(IsMoving == false && _checkCount != _gridMoveCount)
        {
            // ターゲットが見つかった
            if (ActionMakeTargets() && !CanPiercing())
            {
                // 移動できず即時終了
                CommandState = CommandStates.EsecutionEnd;
            }
            else
            {
                // 貫通攻撃ではないので、
                if (!CanPiercing())
                {
                    // Like TestShot, a non-piercing bullet also ends on the player's or an enemy's
                    // tile without a target.
                    if (GridPosition == player.Unit.GridPosition)
                    {
                        CommandState = CommandStates.EsecutionEnd;
                    }


                    foreach (var enemy in enemyManager.EnemyList)
                    {
                        if (GridPosition == enemy.GridPosition)
                        {
                            CommandState = CommandStates.EsecutionEnd;
                            break;
                        }
                    }
                }
            }
            _checkCount = _gridMoveCount;
        }
        if (CommandState == CommandStates.EsecutionEnd)
        {
            Death();
        }
    }
    public void Death()
    {
        // Clears movement state and marks the bullet dead so Update stops checking.
        _gridMoveCount = 0;
        _isMoving = false;
        _isDead = true;
        _action.SetTarget(Targets);
        gameObject.SetActive(false);
    }
    private bool ActionMakeTargets()
    {
        // MakeTargets is rerun for the current tile on each step, and its targets are appended to
        // the running list.
        if (Action.MakeTargets())
        {
            Targets.AddRange(Action.Targets);
            return true;
        }
        return false;
    }

}
