/*
 * Tracks the enemies spawned for a level and chooses which ones to spawn. Init must run first: it
 * finds the Player and Grid scene objects and creates the list every other method reads.
 * StartPlace rolls each fixed-pop table entry and then places a count of randomly drawn enemies;
 * every placement path goes through Create, which instantiates the prefab as a child, sets its
 * parameters, initializes it and records it. Boss queries, automatic command selection and result
 * clearing all walk that same list.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Data;

/// <summary>
/// 敵生存マネージャー
/// </summary>
public class EnemyManager : MonoBehaviour
{
    /// <summary>
    /// 敵生存情報
    /// </summary>
    private List<Battler> _enemyList;

    /// <summary>
    /// プレイヤー
    /// </summary>
    private Player player;
    /// <summary>
    /// オートタイルマップ
    /// </summary>
    private AutoTilemap autoTilemap;

    /// <summary>
    /// 敵プレハブ
    /// </summary>
    [SerializeField]
    private GameObject prefab;

    /// <summary>
    /// 召喚テーブル
    /// </summary>
    private EnemyTableParameter table;

    /// <summary>
    /// 敵生存情報
    /// </summary>
    public List<Battler> EnemyList { get { return _enemyList; } set { _enemyList = value; } }

    /// <summary>
    /// 敵プレハブ
    /// </summary>
    public GameObject Prefab { get { return prefab; } set { prefab = value; } }

    /// <summary>
    /// 召喚テーブル
    /// </summary>
    public EnemyTableParameter Table { get { return table; } set { table = value; } }

    /// <summary>
    /// ボスが死んだかどうか
    /// </summary>
    public bool IsBossDead { get; set; }

    /// <summary>
    /// ボスが存在するか
    /// </summary>
    /// <returns></returns>
    public bool hasBoss()
    {
        // Each list entry is cast to Enemy by the foreach; returns true at the first boss not in
        // death state, and false for an empty list or when every boss is dead.
        foreach (Enemy enemy in _enemyList)
        {
            if(enemy.IsBoss())
            {
                if (!enemy.IsDeathState())
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Unlike hasBoss, this is true only when a last boss is in the list and already in death
    /// state.
    /// </summary>
    public bool HasDiedLastBoss()
    {
        foreach (Enemy enemy in _enemyList)
        {
            if (enemy.IsLastBoss())
            {
                if (enemy.IsDeathState())
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void Init()
    {
        // Depends on scene objects named exactly "Player" and "Grid".
        GameObject player = GameObject.Find("Player");
        this.player = player.GetComponent<Player>();
        GameObject grid = GameObject.Find("Grid");
        this.autoTilemap = grid.GetComponent<AutoTilemap>();
        // Replaces the list without destroying earlier enemies; Clear is the method that destroys
        // them.
        _enemyList = new List<Battler>();
        IsBossDead = false;
    }

    public void Clear()
    {
        for (int i = 0; i < EnemyList.Count; i++)
        {
            // Game objects are destroyed first, then the list is emptied so no destroyed
            // references remain in it.
            Destroy(EnemyList[i].gameObject);
        }

        EnemyList.Clear();
    }

    /// <summary>
    /// 再開
    /// </summary>
    public void Restart(List<EnemySaveData> saveData)
    {
        // Each saved enemy is recreated through Place(EnemySaveData), which restores it from its
        // save data.
        foreach(var save in saveData)
        {
            Place(save);
        }
    }

    public void StartPlace(int count)
    {
        // Each fixed entry rolls on its own: Random.Range(0, 100) yields 0 to 99, so a Ratio of 30
        // spawns with a 30 in 100 chance, 100 or more always spawns, and 0 never does.
        foreach(var actor in table.fixedPopList)
        {
            // Boss entries are skipped once IsBossDead is set.
            if (Enemy.EnemyData.IsBoss(actor.ID) && IsBossDead)
            {
                continue;
            }

            // Every NotIncidenceEnemy passive is compared with the fixed-pop ID.
            List<PassiveEffect> passives = player.Unit.Passives(PassiveEffectType.NotIncidenceEnemy);
            if (passives.Count >= 1)
            {
                // A passive whose Value equals the fixed entry's ID blocks that spawn.
                if(passives.Exists(passive => passive.Value == actor.ID))
                {
                    continue;
                }
            }

            if (UnityEngine.Random.Range(0, 100) < actor.Ratio)
            {
                Place(1, actor.ID);
            }
        }

        // After the fixed entries, count more enemies are drawn from the random table.
        Place(count);
    }

    /// <summary>
    /// 敵配置
    /// id=0だとランダムで選ばれる
    /// </summary>
    /// <param name="count"></param>
    /// <param name="id"></param>
    public void Place(int count, int id = 0)
    {
        // ID 0 means draw at random; because id is overwritten inside the loop, this flag keeps
        // every iteration drawing anew instead of reusing the first draw.
        bool isRandom = false;
        if(id == 0)
        {
            isRandom = true;
        }

        // 設定分の数配置していく
        for (int i = 0; i < count; i++)
        {
            if (isRandom)
            {
                // Passives are reread for each placement and their Values are handed to the draw
                // as IDs to leave out.
                List<PassiveEffect> passives = player.Unit.Passives(PassiveEffectType.NotIncidenceEnemy);
                if (passives.Count >= 1)
                {
                    List<int> ids = new List<int>();
                    foreach(PassiveEffect passive in passives)
                    {
                        ids.Add(passive.Value);
                    }

                    id = table.RafflePopItem(table.popList, ids);
                }
                else
                {
                    id = table.RafflePopItem(table.popList);
                }
            }
            Create(id).RandomPlace(1);
        }
    }

    public List<Battler> Place(List<Vector2Int> area, int count, int id = 0)
    {
        List<Battler> instances = new List<Battler>();

        // Places enemies inside the given area and returns the new battlers; random draws here use
        // popList with no excluded IDs.
        for (int i = 0; i < count; i++)
        {
            // With id 0 a new enemy is drawn for each one.
            int popId = id;
            if(id == 0)
            {
                popId = table.RafflePopItem(table.popList);
            }
            Battler instance = Create(popId);
            instance.RandomPlace(area, 0);
            instances.Add(instance);
        }

        return instances;
    }

    public void Place(EnemySaveData saveData)
    {
        Create(saveData.id).Restart(saveData);
    }

    /// <summary>
    /// 生成
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Battler Create(int id)
    {
        // The prefab must carry an Enemy component; parameters are set before Init, and the enemy
        // joins the list so boss checks and command selection see it.
        Battler enemy = Instantiate(prefab, transform).GetComponent<Enemy>();
        enemy.SetCharacterParameter(id);
        enemy.Init();
        _enemyList.Add(enemy);

        return enemy;
    }

    public void ResultClear()
    {
        foreach(Battler enemy in _enemyList)
        {
            enemy.Result.Clear();
        }
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 敵のコマンドを自動選択させる
    /// </summary>
    public void AutoCommandSelect()
    {
        foreach (Battler enemy in _enemyList)
        {
            // Only living enemies whose command state is Accept pick a command.
            if (!enemy.IsDeathState() && enemy.CommandState == Actor.CommandStates.Accept)
            {
                enemy.AutoCommandSelect();
            }
        }
    }
}
