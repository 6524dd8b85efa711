/*
 * Enumerations for skills, use and passive effects and states: whom and where an effect reaches,
 * how a hit is judged, how damage is made and sized, which effects and triggers exist, how a
 * state's length is counted and which abilities grow. All but ExperienceTypes take the default
 * numbering, so each member's integer is its position from 0, and inserting or reordering members
 * shifts the values of the later ones.
 */
namespace Game.Data
{
    /// <summary>
    /// 効果範囲の対象
    /// </summary>
    public enum RangeTarget
    {
        Itself,
        Opponent,
        indiscriminate,
    }

    /// <summary>
    /// 効果範囲の形。TwoSide は弾（Shot）の左右撃ちだけで使う。
    /// </summary>
    public enum RangeType
    {
        Unit,
        Front,
        Around,
        Floor,
        TwoSide,
    }

    /// <summary>
    /// 命中判定の種類（必中、物理、補助、特殊）
    /// </summary>
    public enum ActivateCategory
    {
        Fiexd,
        Physical,
        Support,
        Special,
    }

    /// <summary>
    /// 使用効果の発動のしかた。Normal は全部、Random はどれか一つ。
    /// </summary>
    public enum UEActivationType
    {
        /// <summary>
        /// Normal is 0, so it is also the value of a field of this type that was never set.
        /// </summary>
        Normal,
        Random,
    }

    /// <summary>
    /// ダメージの種類。None はダメージ処理もポップアップもなし。
    /// </summary>
    public enum DamageType
    {
        /// <summary>
        /// None is 0, so a DamageType field left at its default, or default(DamageType), means
        /// None.
        /// </summary>
        None,
        Damage,
        Recovery,
        Drain,
    }

    /// <summary>
    /// ダメージの計算方法（固定値、最大HPの割合、通常攻撃）
    /// </summary>
    public enum DamageCalculationType
    {
        Fiexd,
        Ratio,
        NormalAttack,
    }

    /// <summary>
    /// 使用効果の種類
    /// </summary>
    public enum UseEffectType
    {
        Recovery,
        AddState,
        MaxHpDown,
        MaxHpUp,
        UpGradePower,
        UpGradeDurability,
        DownGreadDurability,
        ActiveSkill,
        StealMoney,
        StealItem,
        GetShield,
        GetItem,
        FindTrap,
        FindStairs,
        Revival,
        PowerUp,
        Crush,
        Melt,
        PushOut,
        Freeze,
        Pass,
        BlackPass,
        Warp,
        Shot,
        MonsterSummon,
    }

    /// <summary>
    /// パッシブ効果の種類
    /// </summary>
    public enum PassiveEffectType
    {
        BasePowerUp,
        BasePowerDown,
        BaseDurabilityUp,
        BaseDurabilityDown,
        DamageRate,
        RecoveryRate,
        Regenerate,
        RecoilDamage,
        RandomDirection,
        SensedTrap,
        SensedStairs,
        FiexdPower,
        FiexdDurability,
        EquipDurabilityUp,
        DurabirityInsteadConsumePower,
        DamageInsteadConsumeDurabirity,
        MaxHpUpExcessRecovery,
        RarityUp,
        IncapableAction,
        NotIncidenceEnemy,
        PhysicalProtection,
        StateProtection,
        WallThrough,
        Revive,
        ActiveSkill,
        AddState,
    }

    /// <summary>
    /// パッシブ効果のきっかけ。None は常時。
    /// </summary>
    public enum PassiveEffectTrigger
    {
        /// <summary>
        /// None is 0, so a trigger left at its default is None.
        /// </summary>
        None,
        Attack,
        Damage,
        Death,
        ExcessRecovery,
        KnockDown,
        LethalDamage,
    }

    /// <summary>
    /// ステートの持続の数え方（行動ごと、フロアごと、フロア終了まで）
    /// </summary>
    public enum StateLastsType
    {
        Action,
        Floor,
        Battle,
    }

    /// <summary>
    /// 敵を倒したときに伸びる能力。組み合わせられるのでビットで持つ（0 の値は置かない）。
    /// </summary>
    [System.Flags]
    public enum ExperienceTypes
    {
        /// <summary>
        /// Each value is its own bit, so abilities combine with |: MaxHP | Durability is 5, and
        /// (value &amp; Durability) != 0 tells whether Durability is among them.
        /// </summary>
        MaxHP = 1,
        AttackPower = 2,
        Durability = 4,
    }
}
