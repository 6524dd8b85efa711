/*
 * Records what one action did to one actor: who caused it, whether it hit, HP changes, state
 * changes, equipment and coin changes, and map discoveries. GameAction writes into the target's
 * instance, and the values stay until the next Clear. The state flag arrays are sized from the
 * shared StateData table, so that static must be set before any instance is built.
 */
using Game.Data;
using System.Collections.Generic;
using UnityEngine;

// 使用能力の効果を格納するクラス
public class GameActionResult
{
    /// <summary>
    /// Write-only shared table, read only by the constructor to size the state arrays.
    /// </summary>
    private static StateData stateData;
    public static StateData StateData { set => stateData = value; }

    private Actor source;
    private bool _hasMissed;
    private bool _hasGuard;
    private bool _hasProtected;
    private bool _hasRecovery;
    private bool _hasRegenerate;
    private bool _hasLethalDamage;
    private bool _isDirectAttack;
    private int _damage;
    private int _excessDamage;
    private bool[] _addState;
    private bool[] _removeState;
    private bool[] _protectState;
    private bool _isWeaponBroken;

    private int _maxHp;
    private int _shield;
    private int _coin;
    private int _attackPower;
    private int _durability;
    private int _weaponATK;
    private int _weaponDCY;
    private int _gainItemID;
    private bool _hasfoundStairs;
    private bool _hasfoundTrap;
    private bool _isItemStolen;
    private bool _isItemStealFailed;

    /// <summary>
    /// Compares exact types, so a source of a subclass such as PlayCharacter or Enemy returns false
    /// here.
    /// </summary>
    public bool IsSourceBattler()
    {
        if (source == null)
        {
            return false;
        }

        if (source.GetType() == typeof(Battler))
        {
            return true;
        }
        return false;
    }

    public bool IsSourcePlayCharacter()
    {
        if (source == null)
        {
            return false;
        }

        if (source.GetType() == typeof(PlayCharacter))
        {
            return true;
        }
        return false;
    }

    public bool IsSourceEnemy()
    {
        if (source == null)
        {
            return false;
        }

        if (source.GetType() == typeof(Enemy))
        {
            return true;
        }
        return false;
    }

    public bool IsHit()
    {
        // A result counts as a hit unless it was explicitly marked as a miss.
        return !_hasMissed;
    }

    public Actor Source { get => source; set => source = value; }
    public bool HasMissed { get => _hasMissed; set => _hasMissed = value; }
    public bool HasGuard { get => _hasGuard; set => _hasGuard = value; }
    public bool HasProtected { get => _hasProtected; set => _hasProtected = value; }

    public bool HasRecovery { get => _hasRecovery; set => _hasRecovery = value; }
    public bool HasRegenerate { get => _hasRegenerate; set => _hasRegenerate = value; }
    public bool HasLethalDamage { get => _hasLethalDamage; set => _hasLethalDamage = value; }
    public bool IsDirectAttack { get => _isDirectAttack; set => _isDirectAttack = value; }

    /// <summary>
    /// Negative values mean recovery and positive values mean damage, matching how GameAction fills
    /// it.
    /// </summary>
    public int Damage { get => _damage; set => _damage = value; }
    /// <summary>
    /// Negative when recovery passed MaxHP, holding how far it went over.
    /// </summary>
    public int ExcessDamage { get => _excessDamage; set => _excessDamage = value; }
    public int MaxHp { get => _maxHp; set => _maxHp = value; }
    public int Shield { get => _shield; set => _shield = value; }
    public int Coin { get => _coin; set => _coin = value; }
    public int AttackPower { get => _attackPower; set => _attackPower = value; }
    public int Durability { get => _durability; set => _durability = value; }
    public int WeaponATK { get => _weaponATK; set => _weaponATK = value; }
    public int WeaponDCY { get => _weaponDCY; set => _weaponDCY = value; }

    public int GainItemID { get => _gainItemID; set => _gainItemID = value; }
    public bool HasfoundStairs { get => _hasfoundStairs; set => _hasfoundStairs = value; }
    public bool HasfoundTrap { get => _hasfoundTrap; set => _hasfoundTrap = value; }
    public bool IsItemStolen { get => _isItemStolen; set => _isItemStolen = value; }
    public bool IsItemStealFailed { get => _isItemStealFailed; set => _isItemStealFailed = value; }
    /// <summary>
    /// The state ID is used directly as the index, so it must be between 0 and the state count.
    /// </summary>
    public void SetAddState(int id) { _addState[id] = true; }
    public void SetProtectState(int id) { _protectState[id] = true; }
    public void SetRemoveState(int id) { _removeState[id] = true; }
    public bool[] AddState { get => _addState; set => _addState = value; }
    public bool[] RemoveState { get => _removeState; set => _removeState = value; }
    public bool[] ProtectState { get => _protectState; set => _protectState = value; }
    public bool IsWeaponBroken { get => _isWeaponBroken; set => _isWeaponBroken = value; }

    public GameActionResult()
    {
        // Count + 1 entries, so state IDs starting at 1 index directly and index 0 is still valid.
        _addState = new bool[stateData.List.Count + 1];
        _removeState = new bool[stateData.List.Count + 1];
        _protectState = new bool[stateData.List.Count + 1];

        Clear();
    }

    public void Clear()
    {
        source = null;
        _hasGuard = false;
        _hasProtected = false;
        _hasMissed = false;
        _isDirectAttack = false;
        _hasRecovery = false;
        _hasRegenerate = false;
        _hasLethalDamage = false;
        _damage = 0;
        _excessDamage = 0;

        // Clears the flags in place, keeping the array lengths fixed at construction, so states
        // added to the table later are not covered.
        System.Array.Clear(_addState, 0, _addState.Length);
        System.Array.Clear(_removeState, 0, _removeState.Length);
        System.Array.Clear(_protectState, 0, _protectState.Length);

        _maxHp = 0;
        _shield = 0;
        _coin = 0;
        _attackPower = 0;
        _durability = 0;
        _weaponATK = 0;
        _weaponDCY = 0;
        _gainItemID = 0;


        _isWeaponBroken = false;
        _hasfoundStairs = false;
        _hasfoundTrap = false;
        _isItemStolen = false;
        _isItemStealFailed = false;
    }
}
