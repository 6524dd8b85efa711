using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 弾マネージャー
/// </summary>
public class BulletManager : MonoBehaviour
{
    /// <summary>
    /// 弾プレハブ
    /// </summary>
    [SerializeField]
    private GameObject prefab;

    /// <summary>
    /// 弾データ
    /// </summary>
    [SerializeField]
    private Game.Data.BulletData bulletData;

    /// <summary>
    /// 弾情報
    /// </summary>
    private List<Bullet> bullets;

    /// <summary>
    /// 弾プレハブ
    /// </summary>
    public GameObject Prefab { get { return prefab; } set { prefab = value; } }

    /// <summary>
    /// 弾データ
    /// </summary>
    public Game.Data.BulletData BulletData { get { return bulletData; } set { bulletData = value; } }

    /// <summary>
    /// 弾情報
    /// </summary>
    public List<Bullet> Bullets { get { return bullets; } }

    /// <summary>
    /// Start
    /// </summary>
    void Start()
    {
        // 弾データを紐づけ
        Bullet.BulletData = bulletData;
        // The list exists only after Start has run, so firing or removing bullets before then has
        // nothing to work on.
        bullets = new List<Bullet>();
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// 発射
    /// </summary>
    /// <param name="id"></param>
    /// <param name="source"></param>
    /// <param name="position"></param>
    /// <param name="direct"></param>
    public void FrontShot(int id, Battler source, Vector3Int position, Direct direct)
    {
        // Parameters are applied before Init, and Source is set before Shot, so the bullet is
        // fully set up when it fires.
        Bullet bullet = Instantiate(prefab, transform).GetComponent<Bullet>();
        bullet.SetBulletParameter(id);
        bullet.Init();
        bullet.Source = source;
        bullet.Shot(position, direct);
        bullets.Add(bullet);
    }

    /// <summary>
    /// 発射
    /// </summary>
    /// <param name="id"></param>
    /// <param name="action"></param>
    public void FrontShot(int id, GameAction action)
    {
        Vector3Int pos = action.Subject.GridPosition;
        FrontShot(id, (Battler)action.Subject, pos, action.EffectDirect);
    }

    /// <summary>
    /// 発射テスト
    /// </summary>
    /// <param name="id"></param>
    /// <param name="source"></param>
    /// <param name="position"></param>
    /// <param name="direct"></param>
    /// <returns>対象</returns>
    public List<Actor> TestFrontShot(int id, Battler source, Vector3Int position, Direct direct)
    {
        List<Actor> targets = new List<Actor>();
        // A trial shot that only collects what would be hit. The bullet is never added to the
        // tracked list.
        GameObject instance = Instantiate(prefab, transform);
        Bullet bullet = instance.GetComponent<Bullet>();
        bullet.SetBulletParameter(id);
        bullet.Init();
        bullet.Source = source;
        bullet.TestShot(position, direct);
        // The targets are copied into a new list before the bullet is destroyed, so the result
        // does not depend on the bullet staying alive.
        targets.AddRange(bullet.Action.Targets);
        Destroy(instance);
        return targets;
    }

    /// <summary>
    /// 発射テスト
    /// </summary>
    /// <param name="id"></param>
    /// <param name="action"></param>
    /// <returns>対象</returns>
    public List<Actor> TestFrontShot(int id, GameAction action)
    {
        Vector3Int pos = action.Subject.GridPosition;
        return TestFrontShot(id, (Battler)action.Subject, pos, action.EffectDirect);
    }

    /// <summary>
    /// 横発射
    /// </summary>
    /// <param name="id"></param>
    /// <param name="action"></param>
    public void SideShot(int id, GameAction action)
    {
        Vector3Int pos = action.Subject.GridPosition;
        // Fires one bullet to the left and then one to the right from the subject's cell. The
        // action's EffectDirect is not used.
        Direct[] directs = { Direct.Left, Direct.Right};

        foreach (Direct direct in directs)
        {
            FrontShot(id, (Battler)action.Subject, pos, direct);
        }
    }

    /// <summary>
    /// 指定した弾を削除
    /// </summary>
    /// <param name="bullet"></param>
    public void RemoveAt(Bullet bullet)
    {
        int index = bullets.IndexOf(bullet);
        // A bullet that is not tracked is ignored and is not destroyed.
        if (index == -1) return;

        Destroy(bullet.gameObject);
        Bullets.RemoveAt(index);
    }
}
