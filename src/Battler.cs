/*
 * Combat layer over a grid Actor: hit points clamped to a maximum, a state array indexed by state
 * IDs from the shared static StateData, passive effects gathered from active states, hit and guard
 * rolls, and several ways to pick a step on the grid. Init must run after StateData is assigned,
 * because it sizes the state array from it, and the state-ID lookups read it too. State changes go
 * through SetState and RemoveState, which switch the frozen animation and call
 * UpdateModifyParameter so subclasses can recompute. Each movement helper, on a successful step,
 * turns the sprite that way and sets CommandState to Esecution.
 */
using Game.Data;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Battler : Actor, IDamageable, IRecoveryable
{
    public static readonly int DefaultSortingOrder = 1;

    public static readonly bool DefaultIsPassable = true;

    /// <summary>
    /// Starting values that Init writes into _damageRate and _recoveryRate.
    /// </summary>
    public const int DefalutDamageRate = 1;
    public const int DefalutRecoveryRate = 1;

    protected BattleCommand _command;
    protected GameAction _action;
    protected GameActionResult _result;
    /// <summary>
    /// Set as a side effect of OpenTreasureBox and PrayStatue, so FrontActor holds the last actor
    /// found in front, or null.
    /// </summary>
    protected Actor frontActor;
    protected BattlerParameter baseParameter;
    protected int _maxHP;
    protected int _hp;
    /// <summary>
    /// One slot per state ID; loops over real states start at 1, while slot 0 is set only through
    /// AddState(0), Revival and Restart.
    /// </summary>
    protected BattleState[] _states;
    protected int _damageRate;
    protected int _recoveryRate;
    private Battler _target;
    private Vector3Int _destination;

    /// <summary>
    /// Shared by every Battler; must be assigned through StateData before Init or any state lookup
    /// runs.
    /// </summary>
    protected static StateData stateData;
    public static StateData StateData
    {
        set { stateData = value; }
    }
    public BattleCommand Command
    {
        get { return _command; }
        set { _command = value; }
    }
    public GameAction Action
    {
        get { return _action; }
    }
    public GameActionResult Result
    {
        get { return _result; }
    }
    public Actor FrontActor
    {
        get { return frontActor; }
    }
    public BattlerParameter BaseParameter
    {
        get { return baseParameter; }
        set { baseParameter = value; }
    }
    public virtual int MaxHP
    {
        get { return _maxHP; }
        set { _maxHP = value; }
    }
    public virtual int HP
    {
        get { return _hp; }
        // Clamps to 0..MaxHP: with MaxHP 30, writing 45 stores 30 and writing -5 stores 0. MaxHP's
        // setter does not re-clamp, so lowering it leaves HP above it until the next write.
        set { _hp = Mathf.Clamp(value, 0, _maxHP); }
    }
    public BattleState[] States
    {
        get { return _states; }
        set { _states = value; }
    }
    public int DamageRate
    {
        get { return _damageRate; }
        set { _damageRate = value; }
    }
    public int RecoveryRate
    {
        get { return _recoveryRate; }
        set { _recoveryRate = value; }
    }
    /// <summary>
    /// Reads baseParameter directly, so it throws if no parameter has been set.
    /// </summary>
    public virtual int ATK()
    {
        return baseParameter.AttackPower;
    }

    /// <summary>
    /// Each lookup searches the state list linearly by an exact name literal on every call, so
    /// renaming a state in the data changes which ID is found.
    /// </summary>
    public static int GetDeathStateID()
    {
        return stateData.List.Find(x => x.Name == "せんとうふのう").ID;
    }
    public static int GetFrozenStateID()
    {
        return stateData.List.Find(x => x.Name == "コオリ").ID;
    }
    public static int GetConfusionStateID()
    {
        return stateData.List.Find(x => x.Name == "こんらん").ID;
    }
    public static int GetPowerUpStateID()
    {
        return stateData.List.Find(x => x.Name == "パワーアップ").ID;
    }
    /// <summary>
    /// ID 0 returns false without touching the data; any other ID is true when its state has one of
    /// the two listed names, the same pair IsPrayState scans for.
    /// </summary>
    public static bool CheckPrayState(int id)
    {
        if(id == 0)
        {
            return false;
        }
        else if(stateData[id].Name == "ノロイ" || stateData[id].Name == "シュクフク")
        {
            return true;
        }
        return false;
    }
    public bool IsDeathState()
    {
        // Uses the found ID as an index into _states, which relies on state IDs matching slot
        // numbers as Init lays them out.
        int id = GetDeathStateID();
        if (_states[id].IsValid)
        {
            return true;
        }
        return false;
    }
    public bool IsFrozenState()
    {
        int id = GetFrozenStateID();
        if (_states[id].IsValid)
        {
            return true;
        }
        return false;
    }
    public bool IsConfused()
    {
        int id = GetConfusionStateID();
        if (_states[id].IsValid)
        {
            return true;
        }
        return false;
    }
    public bool IsPrayState()
    {
        // Scans from 1, skipping slot 0, and stops at the first active state with either listed
        // name.
        for (int i=1;i< _states.Length; i++)
        {
            if(_states[i].IsValid)
            {
                if(stateData[i].Name == "ノロイ" || stateData[i].Name == "シュクフク")
                {
                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// 障害物をすり抜けるかチェック
    /// </summary>
    /// <returns></returns>
    protected override bool CanWallThrough()
    {
        // True when any active passive has the WallThrough type; on Enemy this includes passives
        // from its parameter.
        if(Passives(PassiveEffectType.WallThrough).Count>=1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Empty here; Enemy overrides it to load its parameter from EnemyData by ID.
    /// </summary>
    public virtual void SetCharacterParameter(int id)
    {

    }

    public bool IsTarget()
    {
        if(_target != null)
        {
            return true;
        }
        return false;
    }
    public Battler Target
    {
        get { return _target; }
        set { _target = value; }
    }
    public Vector3Int Destination
    {
        get { return _destination; }
        set { _destination = value; }
    }
    /// <summary>
    /// Builds a new list on each call from the passives of every active state from ID 1 upward, in
    /// ID order, so callers may append to it as Enemy does.
    /// </summary>
    public virtual System.Collections.Generic.List<PassiveEffect> AllPassives()
    {
        var passives = new System.Collections.Generic.List<PassiveEffect>();
        for(int i=1;i<_states.Length;i++)
        {
            if(_states[i].IsValid)
            {
                foreach(var passive in stateData[i].Passives)
                {
                    passives.Add(passive);
                }
            }
        }
        return passives;
    }
    /// <summary>
    /// Filters the full passive list by type through PassiveEffect.FindPassives, rebuilding it on
    /// every call.
    /// </summary>
    public System.Collections.Generic.List<PassiveEffect> Passives(PassiveEffectType type)
    {
        return PassiveEffect.FindPassives(AllPassives(), type);
    }
    public System.Collections.Generic.List<PassiveEffect> Passives(PassiveEffectType type, PassiveEffectTrigger trigger)
    {
        return PassiveEffect.FindPassives(AllPassives(), type, trigger);
    }

    /// <summary>
    /// Casts to BattlerSaveData, so other save types throw. HP is restored after the base restore
    /// and relies on MaxHP already set by Init, since the setter clamps. The loop includes slot 0
    /// and needs data.states to be at least as long as _states.
    /// </summary>
    public override void Restart(ActorSaveData saveData)
    {
        BattlerSaveData data = (BattlerSaveData)saveData;
        base.Restart(saveData);
        HP = data.hp;
        for (int i = 0; i < _states.Length; i++)
        {
            if (data.states[i].IsValid)
            {
                SetState(i);
            }
            // Copied after SetState, which resets Turn to the data default, so the saved remaining
            // turns win.
            _states[i].Turn = data.states[i].Turn;
        }
    }
    public override void Init()
    {
        base.Init();

        IsPassable = DefaultIsPassable;

        // データ設定
        if (baseParameter != null)
        {
            Animator.runtimeAnimatorController = baseParameter.AnimatorOVController;
            // MaxHP is set before HP because the HP setter clamps against _maxHP; without a
            // parameter, HP keeps its previous value.
            MaxHP = baseParameter.HP;
            HP = MaxHP;
        }
        // 状態設定
        _states = new BattleState[stateData.GetCount() + 1];
        for (int i = 0; i < _states.Length; i++)
        {
            _states[i] = new BattleState();
        }
        // 変数初期化
        _action = new GameAction(this);
        // A fresh result object each Init, so guard flags set by AccuracyCheck are not carried
        // into a restart.
        _result = new GameActionResult();
        _damageRate = DefalutDamageRate;
        _recoveryRate = DefalutRecoveryRate;
    }
    public void SetCommand(BattleCommand command)
    {
        _command = command;
        // Only an Accept state is moved to Esecution; in any other state the command is stored and
        // the state is left alone.
        if (CommandState == CommandStates.Accept)
        {
            CommandState = CommandStates.Esecution;
        }
    }
    public virtual void Damage(int value)
    {
        // Subtracts the raw value; the HP setter stops at 0, and nothing here calls Death or
        // applies DamageRate.
        HP -= value;
    }
    public virtual void Death()
    {

    }
    public virtual void Recovery(int value)
    {
        HP += value;
    }
    public virtual void Revival(int value)
    {
        // Clears the death state, marks slot 0 valid, returns to the move animation, then sets HP,
        // which the setter clamps to MaxHP.
        RemoveState(GetDeathStateID());
        AddState(0);
        Animator.Play("Move");
        HP = value;
    }
    /// <summary>
    /// FloorEnd counts down Floor-lasting states and any other phase counts down Action-lasting
    /// ones; at FloorEnd, Battle-lasting states are removed outright. A state is removed when its
    /// count reaches 0, so a Turn of 3 survives two matching phases and ends on the third.
    /// </summary>
    public virtual void UpdateStateTurn(GamePhases gamePhase)
    {
        StateLastsType type;
        if(gamePhase == GamePhases.FloorEnd)
        {
            type = StateLastsType.Floor;
        }
        else
        {
            type = StateLastsType.Action;
        }
        for (int i = 1; i < _states.Length; i++)
        {
            if (_states[i].IsValid)
            {
                if(stateData[i].LastsType == type)
                {
                    _states[i].Turn--;
                    if(_states[i].Turn == 0)
                    {
                        RemoveState(i);
                    }
                }
                else if(type == StateLastsType.Floor)
                {
                    if(stateData[i].LastsType == StateLastsType.Battle)
                    {
                        RemoveState(i);
                    }
                }
            }
        }
    }
    public virtual void UpdateModifyParameter()
    {

    }
    /// <summary>
    /// Out-of-range IDs and IDs blocked by a StateProtection passive are ignored without notice.
    /// </summary>
    public virtual void AddState(int id)
    {
        if (id < 0 || id >= _states.Length)
        {
            return;
        }
        if (CheckProtectState(id))
        {
            return;
        }

        SetState(id);
    }
    private void SetState(int id)
    {
        _states[id].IsValid = true;
        // Slot 0 keeps its Turn; other states restart their count from the data each time, so
        // reapplying an active state refreshes its duration.
        if (id != 0)
        {
            _states[id].Turn = stateData[id].Turn;
        }
        if (id == GetFrozenStateID())
        {
            Animator.Play("Frozen");
        }
        UpdateModifyParameter();
    }
    /// <summary>
    /// No protection check on removal; only leaving the frozen state switches back to the move
    /// animation.
    /// </summary>
    public virtual void RemoveState(int id)
    {
        if (id < 0 || id >= _states.Length)
        {
            return;
        }
        _states[id].Clear();
        if (id == GetFrozenStateID())
        {
            Animator.Play("Move");
        }
        UpdateModifyParameter();
    }
    public virtual void RemoveAllState()
    {
        // Starts at 1, leaving slot 0 untouched, plays the move animation unconditionally and
        // recomputes parameters once after all are cleared.
        for (int i = 1; i < _states.Length; i++)
        {
            _states[i].Clear();
        }
        Animator.Play("Move");
        UpdateModifyParameter();
    }
    public virtual bool CheckProtectState(int id)
    {
        // A StateProtection passive blocks the state whose ID equals its Value.
        foreach(var p in Passives(PassiveEffectType.StateProtection))
        {
            if(p.Value == id)
            {
                return true;
            }
        }
        return false;
    }
    

    public bool OpenTreasureBox(Direct direct)
    {
        // Stores the actor in front before checking, so FrontActor is updated even when this
        // returns false; the type test is exact, so subclasses of TreasureBox do not match.
        frontActor = GetFrontActor(direct);

        if (frontActor != null && frontActor.GetType()== typeof(TreasureBox))
        {
            return true;
        }
        return false;
    }
    public bool PrayStatue(Direct direct)
    {
        frontActor = GetFrontActor(direct);

        if (frontActor != null && frontActor.GetType() == typeof(Statue))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 目の前のActorを取得
    /// </summary>
    /// <param name="direct"></param>
    /// <returns></returns>
    public Actor GetFrontActor(Direct direct)
    {
        // Looks one tile in the given direction and returns the first collider found in this
        // order: player, enemies, treasure boxes, statues; the caller itself is skipped, and null
        // means none of these is there.
        Vector3Int pos = GridPosition;
        pos.x += GetDirection(direct).x;
        pos.y += GetDirection(direct).y;

        // プレイヤー
        if (player.Unit.CheckCollision(pos))
        {
            if(this != player.Unit)
                return player.Unit;
        }
        // 敵
        foreach (var enemy in enemyManager.EnemyList)
        {
            if (this != enemy)
            {
                if (enemy.CheckCollision(pos))
                {
                    return enemy;
                }
            }
        }
        foreach (var box in objectManager.TreasureBoxes)
        {
            if (this != box)
            {
                if (box.CheckCollision(pos))
                {
                    return box;
                }
            }
        }
        foreach (var statue in objectManager.Statues)
        {
            if (this != statue)
            {
                if (statue.CheckCollision(pos))
                {
                    return statue;
                }
            }
        }
        return null;
    }
    public virtual void AutoCommandSelect()
    {
    }
    public virtual bool AutoActionSelect()
    {
        return false;
    }
    public void ConfuseAction()
    {
        // When no step is possible, ConfuseMove has already set the command to Action (enemy in
        // front) or Wait.
        if (ConfuseMove())
        {
            // 移動できればそのまま移動コマンド
            Command = BattleCommand.Move;
            return;
        }
    }
    
    /// <summary>
    /// Fiexd always hits. Physical rolls 1 to 100 against Accuracy, so Accuracy 70 hits on 70 of
    /// 100 rolls; a frozen target then cannot guard, otherwise each untriggered PhysicalProtection
    /// passive gets its own roll and the first success marks a guard and a miss. Support and
    /// Special only roll accuracy; any other category misses.
    /// </summary>
    public virtual bool AccuracyCheck(GameAction action)
    {
        var activate = action.GetActivateParameter();
        switch (activate.Category)
        {
            case ActivateCategory.Fiexd:
                return true;
            case ActivateCategory.Physical:
                // 通常命中判定
                if (activate.Accuracy >= UnityEngine.Random.Range(1, 101))
                {
                    // 麻痺の場合は回避できない
                    if (IsFrozenState())
                    {
                        return true;
                    }
                    // 回避判定
                    foreach (var effect in Passives(PassiveEffectType.PhysicalProtection, PassiveEffectTrigger.None))
                    {
                        // Range(1, 101) gives 1 to 100, so a Value of 100 or more always guards.
                        if (effect.Value >= UnityEngine.Random.Range(1, 101))
                        {
                            Result.HasGuard = true;
                            return false;
                        }
                    }
                    return true;
                }
                break;
            case ActivateCategory.Support:
            case ActivateCategory.Special:
                if (activate.Accuracy >= UnityEngine.Random.Range(1, 101))
                {
                    return true;
                }
                break;
        }
        return false;
    }

    public bool RandomMove()
    {
        // Random.Range(0, 100) yields 0 to 99, so the current facing goes first in 51 of 100
        // cases; the remaining directions follow in shuffled order and each is tried until
        // GridMove succeeds.
        List<Direct> selectList = new List<Direct>();
        // 50%で現在向いている方向
        if (Random.Range(0, 100) <= 50)
        {
            selectList.Add(SpriteDirect);
        }


        List<Direct> list = new List<Direct> { Direct.Up, Direct.Down, Direct.Left, Direct.Right };
        // 領域被った場合
        if (selectList.Count != 0)
        {
            list.Remove(SpriteDirect);
        }

        // 3方向を確定
        while (list.Count > 0)
        {
            int index = Random.Range(0, list.Count);
            var direct = list[index];
            selectList.Add(direct);
            list.RemoveAt(index);
        }

        // 移動するまでループ
        foreach (var s in selectList)
        {
            if (GridMove(s))
            {
                SpriteDirect = s;
                CommandState = CommandStates.Esecution;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Candidates are the facing, the next and previous in the counterclockwise ring, then the
    /// opposite; facing Left gives Left, Up, Down, Right.
    /// </summary>
    public bool ForwardMove()
    {
        // 逆時計順
        var array = new int[] { (int)Direct.Down, (int)Direct.Left, (int)Direct.Up, (int)Direct.Right };
        // 選択方向の要素番号取得
        int index = System.Array.IndexOf(array, (int)SpriteDirect);
        // 選択方向、左右、反対方向の4列
        var select = new int[] { array[index], array[(index + 1) % array.Length], array[(array.Length + index - 1) % array.Length], array[(index + 2) % array.Length] };
        // シャッフル
        for (int i = 0; i < select.Length - 1; i++)
        {
            int tmp = select[i];
            // The swap range is 0 to 2 and i stops before the last index, so the opposite
            // direction is never moved and is always tried last.
            int target = Random.Range(0, select.Length - 1);
            select[i] = select[target];
            select[target] = tmp;
        }
        // 移動するまでループ
        foreach (int direct in select)
        {
            Vector2 dirVec = (Vector2)GetDirection((Direct)direct);
            if (GridMove(dirVec))
            {
                SpriteDirect = (Direct)direct;

                CommandState = CommandStates.Esecution;
                return true;
            }
        }
        return false;
    }
    public bool TrakingMove()
    {
        if (IsTarget())
        {
            Vector3Int diff = Target.GridPosition - GridPosition;
            // Each axis of the offset is clamped to -1..1; a target at (+3, -2) gives (1, -1), a
            // diagonal, so (1, 0) and (0, -1) are tried, their order swapped when r is above 50
            // (49 of 100 rolls).
            Vector2 dir = new Vector2(Mathf.Clamp(diff.x, -1, 1), Mathf.Clamp(diff.y, -1, 1));
            if (dir.x != 0 && dir.y != 0)
            {
                int r = Random.Range(0, 100);
                var select = new[] { new Vector2(dir.x, 0), new Vector2(0, dir.y) };
                if (r > 50)
                {
                    var tmp = select[1];
                    select[1] = select[0];
                    select[0] = tmp;
                }
                foreach (var sel in select)
                {
                    if (GridMove(sel))
                    {
                        SpriteDirect = (GetDirection(sel));

                        CommandState = CommandStates.Esecution;
                        return true;
                    }
                }
            }
            else
            {
                // Same row or column: one step straight toward the target, with no fallback.
                if (GridMove(dir))
                {
                    SpriteDirect = GetDirection(dir);
                    CommandState = CommandStates.Esecution;
                    return true;
                }
            }
        }

        return false;
    }
    
    /// <summary>
    /// Shuffles the four steps and tries ReserveMove on each; a blocked step with an Enemy in front
    /// turns to face it and requests Action instead of moving, returning false. If every direction
    /// fails with no enemy found, the command becomes Wait through SetCommand.
    /// </summary>
    public bool ConfuseMove()
    {
        Vector2[] directs = new[] { new Vector2(0, -1), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(1, 0) };
        for (int i = 0; i < directs.Length; i++)
        {
            var tmp = directs[i];
            int target = UnityEngine.Random.Range(0, directs.Length - 1);
            directs[i] = directs[target];
            directs[target] = tmp;
        }

        foreach (var direct in directs)
        {
            if (ReserveMove(GetDirection(direct)))
            {
                SpriteDirect = GetDirection(direct);
                CommandState = CommandStates.Esecution;
                return true;
            }
            Actor actor = GetFrontActor(GetDirection(direct));
            if (actor && actor.GetType() == typeof(Enemy))
            {
                SpriteDirect = GetDirection(direct);
                Command = BattleCommand.Action;
                return false;
            }
        }
        SetCommand(BattleCommand.Wait);
        return false;
    }
    /// <summary>
    /// Walks tile by tile from checkGridPosition, spending one range per tile, so range 2 compares
    /// the adjacent tile and the one beyond. Only the target's position is compared, so walls or
    /// other actors on the way do not stop the search.
    /// </summary>
    private Actor SerachActorStraightRecursive(Actor target, Direct direct,int range, Vector3Int checkGridPosition)
    {
        if (range <= 0)
        {
            return null;
        }

        if (checkGridPosition == target.GridPosition)
        {
            return target;
        }

        Vector2 dirVec = (Vector2)GetDirection(direct);
        var pos = new Vector3Int(checkGridPosition.x + (int)dirVec.x, checkGridPosition.y + (int)dirVec.y);
        return SerachActorStraightRecursive(target, direct, range - 1, pos);
    }
    /// <summary>
    /// Checks the four straight lines in the same order as ForwardMove's candidates and returns the
    /// target from the first line that reaches it, or null; the default range 1 looks only at the
    /// four neighbouring tiles.
    /// </summary>
    public Actor SerachActorStraight(Actor target, int range = 1)
    {
        var array = new int[] { (int)Direct.Down, (int)Direct.Left, (int)Direct.Up, (int)Direct.Right };
        int index = System.Array.IndexOf(array, (int)SpriteDirect);
        // 選択方向、左右、反対方向の4列
        var select = new int[] { array[index],
            array[(index + 1) % array.Length],
            array[(array.Length + index - 1) % array.Length],
            array[(index + 2) % array.Length] };
        Actor actor = null;
        foreach (var direct in select)
        {
            Vector2 dirVec = (Vector2)GetDirection((Direct)direct);
            Vector3Int pos = new Vector3Int(GridPosition.x + (int)dirVec.x, GridPosition.y + (int)dirVec.y);
            actor = SerachActorStraightRecursive(target, (Direct)direct, range, pos);
            if(actor!=null)
            {
                break;
            }
        }
        
        return actor;
    }
}
