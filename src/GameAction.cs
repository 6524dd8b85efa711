/*
 * Holds one pending action (a skill, bullet or item) for a single user and carries it from target
 * search to resolution. SetAction or SetAttack loads the action's use effects from the shared data
 * tables, and MakeTargets fills the target list through SerachRangeTarget. Apply then rolls the
 * hit and deals damage per target, and ApplyUseEffect and ApplyPassiveEffect add the extra
 * effects. Every outcome is written into each target's GameActionResult. The static tables, the
 * player, the enemy list and the object manager are shared by all instances and must be assigned
 * through the write-only setters before any action is built or resolved.
 */
using Game.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// 使用能力の定義・格納を行うクラス

public class GameAction
{
    // インスタンス間で使い回す情報
    private static AutoTilemap autoTilemap;
    /// <summary>
    /// Static references are read by every instance; the setters below are the only way to fill
    /// them, and nothing here checks them for null.
    /// </summary>
    private static Player player;
    private static EnemyManager enemyManager;
    private static GameObjectManager objectManager;

    private static StateData stateData;
    private static SkillData skillData;
    private static BulletData bulletData;
    private static ItemData itemData;
    public static AutoTilemap AutoTilemap { set => autoTilemap = value; }
    public static Player Player { set => player = value; }
    public static EnemyManager EnemyManager { set => enemyManager = value; }
    public static GameObjectManager ObjectManager { set => objectManager = value; }
    public static StateData StateData { set => stateData = value; }
    public static SkillData SkillData { set => skillData = value; }
    public static BulletData BullteData { set => bulletData = value; }
    public static ItemData ItemData { set => itemData = value; }

    // アクション（スキルやバレット等）の情報をもったクラス
    private ActionType _actionType;                     // アクションの種類（攻撃や、スキル、アイテム使用）
    /// <summary>
    /// An ID of 0 marks an empty action: Clear sets it, and Apply and MakeTargets return false for
    /// it.
    /// </summary>
    private int _actionID;                              // アクションのID　
    private List<UseEffect> useEffects;                 // アクションの効果まとめ 
    /// <summary>
    /// Set only by an ActiveSkill use effect; AllTargets walks this chain to merge chained targets.
    /// </summary>
    private GameAction addAction;                       // アクションをした際にさらに追加で発生するアクション

    /// <summary>
    /// Facing used by the Front range search; Clear resets it to the user's sprite facing and
    /// MakeTargets may rotate it for enemies.
    /// </summary>
    protected Direct _effectDirect;                     // 使用した時の向き
    protected Actor subject;                            // 使用者
    protected List<Actor> targets;                      // 対象者 

    // 以下、関数
    public ActionType ActionType { get => _actionType; }
    public int ActionID { get => _actionID; }
    public List<UseEffect> UseEffects { get => useEffects; } // アクションの効果情報を持つ配列 
    public GameAction AddAction => addAction;

    public Direct EffectDirect { get => _effectDirect; set => _effectDirect = value; }
    public Actor Subject { get => subject; set => subject = value; }
    public List<Actor> Targets { get => targets; set => targets = value; }

    public bool IsAttack()
    {
        // Skill ID 1 is exactly what SetAttack stores, so this is true only for the plain attack.
        if (_actionType == ActionType.Skill && _actionID == 1)
        {
            return true;
        }

        return false;
    }

    public bool IsDirectAttack()
    {
        // Bullets take this flag from the firing actor's current skill, not from the bullet table
        // (see GetActivateParameter).
        return GetActivateParameter().IsDirectAttack;
    }

    public bool IsShot()
    {
        // Only skill actions are scanned, since the lookup goes through the skill table.
        if (_actionType == ActionType.Skill)
        {
            // Reads the skill table directly by ID rather than the cached useEffects list.
            foreach (UseEffect useEffect in skillData[ActionID].UseEffects)
            {
                if (useEffect.Type == UseEffectType.Shot)
                {
                    return true;
                }
            }
        }

        return false;
    }
    public DamageType GetDamageType()
    {
        // Throws if the damage table has no entry for this action type, since GetDamageParameter
        // returns null then.
        return GetDamageParameter().Type;
    }



    // 使用者情報の決定
    public GameAction(Actor subject)
    {
        // The subject must be non-null before Clear runs, because Clear reads its SpriteDirect.
        this.subject = subject;

        Clear();
    }

    // クリアー処理（スキルを忘れさせたい時やスキル解除、再設定したい時）
    public void Clear()
    {
        // A fresh list is allocated, so a list handed out earlier through Targets is not emptied.
        targets = new List<Actor>();
        _actionType = ActionType.Skill;
        _actionID = 0;
        _effectDirect = subject.SpriteDirect;
        useEffects = null;
    }

    /// <summary>
    /// Clearing first resets the targets and facing, so every new action starts its search from the
    /// user's current facing.
    /// </summary>
    public void SetAction(ActionType type, int id)
    {
        Clear();

        _actionType = type;
        _actionID = id;
        // Cached after the ID is set because GetUseEffects picks its table by the current type and
        // ID.
        useEffects = GetUseEffects();
    }

    public void SetAttack()
    {
        Clear();

        _actionType = ActionType.Skill;
        _actionID = 1;
        useEffects = GetUseEffects();
    }

    /// <summary>
    /// Replaces the contents of the existing list instead of swapping the list object.
    /// </summary>
    public void SetTarget(Actor target)
    {
        targets.Clear();
        targets.Add(target);
    }

    public void SetTarget(List<Actor> targets)
    {
        this.targets.Clear();
        this.targets.AddRange(targets);
    }

    // 追加アクションがある場合、すべての対象を返す
    public List<Actor> AllTargets()
    {
        // Own targets come first in their order, then chained targets not already present are
        // added, so each actor appears at most once even across several chained levels.
        List<Actor> ret = new List<Actor>();

        ret = Targets.ToList();

        if (addAction == null)
        {
            return ret;
        }

        foreach (Actor target in addAction.AllTargets())
        {
            if (!ret.Contains(target))
            {
                ret.Add(target);
            }
        }

        return ret;
    }

    // 使用効果を探す
    List<UseEffect> GetUseEffects()
    {
        // Skills and bullets are indexed by ID, but items are found by matching ID in the UseItems
        // list.
        if (_actionType == ActionType.Skill)
        {
            return skillData[_actionID].UseEffects;
        }
        else if (_actionType == ActionType.Bullet)
        {
            return bulletData[_actionID].UseEffects;
        }
        else if (_actionType == ActionType.Item)
        {
            return itemData.UseItems.Find(x => x.ID == _actionID).UseEffects;
        }

        return null;
    }

    public int GetAnimationID()
    {
        // Bullets always report animation 0.
        if (_actionType == ActionType.Skill || _actionType == ActionType.Item)
        {
            return GetActivateParameter().AnimationID;
        }

        return 0;
    }

    public RangeParameter GetRangeParameter()
    {
        if (_actionType == ActionType.Skill)
        {
            return skillData[_actionID].Range;
        }
        else if (_actionType == ActionType.Bullet)
        {
            return bulletData[_actionID].Range;
        }
        else if (_actionType == ActionType.Item)
        {
            return itemData.UseItems.Find(x => x.ID == _actionID).Range;
        }

        return null;
    }

    public ActivateParameter GetActivateParameter()
    {
        if (_actionType == ActionType.Skill)
        {
            return skillData[_actionID].Activate;
        }
        else if (_actionType == ActionType.Bullet)
        {
            // A bullet has no activation entry of its own, so it uses the skill currently loaded
            // on the actor that fired it.
            return skillData[(subject as Bullet).Source.Action.ActionID].Activate;
        }
        else if (_actionType == ActionType.Item)
        {
            return itemData.UseItems.Find(x => x.ID == _actionID).Activate;
        }

        return null;
    }

    public DamageParameter GetDamageParameter()
    {
        if (_actionType == ActionType.Skill)
        {
            return skillData[_actionID].Damage;
        }
        else if (_actionType == ActionType.Bullet)
        {
            return bulletData[_actionID].Damage;
        }
        else if (_actionType == ActionType.Item)
        {
            return itemData.UseItems.Find(x => x.ID == _actionID).Damage;
        }

        return null;
    }

    // 与ダメージ計算
    public bool Apply(Actor target)
    {
        // A cleared action does nothing and tells the caller that nothing was applied.
        if (_actionID == 0)
        {
            return false;
        }

        ActivateParameter activateParam = GetActivateParameter();
        DamageParameter dmParam = GetDamageParameter();

        // 結果クリア
        GameActionResult result = (target as Battler).Result;
        // The result is wiped here, so anything ApplyUseEffect wrote to this target before Apply
        // is lost.
        result.Clear();

        // 結果：バレットの場合は発射した人（Enemy or Player）
        if (ActionType == ActionType.Bullet)
        {
            // Credits the firing actor rather than the bullet, so the result records which side
            // caused the hit.
            result.Source = (subject as Bullet).Source;
        }
        else
        {
            result.Source = subject;
        }

        // 命中判定
        result.HasMissed = !(target as Battler).AccuracyCheck(this);

        // 直接攻撃が有効か
        result.IsDirectAttack = activateParam.IsDirectAttack;

        // 命中していれば威力計算
        if (result.IsHit() && dmParam.Type != DamageType.None)
        {
            // Damage is only rolled when the hit check passed and the damage type is not None; a
            // miss still returns true.
            int dmgValue = MakeDamage(target, dmParam);

            // ダメージを受けたときにステートを付与する状態異常であればダメージ値を99で固定して、連続してDamageを受けないようにする
            if (dmgValue >= 1 && target.GetType().IsSubclassOf(typeof(Battler)) && (target as Battler).Passives(PassiveEffectType.AddState, PassiveEffectTrigger.Damage).Count() >= 1)
            {
                dmgValue = 99;
            }

            ExecuteDamage(target, dmgValue);
        }

        return true;
    }

    public UseEffectType ApplyUseEffect(Actor target, UseEffect useEffect)
    {
        // Effects add onto the result that Apply already cleared for this target instead of
        // resetting it.
        var result = (target as Battler).Result;

        switch (useEffect.Type)
        {
            case UseEffectType.Recovery:

                // ダメージ判定
                result.HasRecovery = true;
                // Recovery is stored as negative damage. For example, Value 30 with RecoveryRate 1
                // gives -30; on a target at 90 of 100 HP, excessHP is 100 - 120 = -20, so
                // ExcessDamage becomes -20 for MaxHpUpExcessRecovery to use.
                result.Damage = -useEffect.Value * (target as Battler).RecoveryRate;

                // A zero or positive value, from a zero or negative rate, is applied as damage
                // instead.
                if (result.Damage < 0)
                {
                    int excessHP = ((target as Battler).MaxHP - ((target as Battler).HP + System.Math.Abs(result.Damage)));
                    if (excessHP < 0) result.ExcessDamage = excessHP;

                    (target as Battler).Recovery(System.Math.Abs(result.Damage));
                }
                else
                {
                    (target as Battler).Damage(result.Damage);
                }

                break;

            case UseEffectType.AddState:

                // 無敵状態以外ならステートを付与
                if ((target as Battler).CheckProtectState(useEffect.Value))
                {
                    (target as Battler).Result.SetProtectState(useEffect.Value);
                }
                else
                {
                    (target as Battler).AddState(useEffect.Value);
                    (target as Battler).Result.SetAddState(useEffect.Value);

                    // The sound is played only when the state is actually added, not when it is
                    // blocked.
                    SingletonDontDestroy<SoundManager>.Instance.PlaySE(stateData[useEffect.Value].SETrackNo);
                }
                break;

            case UseEffectType.MaxHpDown:

                // Maxを下げれば、ダメージは自動で下がるため、ダメージ計算せずに判定だけ
                result.MaxHp = -useEffect.Value;
                (target as Battler).MaxHP -= useEffect.Value;

                break;

            case UseEffectType.UpGradePower:
                // Exact type checks mean only PlayCharacter targets wearing a weapon are upgraded;
                // for other targets this is a no-op.
                if (target.GetType() == typeof(PlayCharacter)
                    && (target as PlayCharacter).IsEquipWeapon())
                {
                    (target as PlayCharacter).Result.WeaponATK = useEffect.Value;
                    (target as PlayCharacter).EquipWeapon().AttackPower += useEffect.Value;

                    SingletonDontDestroy<SoundManager>.Instance.PlaySE("アップグレード");
                }
                break;

            case UseEffectType.UpGradeDurability:
                // A FiexdDurability passive blocks durability upgrades.
                if (target.GetType() == typeof(PlayCharacter)
                    && (target as PlayCharacter).IsEquipWeapon()
                    && (target as PlayCharacter).Passives(PassiveEffectType.FiexdDurability).Count < 1)
                {
                    (target as PlayCharacter).Result.WeaponDCY = useEffect.Value;
                    (target as PlayCharacter).EquipWeapon().Durability += useEffect.Value;

                    SingletonDontDestroy<SoundManager>.Instance.PlaySE("アップグレード");
                }
                break;

            // The weapon is always decremented once; the passive only decides whether the result
            // reports lost durability or lost attack.
            case UseEffectType.DownGreadDurability:
                if (target.GetType() == typeof(PlayCharacter)
                    && (target as PlayCharacter).IsEquipWeapon())
                {
                    (target as PlayCharacter).DecrementEquipWeapon();

                    if ((target as PlayCharacter).Passives(PassiveEffectType.DurabirityInsteadConsumePower).Count == 0)
                    {
                        (target as PlayCharacter).Result.WeaponDCY = -useEffect.Value;
                    }
                    else
                    {
                        (target as PlayCharacter).Result.WeaponATK = -useEffect.Value;
                    }
                }

                break;

            case UseEffectType.ActiveSkill:
                // Starts a chained action for the same user and resolves its targets immediately,
                // which AllTargets then merges in.
                addAction = new GameAction(subject);
                addAction.Clear();
                addAction.SetAction(ActionType.Skill, useEffect.Value);
                addAction.MakeTargets();
                break;

            case UseEffectType.StealMoney:
                if (target.GetType() == typeof(PlayCharacter))
                {
                    // Clamped to what the player holds. For example, Value 50 with 30 coins takes
                    // 30 and records Coin = -30.
                    int cost = Mathf.Clamp(useEffect.Value, 0, (target as PlayCharacter).Coins);
                    (target as Battler).Result.Coin = -cost;
                    (target as PlayCharacter).CountGainCoin(-cost);
                }

                break;

            case UseEffectType.StealItem:
                if (target.GetType() == typeof(PlayCharacter))
                {
                    // Stealing works only against PlayCharacter; other target types are left
                    // untouched.
                    var inventory = (target as PlayCharacter).InventoryItem();

                    // アイテムスロットが空だったら
                    if (inventory.Count == 0)
                    {
                        result.IsItemStealFailed = true;
                        break;
                    }

                    // Picks a slot from 0 to Count-1; DiscardItem takes a 1-based index, hence 1 +
                    // slot.
                    int slot = Random.Range(0, inventory.Count);

                    // The item reference is kept before the discard so it can be placed into a
                    // treasure box afterwards.
                    Game.Data.Item item = (Game.Data.Item)inventory[slot];
                    (target as PlayCharacter).DiscardItem(1 + slot);
                    result.IsItemStolen = true;

                    // フィールド上に宝箱があれば中に入れる
                    if (objectManager.TreasureBoxes.Count >= 1)
                    {
                        // One box is chosen at random; its Item is overwritten and the box is
                        // closed.
                        int mark = Random.Range(0, objectManager.TreasureBoxes.Count);
                        objectManager.TreasureBoxes[mark].Item = item;
                        objectManager.TreasureBoxes[mark].Close();
                    }

                    (subject as Battler).HP = 0;
                    (subject as Battler).Result.Source = subject;
                }
                break;

            case UseEffectType.GetShield:
                if (target.GetType() == typeof(PlayCharacter))
                {
                    (target as PlayCharacter).Shield += useEffect.Value;
                    result.Shield = useEffect.Value;

                    SingletonDontDestroy<SoundManager>.Instance.PlaySE("ゲット2");
                }
                break;

            case UseEffectType.GetItem:
                if (target.GetType() == typeof(PlayCharacter))
                {
                    (target as PlayCharacter).GainItem(new UseItem(useEffect.Value));
                    SingletonDontDestroy<SoundManager>.Instance.PlaySE("アイテム獲得2");
                    result.GainItemID = useEffect.Value;
                }
                break;

            case UseEffectType.FindTrap:
                // Every hidden trap is revealed, and the sound plays once for each trap revealed.
                foreach (var trap in objectManager.Traps)
                {
                    // 非表示の罠を表示する
                    if (trap.IsActive() == false)
                    {
                        trap.gameObject.SetActive(true);
                        result.HasfoundTrap = true;
                        SingletonDontDestroy<SoundManager>.Instance.PlaySE("ライト");
                    }
                }

                break;

            case UseEffectType.FindStairs:
                // Every hidden staircase is revealed, and the sound plays once for each one
                // revealed.
                foreach (var stairs in objectManager.Staircases)
                {
                    // 非表示の階段を表示する
                    if (stairs.IsActive() == false)
                    {
                        stairs.gameObject.SetActive(true);
                        result.HasfoundStairs = true;
                        SingletonDontDestroy<SoundManager>.Instance.PlaySE("ライト");
                    }
                }

                break;
            default:
                break;
        }

        // The effect type is returned even when a type check skipped the effect.
        return useEffect.Type;
    }

    public void ApplyPassiveEffect(Actor target, PassiveEffect passive)
    {
        // ダメージ判定
        GameActionResult result = (target as Battler).Result;

        // These passive branches act on the subject, the action's user, while the flags are
        // written to the target's result.
        switch (passive.Type)
        {
            case PassiveEffectType.Regenerate:
                result.HasRegenerate = true;
                // Adds to the running damage instead of replacing it, so a regenerate combines
                // with damage already recorded.
                result.Damage += -passive.Value;

                if (result.Damage < 0)
                {
                    (subject as Battler).Recovery(System.Math.Abs(passive.Value));
                }
                else
                {
                    (target as Battler).Damage(passive.Value);
                }
                break;

            case PassiveEffectType.RecoilDamage:
                result.Damage += passive.Value;
                (subject as Battler).Damage(passive.Value);
                break;

            case PassiveEffectType.Revive:
                // Index 0 of the state flags is set directly, which the state arrays allow because
                // they hold Count + 1 entries.
                result.AddState[0] = true;
                (subject as Battler).Revival(99);
                SingletonDontDestroy<SoundManager>.Instance.PlaySE("回復");
                break;

            case PassiveEffectType.MaxHpUpExcessRecovery:
                // Uses the ExcessDamage left by a Recovery effect. For example, -20 raises MaxHP
                // by 20 and then fills HP to the new maximum.
                result.MaxHp = System.Math.Abs(result.ExcessDamage);
                (subject as Battler).MaxHP += System.Math.Abs(result.ExcessDamage); // 足りない分のHPを上昇
                (subject as Battler).HP = (subject as Battler).MaxHP; // 上昇したHPを回復
                break;
        }
    }

    // 使用対象者の決定
    public bool MakeTargets()
    {
        // An empty action never searches, leaving targets as they are.
        if (_actionID == 0)
        {
            return false;
        }

        RangeParameter rangeParam = GetRangeParameter();

        // 行動不能なら
        if (subject.GetType().IsSubclassOf(typeof(Battler))
            && (subject as Battler).Passives(PassiveEffectType.IncapableAction).Count >= 1)
        {
            (subject as Battler).Command = BattleCommand.Wait;
            (subject as Battler).CommandState = Actor.CommandStates.EsecutionEnd;
            return false;
        }

        // First search uses the current facing, as set by Clear or by a caller through
        // EffectDirect.
        targets = SerachRangeTarget(rangeParam);
        if (targets.Count > 0)
        {
            return true;
        }
        else
        {
            // バレットやトラップは向きを変えて探さない
            if (subject.GetType() == typeof(Bullet)
                || subject.GetType() == typeof(Trap))
            {
                return false;
            }
        }

        // Only the exact Enemy type retries in other directions; other actors give up after the
        // first search.
        if (subject.GetType() == typeof(Enemy))
        {
            // 正面に対象がいなければ、他の3方向に向きを変えて探す
            int[] direction = new int[4] { (int)Direct.Down, (int)Direct.Left, (int)Direct.Up, (int)Direct.Right };
            // For example, an enemy facing Down sits at index 0, so it tries Left (1), Right (3)
            // and finally Up (2): both sides first, then behind.
            int mark = System.Array.IndexOf(direction, (int)subject.SpriteDirect);

            int[] targetDirects = new int[3] { direction[(mark + 1) % direction.Length], direction[(direction.Length + mark - 1) % direction.Length], direction[(mark + 2) % direction.Length] };

            foreach (var direct in targetDirects)
            {
                // The facing found here is kept in EffectDirect, so the action then fires in that
                // direction.
                _effectDirect = (Direct)direct;
                targets = SerachRangeTarget(rangeParam);

                if (targets.Count > 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Runs a full search with the action's current facing and checks whether the given actor is in
    /// the result.
    /// </summary>
    public bool FindRangeTarget(Actor target, RangeParameter rangeParam)
    {
        List<Actor> targets = new List<Actor>();
        targets = SerachRangeTarget(rangeParam);

        if (targets != null)
        {
            foreach (Actor actor in targets)
            {
                if (actor == target)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void IdentifyTargets(out bool isTargetEnemy, out bool isTargetPlayer)
    {
        RangeParameter rangeParam = GetRangeParameter();

        // A bullet is judged by the side of the actor that fired it.
        Actor user = subject;
        isTargetEnemy = false;
        isTargetPlayer = false;

        if (subject.GetType() == typeof(Bullet))
        {
            user = (subject as Bullet).Source;
        }

        // A confused Battler doing the plain attack hits both sides, whatever its range setting.
        if (user.GetType().IsSubclassOf(typeof(Battler)) && (user as Battler).IsConfused() && IsAttack())
        {
            isTargetEnemy = true;
            isTargetPlayer = true;
            return;
        }

        // A target type not listed below leaves both flags false, so the search finds nothing.
        switch (rangeParam.Target)
        {
            case RangeTarget.Itself:
                if (user.GetType() == typeof(PlayCharacter))
                {
                    isTargetPlayer = true;
                }
                else if (user.GetType() == typeof(Enemy))
                {
                    isTargetEnemy = true;
                }
                break;

            case RangeTarget.Opponent:
                if (user.GetType() == typeof(PlayCharacter))
                {
                    isTargetEnemy = true;
                }
                else if (user.GetType() == typeof(Enemy))
                {
                    isTargetPlayer = true;
                }
                break;

            case RangeTarget.indiscriminate:
                isTargetPlayer = true;
                isTargetEnemy = true;
                break;
        }

        return;
    }

    // 使用範囲の決定はAIでも使うので、publicにしとく
    public List<Actor> SerachRangeTarget(RangeParameter rangeParam)
    {
        List<Actor> ret = new List<Actor>();
        // A copy of the position; the Front case moves this copy step by step without moving the
        // subject.
        Vector3Int subjectPosition = subject.GridPosition;
        IdentifyTargets(out bool isTargetEnemy, out bool isTargetPlayer);


        switch (rangeParam.Type)
        {
            case RangeType.Unit:
                // A Battler user of a Unit range can only ever pick itself, and only when the
                // target is Itself.
                if (subject.GetType().IsSubclassOf(typeof(Battler))) // 自分のみ
                {
                    if (rangeParam.Target == RangeTarget.Itself)
                    {
                        ret.Add(subject);
                    }
                }
                else if (subject.GetType() == typeof(Bullet) || subject.GetType() == typeof(Trap))
                {
                    // Bullets and traps hit whoever shares their cell, checking the player before
                    // enemies and returning the first match.
                    if (subject.GridPosition == player.Unit.GridPosition)
                    {
                        if (isTargetPlayer)
                        {
                            ret.Add(player.Unit);
                            return ret;
                        }
                    }

                    foreach (Battler enemy in enemyManager.EnemyList)
                    {
                        if (subject.GridPosition == enemy.GridPosition)
                        {
                            if (isTargetEnemy)
                            {
                                ret.Add(enemy);
                                return ret;
                            }
                        }
                    }
                }

                break;


            case RangeType.Front:
                // Walks one cell at a time from 1 to MaxDistance; a wall check stops the walk
                // before that cell is tested for actors.
                for (int i = 1; i <= rangeParam.MaxDistance; i++) // 最大距離まで直線状に壁がないか
                {
                    subjectPosition.x += Actor.GetDirection(EffectDirect).x;
                    subjectPosition.y += Actor.GetDirection(EffectDirect).y;

                    if (subject.CheckWall(subjectPosition, Actor.GetDirection(EffectDirect)))
                    {
                        break;
                    }

                    // The player is matched on NextGridPosition, the cell it is moving to, while
                    // enemies below are matched on their current GridPosition.
                    if (subjectPosition == player.Unit.NextGridPosition)   // プレイヤーに当たったら
                    {
                        // Cells closer than MinDistance are not added, but without pierce they
                        // still stop the line.
                        if (isTargetPlayer && (i >= rangeParam.MinDistance)) // 最小距離以上なら判定
                        {
                            ret.Add(player.Unit); // リストに追加
                        }
                        if (!rangeParam.HasPierceAttribute) // 突き抜けしないなら
                        {
                            break;
                        }
                    }

                    // The flag carries the stop out of the enemy loop to the distance loop.
                    bool hit = false;
                    foreach (Battler enemy in enemyManager.EnemyList)   // エネミーに当たったら
                    {
                        if (subjectPosition == enemy.GridPosition)
                        {
                            if (isTargetEnemy && (i >= rangeParam.MinDistance))
                            {
                                ret.Add(enemy);
                            }
                            if (!rangeParam.HasPierceAttribute)
                            {
                                hit = true;
                                break;
                            }
                        }
                    }
                    if (hit) break;
                }
                break;

            case RangeType.Around:

                MapSearcher search = new MapSearcher();
                // MapSearcher supplies the ring of cells between MinDistance and MaxDistance
                // around the user.
                search.MakeAreaAround((Vector2Int)subject.GridPosition, rangeParam.MinDistance, rangeParam.MaxDistance, true);

               

                foreach (var item in search.TargetArea)
                {
                    Vector3Int rangeGrid = (Vector3Int)item; 

                    if(isTargetPlayer)
                    {
                        if (player.Unit.GridPosition == rangeGrid)
                        {
                            ret.Add(player.Unit);
                        }
                    }

                    if(isTargetEnemy)
                    {
                        foreach (Battler enemy in enemyManager.EnemyList)
                        {
                            if (enemy.GridPosition == rangeGrid)
                            {
                                ret.Add(enemy);
                            }
                        }
                    }
                }             
                break;

            case RangeType.Floor: // 壁は貫通して同じ階数にいる全員が対象
                // Floor range ignores distance and walls and takes the whole side or both sides.
                if (isTargetPlayer)
                {
                    ret.Add(player.Unit);
                }
                if (isTargetEnemy)
                {
                    foreach (Battler enemy in enemyManager.EnemyList)
                    {
                        ret.Add(enemy);
                    }
                }
                break;
        }

        return ret;
    }

    // ダメージ決定
    public void ExecuteDamage(Actor target, int value)
    {
        DamageParameter dmParam = GetDamageParameter();
        GameActionResult result = (target as Battler).Result;

        // Dead targets take no damage and get no result value from this method.
        if ((target as Battler).IsDeathState()) return;

        switch (dmParam.Type)
        {
            case DamageType.Damage:

                result.Damage = value;
                (target as Battler).Damage(value);

                break;

            case DamageType.Recovery:

                result.Damage = -value;
                (target as Battler).Recovery(value);

                break;

            // Drain deals the damage to the target and records and heals the same amount on the
            // user, so the user must be a Battler.
            case DamageType.Drain:

                result.Damage = value;
                (target as Battler).Damage(value);

                (subject as Battler).Result.Damage = -value;
                (subject as Battler).Recovery(value);

                break;

            default:
                break;
        }
    }

    // 与ダメージ計算
    public int MakeDamage(Actor target, DamageParameter dmParam)
    {
        switch (dmParam.CalcType)
        {
            // 固定値
            case DamageCalculationType.Fiexd:
                // Returns the table value as is, with no stat scaling.
                return dmParam.Value;

            // 割合ダメージ（対象のHPを参照する）
            case DamageCalculationType.Ratio:
                // A percentage of the target's MaxHP, rounded up. For example, Value 10 on 45
                // MaxHP gives 4.5, which becomes 5.
                return (int)System.Math.Ceiling((target as Battler).MaxHP * (dmParam.Value / 100F));

            // 行動者の攻撃力参照
            case DamageCalculationType.NormalAttack:
                if (_actionType == ActionType.Bullet)
                {
                    // Bullets use the firing actor's ATK without a DamageRate multiplier.
                    return (subject as Bullet).Source.ATK();
                }
                else
                {
                    return (subject as Battler).ATK() * (subject as Battler).DamageRate;
                }
        }

        // Calculation types not listed deal 0.
        return 0;
    }
}
