/*
 * Keeps a best score and three discovery tables (weapons, use items, enemies) that map each data
 * ID to whether it has been seen, and stores them through QuickSave under one folder with a key
 * per value. Init fills every table with every ID from the item and enemy data, all marked
 * undiscovered, so the data objects must be set before it runs, as the two-argument constructor
 * does. UpdateDiscovered flips one flag and can save just that table. The Load methods write saved
 * flags over the filled tables rather than replacing them.
 */
using Game.Data;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイレコードクラス
/// </summary>
public class PlayRecord
{
    /// <summary>
    /// All reads and writes use this one folder, and each key below names a separate stored value.
    /// Renaming a key means a value saved under the old name is no longer read.
    /// </summary>
    const string SAVE_FOLDER = "savedata";
    const string BEST_SCORE_KEY = "BestScore";
    const string DISCOVERED_WEAPON_KEY = "DiscoveredWeapon";
    const string DISCOVERED_ITEM_KEY = "DiscoveredItem";
    const string DISCOVERED_ENEMY_KEY = "DiscoveredEnemy";

    /// <summary>
    /// 発見済みアイテム名
    /// </summary>
    public enum DiscoveredItemName
    {
        Weapon,     // 武器
        Item,       // アイテム
        Enemy,      // 敵
    }

    // 最高得点
    int _bestScore;

    // 発見済み武器(IDと発見済みか)
    Dictionary<int, bool> _discoveredWeapon;

    // 発見済みアイテム(IDと発見済みか)
    Dictionary<int, bool> _discoveredItem;

    // 発見済み敵(IDと発見済みか)
    Dictionary<int, bool> _discoveredEnemy;

    /// <summary>
    /// アイテムデータ
    /// </summary>
    public ItemData ItemData
    {
        // Write-only. Changing it after Init does not touch the tables until Init runs again.
        set { itemData = value; }
    }
    
    /// <summary>
    /// 敵データ
    /// </summary>
    public EnemyData EnemyData
    {
        set { enemyData = value; }
    }
    
    // アイテムデータオブジェクト
    ItemData itemData;
    
    // 敵データオブジェクト
    EnemyData enemyData;

    /// <summary>
    /// 最高得点
    /// </summary>
    public int BestScore
    {
        set { _bestScore = value; }
        get { return _bestScore; }
    }

    /// <summary>
    /// 発見済み武器を取得
    /// </summary>
    public Dictionary<int, bool> DiscoveredWeapon
    {
        get { return _discoveredWeapon; }
    }

    /// <summary>
    /// 発見済みアイテムを取得
    /// </summary>
    public Dictionary<int, bool> DiscoveredItem
    {
        get { return _discoveredItem; }
    }

    /// <summary>
    /// 発見済み敵を取得
    /// </summary>
    public Dictionary<int, bool> DiscoveredEnemy
    {
        get { return _discoveredEnemy; }
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PlayRecord()
    {
        // Without data objects every table starts empty, so UpdateDiscovered throws for any ID
        // until the data is set and Init is called again, or a load adds keys.
        Init();
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="itemData">アイテムデータ</param>
    /// <param name="enemyData">敵データ</param>
    public PlayRecord(
        ItemData itemData,
        EnemyData enemyData)
    {
        // Both fields must be stored before Init, because Init reads them to fill the tables.
        ItemData = itemData;
        EnemyData = enemyData;
        Init();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        // 最高得点を初期化
        _bestScore = 0;

        // 発見済みリストをインスタンス化した状態で初期化
        _discoveredWeapon = new Dictionary<int, bool>();
        // New dictionaries are created rather than cleared, so a reference taken earlier from a
        // Discovered* getter keeps pointing at the old table.
        _discoveredItem = new Dictionary<int, bool>();
        _discoveredEnemy = new Dictionary<int, bool>();

        // アイテムデータ
        if (itemData)
        {
            // 武器
            foreach (var param in itemData.WeaponItems)
            {
                // Add throws ArgumentException on a duplicate key, so IDs must be unique within
                // each of the three data lists.
                _discoveredWeapon.Add(param.ID, false);
            }
            // 持ち物
            foreach (var param in itemData.UseItems)
            {
                _discoveredItem.Add(param.ID, false);
            }
        }
        
        // 敵データ
        if (enemyData)
        {
            // 敵
            foreach (var param in enemyData.List)
            {
                _discoveredEnemy.Add(param.ID, false);
            }
        }
    }

    /// <summary>
    /// 最大スコアの保存
    /// </summary>
    public void SaveBestScore()
    {
        var saveData = new QuickSave();
        saveData.Write(SAVE_FOLDER, BEST_SCORE_KEY, _bestScore);
    }
    /// <summary>
    /// 最大スコアの読み込み
    /// </summary>
    public void LoadBestScore()
    {
        var saveData = new QuickSave();
        // On a failed read the score is left as it was, so a first run keeps the 0 set by Init.
        if (saveData.TryRead(SAVE_FOLDER, BEST_SCORE_KEY, out int bestScore))
        {
            _bestScore = bestScore;
        }
    }

    /// <summary>
    /// 発見済みフラグを保存
    /// </summary>
    public void SaveDiscovered()
    {
        // Walks every DiscoveredItemName member. A new member needs a case in SaveDiscovered,
        // LoadDiscovered and UpdateDiscovered, or its switch has no case for it and nothing
        // happens.
        foreach (DiscoveredItemName name in System.Enum.GetValues(typeof(DiscoveredItemName)))
        {
            SaveDiscovered(name);
        }
    }
    /// <summary>
    /// 発見済みフラグを保存
    /// </summary>
    /// <param name="name">アイテム名</param>
    public void SaveDiscovered(DiscoveredItemName name)
    {
        var saveData = new QuickSave();
        switch (name)
        {
            case DiscoveredItemName.Weapon:
                // The whole table is written under this key, undiscovered entries included.
                saveData.Write(SAVE_FOLDER, DISCOVERED_WEAPON_KEY, _discoveredWeapon);
                break;

            case DiscoveredItemName.Item:
                saveData.Write(SAVE_FOLDER, DISCOVERED_ITEM_KEY, _discoveredItem);
                break;

            case DiscoveredItemName.Enemy:
                saveData.Write(SAVE_FOLDER, DISCOVERED_ENEMY_KEY, _discoveredEnemy);
                break;
        }
    }

    /// <summary>
    /// 発見済みフラグを読み込み
    /// </summary>
    public bool LoadDiscoverd()
    {
        // Drops to false if any category fails, so the result is true only when all three were
        // read. Example: weapons and items saved but enemies never written gives false, while the
        // first two tables still get their flags.
        bool loaded = true;
        foreach (DiscoveredItemName name in System.Enum.GetValues(typeof(DiscoveredItemName)))
        {
            // Every category is loaded; one with no saved data keeps its defaults.
            if (!LoadDiscovered(name))
            {
                loaded = false;       // 読み込まれてなかったら失敗を返す
            }
        }

        return loaded;
    }
    /// <summary>
    /// 発見済みフラグを読み込み
    /// </summary>
    /// <param name="name">アイテム名</param>
    public bool LoadDiscovered(DiscoveredItemName name)
    {
        var saveData = new QuickSave();
        // result stays null unless a case reads into it. The return value only reports whether it
        // came back non-null, and a member with no case returns false.
        Dictionary<int, bool> result = null;
        switch (name)
        {
            case DiscoveredItemName.Weapon:
                if (saveData.TryRead(SAVE_FOLDER, DISCOVERED_WEAPON_KEY, out result))
                {
                    // Loaded flags are merged into the table, so IDs added to the data after the
                    // save stay in it as undiscovered.
                    foreach (var pair in result) { _discoveredWeapon[pair.Key] = pair.Value; }
                }
                break;

            case DiscoveredItemName.Item:
                if (saveData.TryRead(SAVE_FOLDER, DISCOVERED_ITEM_KEY, out result))
                {
                    // Indexer assignment adds missing keys, so a saved ID that is no longer in the
                    // data still ends up in the table.
                    foreach (var pair in result) { _discoveredItem[pair.Key] = pair.Value; }
                }
                break;

            case DiscoveredItemName.Enemy:
                if (saveData.TryRead(SAVE_FOLDER, DISCOVERED_ENEMY_KEY, out result))
                {
                    foreach (var pair in result) { _discoveredEnemy[pair.Key] = pair.Value; }
                }
                break;
        }
        return result != null;
    }

    /// <summary>
    /// 発見済みフラグを更新
    /// </summary>
    /// <returns>発見済みフラグが未達成の場合true</returns>
    public bool UpdateDiscovered(DiscoveredItemName name, int id, bool hasSave = false)
    {
        // id must already be a key, put there by Init or by a load, because the Dictionary indexer
        // throws KeyNotFoundException otherwise. Only the first discovery returns true; a second
        // call with the same id falls through to false.
        switch (name)
        {
            case DiscoveredItemName.Weapon:
                if (!_discoveredWeapon[id])
                {
                    _discoveredWeapon[id] = true;
                    // With hasSave only the one changed table is written. Without it the flag
                    // stays in memory until SaveDiscovered is called.
                    if (hasSave)
                    {
                        SaveDiscovered(DiscoveredItemName.Weapon);
                    }
                    return true;
                }
                break;

            case DiscoveredItemName.Item:
                if (!_discoveredItem[id])
                {
                    _discoveredItem[id] = true;
                    if (hasSave)
                    {
                        SaveDiscovered(DiscoveredItemName.Item);
                    }
                    return true;
                }
                break;

            case DiscoveredItemName.Enemy:
                if (!_discoveredEnemy[id])
                {
                    _discoveredEnemy[id] = true;
                    if (hasSave)
                    {
                        SaveDiscovered(DiscoveredItemName.Enemy);
                    }
                    return true;
                }
                break;
        }

        // 最初から達成されてたらfalseを返す
        return false;
    }
}
