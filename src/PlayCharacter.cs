/*
 * Models the player character on top of Battler. It clamps and stores stats and mirrors each
 * change onto a StatusPanel. It keeps a four-slot inventory: slot 0 holds the equipped weapon and
 * slots 1 to 3 hold use items. Inventory changes end in UpdateModifyParameter, which rebuilds the
 * passive-based modifiers from AllPassives and refreshes the power and durability readouts.
 * AccuracyCheck, DecrementEquipWeapon and BreakEquipWeapon spend shield, weapon durability or
 * weapon attack in combat, and coin gains can be counted up by a coroutine that shares its
 * remaining amount with later gains and with SkipCountGainCoin. Init or the StatusPanel getter
 * must fill the cached statusPanel field before the stat setters run, since they read that field
 * directly.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Specialized;
using Game.Data;

//プレイヤーキャラクター
public class PlayCharacter : Battler
{
    //プライベート変数
    private StatusPanel statusPanel;
    /// <summary>
    /// Upper bound for MaxHP; UpdateModifyParameter also subtracts it from the durability offset to
    /// pin the shown durability at 0.
    /// </summary>
    private const int LimitHp = 99;
    /// <summary>
    /// Upper bound for Coins, matching the three-digit "000" display format.
    /// </summary>
    private const int LimitCoin = 999;

    private int _attackPower;
    private int _durability;
    private int _shield;
    private int _coins;
    private int _luck;

    /// <summary>
    /// Coins still to be added or removed by the running count-up; a nonzero value means a count is
    /// in progress, which CountGainCoin checks so that it merges gains instead of starting a second
    /// coroutine.
    /// </summary>
    private int _coinCount;
    /// <summary>
    /// Seconds between count-up ticks, recomputed by UpdateCountGainCoin whenever the remaining
    /// amount changes.
    /// </summary>
    private float _coinCountWaitTime;

    /// <summary>
    /// Coins applied per tick, with the fractional part carried between ticks in the next field.
    /// </summary>
    private float _coinCountStep;
    private float _coinCountDecimal;

    /// <summary>
    /// Passive-driven offsets to the base attack and durability, rebuilt from zero by
    /// UpdateModifyParameter.
    /// </summary>
    private int _modifyAttackPower;
    private int _modifyDurability;
    /// <summary>
    /// Slot 0 is the equipped weapon and slots 1 to 3 are use items; Init allocates four entries.
    /// </summary>
    private Item[] _inventory;

    /// <summary>
    /// Zero-based index over the three use-item buttons, so the matching inventory slot is this
    /// value plus one.
    /// </summary>
    private int _selectItemIndex;

    //パブリックフィールド
    public StatusPanel StatusPanel
    {
        get
        {
            // Finds the panel on a scene object named "Panel" on first access and caches it in the
            // field the setters use.
            if(statusPanel == null)
            {
                statusPanel = GameObject.Find("Panel").GetComponent<StatusPanel>();
            }
            return statusPanel;
        }
        set { statusPanel = value; }
    }

    public Item[] Inventory
    {
        get { return _inventory; }
        set { _inventory = value; }
    }

    public int SelectItemIndex
    {
        get { return _selectItemIndex; }
        set
        {
            // Wraps into the three item buttons, e.g. 3 becomes 0 and 4 becomes 1.
            _selectItemIndex = value % 3;
            if(statusPanel.ButtonItems != null)
            {
                statusPanel.ButtonItems[_selectItemIndex].Select();
            }
        }
    }


    //パブリックメソッド
    public Item SelectItem()
    {
        // Maps the selected button to its inventory slot, e.g. index 2 reads slot 3; the result is
        // null when that slot is empty.
        return _inventory[_selectItemIndex + 1];
    }

    //使用できるアイテムを持っているか
    public bool HasUseItem()
    {
        // Starts at 1 to skip the weapon slot; the exact type comparison counts only items whose
        // runtime type is UseItem itself.
        for(int i = 1; i < _inventory.Length; ++i)
        {
            if(_inventory[i] != null && typeof(UseItem) == _inventory[i].GetType())
            {
                return true;
            }
        }
        return false;
    }

    //アイテム欄に空きがあるか
    public bool IsUseItemEmpty()
    {
        // Three is the number of use-item slots, so the method returns true while at least one
        // slot is free.
        if(UseItemCount() == 3) { return false; }
        return true;
    }

    //所持している使用できるアイテム数
    public int UseItemCount()
    {
        int count = 0;
        for(int i = 1; i < _inventory.Length; ++i)
        {
            if(_inventory[i] != null && typeof(UseItem) == _inventory[i].GetType())
            {
                count++;
            }
        }
        return count;
    }

    //使用できるアイテムが収納されたコレクションをDictionaryで返す
    public OrderedDictionary InventoryItem()
    {
        // Keys are inventory slot numbers 1 to 3, kept in slot order; empty slots are left out.
        OrderedDictionary list = new OrderedDictionary();
        for(int i = 1; i < Inventory.Length; ++i)
        {
            if(Inventory[i] != null)
            {
                list.Add(i, Inventory[i]);
            }
        }
        return list;
    }

    //持っているアイテムにパスポートがあるか
    public bool HasHalo()
    {
        OrderedDictionary itemList = InventoryItem();
        // Looks for any held use item whose base parameter ID is 4; an empty inventory returns
        // false at once.
        if(itemList.Count == 0) { return false; }
        foreach(DictionaryEntry data in itemList)
        {
            if(((Item)data.Value).BaseParameter.ID == 4)
            {
                return true;
            }
        }
        return false;
    }

    public override int MaxHP
    {
        get { return _maxHP; }
        set
        {
            // The floor of 8 keeps MaxHP at least 8, e.g. 5 becomes 8 and 120 becomes 99.
            _maxHP = Mathf.Clamp(value, 8, LimitHp);
            if(statusPanel.TextMaxHP != null)
            {
                statusPanel.TextMaxHP.text = _maxHP.ToString("00");
            }
        }
    }

    public override int HP
    {
        get { return _hp; }
        set
        {
            // Clamped against the current MaxHP, so when restoring both, MaxHP has to be set
            // first.
            _hp = Mathf.Clamp(value, 0, MaxHP);
            if(statusPanel.TextHP != null)
            {
                statusPanel.TextHP.text = _hp.ToString("00");
            }
        }
    }

    public int AttackPower
    {
        get { return _attackPower; }
        set
        {
            // The stored base stays within 0 to 9, and the shown value adds the passive offset and
            // clamps again, e.g. base 7 with +4 shows "+9".
            _attackPower = Mathf.Clamp(value, 0, 9);
            if(statusPanel.TextPower != null)
            {
                int displayPower = Mathf.Clamp(_attackPower + _modifyAttackPower, 0, 9);
                statusPanel.TextPower.text = displayPower.ToString("+0");
            }
        }
    }

    public int Durability
    {
        get { return _durability; }
        set
        {
            // No panel text is written here; the durability readout is updated by
            // UpdateModifyParameter.
            _durability = Mathf.Clamp(value, 0, 9);
        }
    }

    public override int ATK()
    {
        // Base plus passive offset is clamped to 0..9 before the weapon's attack is added
        // unclamped, e.g. 7 + 4 clamps to 9, and a weapon attack of 3 gives 12.
        int atk = Mathf.Clamp(_attackPower + _modifyAttackPower, 0, 9);
        if(Inventory[0] != null)
        {
            atk += ((WeaponItem)Inventory[0]).AttackPower;
        }
        return atk;
    }

    public int DCY()
    {
        // Not clamped, so it can go negative: with a FixedDurability passive the offset includes
        // -99, e.g. 3 - 99 gives -96.
        return _durability + _modifyDurability;
    }

    public int Shield
    {
        get { return _shield; }
        set
        {
            _shield = Mathf.Clamp(value, 0, 9);
            if(statusPanel.TextShield != null)
            {
                statusPanel.TextShield.text = _shield.ToString("+0");
            }
        }
    }

    public int Coins
    {
        get { return _coins; }
        set
        {
            _coins = Mathf.Clamp(value, 0, LimitCoin);
            if(statusPanel.TextCoin != null)
            {
                statusPanel.TextCoin.text = _coins.ToString("000");
            }
        }
    }

    /// <summary>
    /// UpdateModifyParameter recomputes this from zero as the sum of RarityUp values, so a value
    /// set here lasts only until the next call.
    /// </summary>
    public int LucK
    {
        get { return _luck; }
        set { _luck = value; }
    }

    //現在、武器を装備しているか
    public bool IsEquipWeapon()
    {
        if(EquipWeapon() != null) { return true; }
        return false;
    }

    public WeaponItem EquipWeapon()
    {
        // The cast of slot 0 yields null when no weapon is equipped, which IsEquipWeapon relies
        // on.
        return (WeaponItem)Inventory[0];
    }

    //所持しているパッシブのリストを返す
    public override List<PassiveEffect> AllPassives()
    {
        List<PassiveEffect> list = new List<PassiveEffect>();

        // Battler passives come first, then the weapon's, then each held use item's in slot order.
        list.AddRange(base.AllPassives());

        //装備のパッシブ
        if(IsEquipWeapon())
        {
            list.AddRange(((WeaponItem)Inventory[0]).Passives());
        }

        //背後霊のパッシブ
        for(int i = 1; i < Inventory.Length; ++i)
        {
            if(Inventory[i] != null)
            {
                // Every non-null slot from 1 on is cast to UseItem.
                list.AddRange(((UseItem)Inventory[i]).Passives());
            }
        }
        return list;
    }

    /// <summary>
    /// Rebuilds the passive modifiers. Offsets and luck reset to 0 and both rates to 1 first, so
    /// repeated calls never stack; then each passive adds to, subtracts from or multiplies by its
    /// Value.
    /// </summary>
    public override void UpdateModifyParameter()
    {
        //値の初期化
        _modifyAttackPower = 0;
        _modifyDurability = 0;
        _luck = 0;
        _damageRate = 1;
        _recoveryRate = 1;
        foreach(PassiveEffect passive in AllPassives())
        {
            if(passive.Type == PassiveEffectType.BasePowerUp) { _modifyAttackPower += passive.Value; }
            else if(passive.Type == PassiveEffectType.BasePowerDown) { _modifyAttackPower -= passive.Value; }
            else if(passive.Type == PassiveEffectType.BaseDurabilityUp) { _modifyDurability += passive.Value; }
            else if(passive.Type == PassiveEffectType.BaseDurabilityDown) { _modifyDurability -= passive.Value; }
            else if(passive.Type == PassiveEffectType.DamageRate) { _damageRate *= passive.Value; }
            else if(passive.Type == PassiveEffectType.RecoveryRate) { _recoveryRate *= passive.Value; }
            else if(passive.Type == PassiveEffectType.RarityUp) { _luck += passive.Value; }
            else if(passive.Type == PassiveEffectType.FiexdDurability)
            {
                // Lowers the durability offset by 99, so the shown durability clamps to 0 for any
                // base of 0 to 9. An equipped weapon is pinned to durability 1 with no offset,
                // once for each such passive found.
                _modifyDurability -= LimitHp;
                if(IsEquipWeapon())
                {
                    WeaponItem weapon = (WeaponItem)Inventory[0];
                    weapon.Durability = 1;
                    weapon.ModifyDurability = 0;
                }
            }
        }

        if(statusPanel.TextPower != null)
        {
            // Both readouts clamp to 0..9, e.g. base durability 2 with a -99 offset shows "+0".
            int displayPower = Mathf.Clamp(_attackPower + _modifyAttackPower, 0, 9);
            statusPanel.TextPower.text = displayPower.ToString("+0");
            int displayDurability = Mathf.Clamp(_durability + _modifyDurability, 0, 9);
            StatusPanel.TextDurability.text = displayDurability.ToString("+0");
        }
    }

    public override void AddState(int id)
    {
        base.AddState(id);
        // Once the base has added the state, its panel icon is shown.
        UpdateStatePanel(id);
    }

    public void UpdateStatePanel()
    {
        // Treats each array index as the state id and shows the icon of every valid state.
        for(int i = 0; i < _states.Length; ++i)
        {
            if(_states[i].IsValid)
            {
                UpdateStatePanel(i);
            }
        }
    }

    public void UpdateStatePanel(int id)
    {
        // Only confusion, pray and power-up states have panel icons; any other id changes nothing.
        // Pray states share one image whose sprite is replaced, so the last pray state shown is
        // the one displayed.
        if(id == GetConfusionStateID())
        {
            statusPanel.ImageConfuse.gameObject.SetActive(true);
        }
        else if(CheckPrayState(id))
        {
            statusPanel.ImagePray.sprite = stateData[id].Icon;
            statusPanel.ImagePray.gameObject.SetActive(true);
        }
        else if(id == GetPowerUpStateID())
        {
            statusPanel.ImagePowerUp.gameObject.SetActive(true);
        }
    }

    public override void RemoveState(int id)
    {
        base.RemoveState(id);

        // Hides the icon that UpdateStatePanel(id) showed for the same id.
        if(id == GetConfusionStateID())
        {
            statusPanel.ImageConfuse.gameObject.SetActive(false);
        }
        else if(CheckPrayState(id))
        {
            statusPanel.ImagePray.gameObject.SetActive(false);
        }
        else if(id == GetPowerUpStateID())
        {
            statusPanel.ImagePowerUp.gameObject.SetActive(false);
        }
    }

    public override void RemoveAllState()
    {
        base.RemoveAllState();
        // Hides all three icons regardless of which states were active.
        statusPanel.ImageConfuse.gameObject.SetActive(false);
        statusPanel.ImagePray.gameObject.SetActive(false);
        statusPanel.ImagePowerUp.gameObject.SetActive(false);
    }

    //キャラクターのタイプを設定する 
    public override void SetCharacterParameter(int id)
    {
    }

    //成長の記録から初期ステータスを反映させる
    public override void Restart(ActorSaveData saveData)
    {
        // The save data must be a PlayCharacterSaveData, or the cast throws.
        PlayCharacterSaveData playerData = (PlayCharacterSaveData)saveData;
        if(playerData.wepInventory != null)
        {
            // Goes through the SetItem overload that binds the weapon to the panel and picks the
            // animator controller.
            SetItem(new WeaponItem(playerData.wepInventory));
        }

        // Reads three saved use-item entries, one per slot; entry i goes to slot i + 1, keeping
        // its saved position.
        for(int i = 0; i < Inventory.Length - 1; ++i)
        {
            if(playerData.useInventory[i] != null)
            {
                SetItem(new UseItem(playerData.useInventory[i].id), i);
            }
        }


        // Stats pass through the clamping setters, which also refresh the panel texts.
        MaxHP = playerData.maxHp;
        AttackPower = playerData.atk;
        Durability = playerData.dcy;
        Shield = playerData.shield;
        Coins = playerData.coin;
        base.Restart(saveData);
        // Shows icons for every state that is valid after base.Restart.
        UpdateStatePanel();
    }

    public override void Init()
    {
        // Filled here because the icon calls and stat setters below read the field, not the lazy
        // property.
        if(statusPanel == null)
        {
            statusPanel = GameObject.Find("Panel").GetComponent<StatusPanel>();
        }

        //状態異常の表示を削除する
        statusPanel.ImagePray.gameObject.SetActive(false);
        statusPanel.ImagePowerUp.gameObject.SetActive(false);
        statusPanel.ImageConfuse.gameObject.SetActive(false);

        base.Init();

        if(baseParameter != null)
        {
            AttackPower = baseParameter.AttackPower;
        }
        Durability = 0;
        Shield = 0;
        Coins = 0;
        // The inventory must exist before UpdateModifyParameter walks it through AllPassives; any
        // items held before Init are dropped.
        _inventory = new Item[4];
        UpdateModifyParameter();
    }

    //行動が当たるか判定する 
    public override bool AccuracyCheck(GameAction action)
    {
        // Checks run in order: base evasion, then for physical actions a durability guard, the
        // shield and lethal-damage protection, and for special actions only the shield. False
        // means missed or blocked, and any other category hits.
        ActivateParameter activateParameter = action.GetActivateParameter();
        //回避判定
        if(!base.AccuracyCheck(action))
        {
            return false;
        }

        //防御判定
        if(activateParameter.Category == ActivateCategory.Physical)
        {
            // If any DamageInsteadConsumeDurabirity passive exists, the hit is guarded and the
            // weapon loses durability equal to the first passive's value; without a weapon it is
            // guarded at no cost.
            List<PassiveEffect> passives = Passives(PassiveEffectType.DamageInsteadConsumeDurabirity);
            if(passives.Count >= 1)
            {
                _result.HasGuard = true;
                if(EquipWeapon() != null)
                {
                    EquipWeapon().Durability -= passives[0].Value;
                }
                return false;
            }

            // Each block uses one shield point, e.g. 2 shields block the next two physical or
            // special hits.
            if(Shield >= 1)
            {
                _result.HasGuard = true;
                Shield -= 1;
                return false;
            }

            //身代わり判定
            int damage = action.MakeDamage(this, action.GetDamageParameter());
            if(HP - damage <= 0)
            {
                for(int i = 1; i < Inventory.Length; ++i)
                {
                    if((UseItem)Inventory[i] != null)
                    {
                        if(PassiveEffect.FindPassives(((UseItem)Inventory[i]).Passives(),
                                    PassiveEffectType.PhysicalProtection, PassiveEffectTrigger.LethalDamage    ).Count >= 1)
                        {
                            return false;
                        }
                    }
                }

            }

        }
        else if(activateParameter.Category == ActivateCategory.Special)
        {
            if(Shield >= 1)
            {
                _result.HasGuard = true;
                Shield -= 1;
                return false;
            }
        }
        return true; 
    }

    //未装備の武器の耐久度を増減させる
    public void GainDurability(int value)
    {
        // Base durability moves within 0..9, and an equipped weapon's offset moves by the same
        // value unless the weapon carries FixedDurability.
        Durability += value;
        if(IsEquipWeapon())
        {
            WeaponItem weapon = (WeaponItem)Inventory[0];
            //未装備の武器の耐久度を減少させるパッシブを所持しているか
            if(weapon.Passives().Find((x) => x.Type == PassiveEffectType.FiexdDurability) == null)
            {
                weapon.ModifyDurability += value;
            }
        }
    }

    //アイテムを所持する
    public bool GainItem(Item item)
    {
        // Exact type check; anything else is cast to UseItem.
        if(item.GetType() == typeof(WeaponItem))
        {
            //武器の耐久度を変動させる特性があるときはここで適用する
            ApplyGainDurabilityModify((WeaponItem)item);
            Actor.player.PlayRecord.UpdateDiscovered(PlayRecord.DiscoveredItemName.Weapon, item.BaseParameter.ID, true);
            // Weapons always fit because slot 0 is overwritten, so this branch never returns
            // false.
            SetItem((WeaponItem)item);
        }
        else
        {
            // Fails only when all three use-item slots are full, and then the modifiers are not
            // refreshed.
            if(!SetItem((UseItem)item))
            {
                return false;
            }
        }

        UpdateModifyParameter();
        return true;

    }

    //アイテムを所持する
    public bool GainItem(ItemParameter itemParameter)
    {
        // A weapon parameter goes straight into slot 0, instant use items are refused and never
        // stored, and other use items take the first free slot.
        if(itemParameter.GetType() == typeof(WeaponItemParameter))
        {
            SetEquipWeapon(itemParameter.ID);
        }
        else
        {
            if(((UseItemParameter)itemParameter).Type == ItemType.Instant)
            {
                return false;
            }

            if(!SetUseItem(itemParameter.ID))
            {
                return false;
            }
        }
        UpdateModifyParameter();
        return true;
    }

    //インベントリにItemを代入する
    //すでにアイテムが所持されていた場合ははfalse
    private bool SetItem(UseItem item, int index)
    {
        // Places the item at slot index + 1 with panel image index only if that slot is empty; an
        // occupied slot is left unchanged.
        if(Inventory[1 + index] == null)
        {
            item.SetPanelImage(statusPanel.ImageItems[index]);
            Inventory[1 + index] = item;
        }
        return false;
    }

    //インベントリの空いている場所に使用できるアイテムを代入する
    //アイテムを所持している場所が無ければfalse
    private bool SetItem(UseItem item)
    {
        // Fills the lowest free slot, uses panel image slot minus one, and marks the item as
        // discovered.
        for(int i = 1; i < Inventory.Length; ++i)
        {
            if(Inventory[i] == null)
            {
                item.SetPanelImage(statusPanel.ImageItems[i - 1]);
                Inventory[i] = item;
                Actor.player.PlayRecord.UpdateDiscovered(PlayRecord.DiscoveredItemName.Item, item.BaseParameter.ID, true);
                return true;
            }

        }
        return false;
    }

    //インベントリの0番目の要素に武器を代入する
    private void SetItem(WeaponItem item)
    {
        // Binds the weapon to the panel's weapon image and texts, including the shared durability
        // text, before it takes slot 0.
        item.SetPanelImage(statusPanel.ImageWeapon);
        item.AttackText = statusPanel.TextWeaponPower;
        item.DurabilityText = statusPanel.TextWeaponDurability;
        item.ModifyDurabilityText = statusPanel.TextDurability;
        Inventory[0] = item;
        // A weapon with this exact name switches to the shield animator override; every other
        // weapon uses the armed override.
        if(Inventory[0].BaseParameter.Name == "けいびのたて")
        {
            Animator.runtimeAnimatorController = ((PlayCharacterParameter)baseParameter).EquipShieldAnimatorOVController;
        }
        else
        {
            Animator.runtimeAnimatorController = ((PlayCharacterParameter)baseParameter).EquipAnimatorOVController;
        }
    }

    //武器の耐久度を変動させる特性を反映させる
    private void ApplyGainDurabilityModify(WeaponItem item)
    {
        // The player's FixedDurability passives come first and the weapon's own is appended, so
        // passives[0] takes a player passive's value when both exist.
        List<PassiveEffect> passives = Passives(PassiveEffectType.FiexdDurability);
        PassiveEffect fixedDurability = item.Passives().Find((x) => x.Type == PassiveEffectType.FiexdDurability);
        //耐久度が固定されるときを優先
        if(fixedDurability != null) { passives.Add(fixedDurability); }

        //耐久度が固定されるとき(value > 0)
        if(passives.Count >= 1)
        {
            item.Durability = passives[0].Value;
            item.ModifyDurability = 0;
        }
        else
        {
            //装備時に耐久力を増加させるとき
            passives = Passives(PassiveEffectType.EquipDurabilityUp);
            if(passives.Count >= 1)
            {
                item.Durability += passives[0].Value;
            }
            // The weapon takes the player's current total durability as its offset, e.g.
            // durability 4 with an EquipDurabilityUp of 2 and DCY 3 gives 6 with an offset of 3.
            item.ModifyDurability = DCY();
        }
        UpdateModifyParameter();
    }

    //インベントリの0番目に武器を代入する
    private void SetEquipWeapon(int id)
    {
        // Built with the current DCY; only the player's FixedDurability passives are checked here,
        // not the weapon's own.
        Inventory[0] = new WeaponItem(id, DCY());
        ((WeaponItem)Inventory[0]).AttackText = statusPanel.TextWeaponPower;
        ((WeaponItem)Inventory[0]).DurabilityText = statusPanel.TextWeaponDurability;

        List<PassiveEffect> passives = Passives(PassiveEffectType.FiexdDurability);
        //耐久度が固定されるとき(value > 0)
        if(passives.Count >= 1)
        {
            ((WeaponItem)Inventory[0]).Durability = passives[0].Value;
            ((WeaponItem)Inventory[0]).ModifyDurability = 0;
        }

        if(Inventory[0].BaseParameter.Name == "けいびのたて")
        {
            Animator.runtimeAnimatorController = ((PlayCharacterParameter)baseParameter).EquipShieldAnimatorOVController;
        }
        else
        {
            Animator.runtimeAnimatorController = ((PlayCharacterParameter)baseParameter).EquipAnimatorOVController;
        }
    }

    private bool SetUseItem(int id)
    {
        for(int i = 1; i < Inventory.Length; ++i)
        {
            if(Inventory[i] == null)
            {
                // Created with that slot's panel image; this path does not mark the item as
                // discovered.
                Inventory[i] = new UseItem(id, statusPanel.ImageItems[i - 1]);
                return true;
            }

        }
        return false;
    }

    //アイテム欄に空きを確保する
    public void DiscardAllItem()
    {
        for(int i = 1; i < Inventory.Length; ++i)
        {
            // Special items stay; everything else in slots 1 to 3 is cleared and removed. The
            // weapon slot is untouched.
            if(Inventory[i] != null && ((UseItemParameter)Inventory[i].BaseParameter).Type != ItemType.Special)
            {
                Inventory[i].Clear();
                Inventory[i] = null;
            }
        }
        statusPanel.OffItemToggle();
        UpdateModifyParameter();
    }

    //指定した場所のアイテムを破棄する
    public bool DiscardItem(int index)
    {
        //指定場所がUseItemの場合
        if(index > 0)
        {
            //指定アイテムが特別アイテムの場合
            if(((UseItemParameter)Inventory[index].BaseParameter).Type == ItemType.Special) { return false; }
            //選択中のアイテムを破棄する場合
            if(_selectItemIndex + 1 == index) { statusPanel.OffItemToggle(); }
        }

        // Index 0 discards the weapon without checks; true is returned even for an empty slot,
        // since DestroyItem ignores it.
        DestroyItem(index);
        return true;
    }

    //アイテムを破棄する
    public void DestroyItem(int index)
    {
        // Indexes past the end and empty slots are ignored.
        if(index >= Inventory.Length) { return; }
        if(Inventory[index] == null) { return; }
        Inventory[index].Clear();
        Inventory[index] = null;
        UpdateModifyParameter();

    }

    //すべてのアイテムを破棄する
    public void DestroyAllItem()
    {
        // Clears every use-item slot, Special items included; the weapon in slot 0 stays.
        for(int i = 1; i < Inventory.Length; ++i)
        {
            Inventory[i]?.Clear();
            Inventory[i] = null;
        }
        UpdateModifyParameter();

    }

    //アイテムを使用する
    public void ConsumeUseItem()
    {
        // Consumes the selected use-item slot.
        Inventory[_selectItemIndex + 1].Clear();
        Inventory[_selectItemIndex + 1] = null;
        statusPanel.OffItemToggle();
        UpdateModifyParameter();
    }

    public void ConsumeItem(int index)
    {
        if(index >= Inventory.Length) { return; }
        Inventory[index].Clear();
        Inventory[index] = null;
        // Turns off the item toggle only when the consumed slot is the selected one.
        if(_selectItemIndex + 1 == index) { statusPanel.OffItemToggle(); }
        UpdateModifyParameter();
    }


    //装備武器の耐久度を1減らす
    public void DecrementEquipWeapon()
    {
        // With an attack-triggered DurabirityInsteadConsumePower passive the weapon loses 1 attack
        // instead of durability, but never from 1; at attack 1 durability is used.
        if(EquipWeapon() != null)
        {
            //攻撃時、耐久の代わりに攻撃力を減少させる場合
            if(Passives(PassiveEffectType.DurabirityInsteadConsumePower, PassiveEffectTrigger.Attack).Count >= 1 && EquipWeapon().AttackPower != 1)
            {
                EquipWeapon().AttackPower -= 1;
            }
            else
            {
                EquipWeapon().Durability -= 1;
            }
        }
    }

    //装備武器の耐久度が0以下の場合、武器を破壊する
    public void BreakEquipWeapon()
    {
        if(EquipWeapon() != null)
        {
            // Break decides whether the weapon is broken; only then is the unarmed animator
            // restored, the result flagged, slot 0 emptied and the break sound played unless the
            // player is dead.
            EquipWeapon().Break();
            if(EquipWeapon().IsBroken)
            {
                Animator.runtimeAnimatorController = ((PlayCharacterParameter)baseParameter).AnimatorOVController;
                Result.IsWeaponBroken = true;
                EquipWeapon().Clear();
                Inventory[0] = null;
                if(!IsDeathState())
                {
                    SingletonDontDestroy<SoundManager>.Instance.PlaySE("武器破損");
                }
            }
        }
    }

    public void SkipCountGainCoin()
    {
        if(_coinCount != 0)
        {
            // Adds the remaining count at once; the running coroutine ends as the count is now 0.
            Coins += _coinCount;
            _coinCount = 0;
        }
    }


    public void CountGainCoin(int gainCoin)
    {
        // A running count absorbs the new gain and recomputes its pace, so one coroutine handles
        // all pending gains.
        if(_coinCount != 0)
        {
            UpdateCountGainCoin(gainCoin);
            return;
        }

        StartCoroutine(CountGainCoinCorutine(gainCoin));
    }

    private void UpdateCountGainCoin(int gainCoin)
    {
        _coinCount += gainCoin;
        int absCount = Math.Abs(_coinCount);
        // Wait is 1 / clamp(|count|, 5, 60) seconds, halved for losses; step is count /
        // clamp(|count|, 1, 60) in integer division. E.g. +30 gives 1/30 s, step 1; +150 gives
        // 1/60 s, step 2; +3 gives 0.2 s, step 1; -20 gives 0.025 s, step -1.
        int wait = Math.Clamp(absCount, 5, 60);

        _coinCountWaitTime = 1f / wait;
        if(_coinCount < 0) { _coinCountWaitTime *= 0.5f; }
        _coinCountStep = _coinCount / Math.Clamp(absCount, 1, 60);
        _coinCountDecimal = 0;
    }

    //コインを増加させる
    private IEnumerator CountGainCoinCorutine(int gainCoin)
    {
        UpdateCountGainCoin(gainCoin);

        // Stops when the remaining amount reaches zero, by its own steps or because
        // SkipCountGainCoin zeroed it between ticks.
        while(_coinCount != 0)
        {
            //小数を加算した変化量
            float step = _coinCountStep + _coinCountDecimal;
            //割り切った値
            int stepInt = (int)step;
            //小数部分
            _coinCountDecimal = step - stepInt;
            //コイン増減量と残っている増減量を比較し、変化量をinplayCount部分と同じにする(符号が不一致になることを防ぐ)
            if(Math.Abs(stepInt) > Math.Abs(_coinCount)) { stepInt = _coinCount; }

            // Coins clamps to 0..999, so amounts past the limit are still taken off the count but
            // not shown.
            Coins += stepInt;

            //所持コインに増減量を反映し、残りの増減量を計算する
            _coinCount -= stepInt;

            if(_coinCount == 0)
            {
                _coinCountDecimal = 0;
                break;
            }
            yield return new WaitForSeconds(_coinCountWaitTime);

        }
        yield return null;
    }
}
