/*
 * Decides on each floor whether a curse-lifting statue appears, and which of three it is.
 * CheckSpawn counts floors while the player is not cursed and waits until the interval is reached.
 * The chance then rises linearly to a certain spawn, and a successful spawn resets the count.
 */
using UnityEngine;

/// <summary>
/// 石像のスポナー
/// </summary>
[System.Serializable]
public class StatueSpawner
{
    [SerializeField] int _statueSpawnInterval = 2; // 像スポーン間隔
    [SerializeField] int _maxStepsUntilForceSpawn = 2; // 像強制スポーンまでの最大ステップ数

        int _floorsSinceLastCurseLifted;    // ラストの呪い解除からのフロア数
    /// <summary>
    /// 像スポーン間隔
    /// </summary>
    public int StatueSpawnerInterval { get { return _statueSpawnInterval; } set { _statueSpawnInterval = value; } }
    /// <summary>
    /// 像強制スポーンまでの最大ステップ数
    /// </summary>
    public int MaxStepsUntilForceSpawn { get { return _maxStepsUntilForceSpawn; } set { _maxStepsUntilForceSpawn = value; } }
    /// <summary>
    /// ラストの呪い解除からのフロア数
    /// </summary>
    public int FloorsSinceLastCurseLifted { get { return _floorsSinceLastCurseLifted; } set { _floorsSinceLastCurseLifted = value; } }
    
    /// <summary>
    /// 抽選判定
    /// </summary>
    public bool CheckSpawn(bool isPlayerCursed)
    {
        if (isPlayerCursed)
        {
            return false;
        }
        _floorsSinceLastCurseLifted++;
        // Example with the defaults 2 and 2: a count of 1 returns false, 2 gives step 0 and 0%, 3
        // gives 50%, and 4 reaches the maximum. Random.Range(0, 100) yields 0–99, so 0% never
        // passes and 100% always does.
        if (_floorsSinceLastCurseLifted < _statueSpawnInterval) { return false; }
        // ステップ数から確率を取得
        var currStepNum = _floorsSinceLastCurseLifted - StatueSpawnerInterval;
        float chanceToSpawn = 0f;
        // A maximum of 0 or less also lands here, so the division below never divides by zero.
        if (currStepNum >= _maxStepsUntilForceSpawn)
        {
            chanceToSpawn = 100f;
        }
        else
        {
            chanceToSpawn = (float)currStepNum / (float)_maxStepsUntilForceSpawn * 100f;
        }

        //　確率で判定
        if (Random.Range(0, 100) < chanceToSpawn)
        {
            _floorsSinceLastCurseLifted = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// 呪い解除する像を選択する
    /// </summary>
    public int GetSelectedStatue()
    {
        int selectedStatue = 0;

        // 0–44 gives statue 1 (45%), 45–89 statue 2 (45%) and 90–99 statue 3 (10%); 0 is never
        // returned.
        var chance = Random.Range(0, 100);
        if(chance < 45)
        {
            selectedStatue = 1;
        }
        else if (chance < 90)
        {
            selectedStatue = 2;
        }
        else
        {
            selectedStatue = 3;
        }
        return selectedStatue;
    }
}
