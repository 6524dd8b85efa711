using System.Collections;
using System.Collections.Generic;
using Game.Data;
using TMPro;
using UnityEngine;

/// <summary>
/// Plays the battle and system effects of the EffectData asset with their SEs, and the damage and
/// item pop-ups. Every instance removes itself when its animation ends (RootAnimation.Destroy), so
/// an effect is playing while one of its instances is alive. Times in the data are in 1/60 s, as SoundManager's.
/// </summary>
public class EffectManager : MonoBehaviour
{
    [SerializeField] private EffectData effectData;
    [SerializeField] private GameObject damagePopUpPrefab;
    [SerializeField] private GameObject itemPopUpPrefab;

    // 再生中のエフェクト
    private List<GameObject> _battleEffects = new List<GameObject>();
    private List<GameObject> _systemEffects = new List<GameObject>();

    /// <summary>
    /// 戦闘エフェクトの再生（待たずに戻る）
    /// </summary>
    public void PlayBattleEffect(int animationID, List<Actor> targets)
    {
        var effect = effectData.BattleEffect(animationID);
        switch (effect.position)
        {
            // 画面の中央に1つ
            case BattleEffectParameter.DisplayPosition.Screen:
                var center = Camera.main.transform.position;
                _battleEffects.Add(Play(effect.AnimationPrefab, transform, new Vector3(center.x, center.y, 0)));
                break;
            // 対象ごとに（画面外の上から落ちてくるものはアニメーションが対象の上から動かす）
            case BattleEffectParameter.DisplayPosition.Target:
            case BattleEffectParameter.DisplayPosition.TargetTopOffScreen:
                foreach (var target in targets)
                    _battleEffects.Add(Play(effect.AnimationPrefab, transform, target.transform.position));
                break;
        }
        PlaySE(effect);
    }

    /// <summary>
    /// 戦闘エフェクトのダメージのタイミングまで待つ
    /// </summary>
    public IEnumerator BattleEffectAnimationDamageWait(int animationID)
    {
        yield return new WaitForSeconds(effectData.BattleEffect(animationID).DamageStartTime / 60.0f);
    }

    /// <summary>
    /// 戦闘エフェクトが再生中か
    /// </summary>
    public bool IsBattleEffectPlayed()
    {
        _battleEffects.RemoveAll(x => !x);
        return _battleEffects.Count > 0;
    }

    /// <summary>
    /// ダメージ値の表示
    /// </summary>
    public void DamagePopUp(int damage, Vector3 position)
    {
        var popUp = Play(damagePopUpPrefab, GameObject.Find("WorldCanvas").transform, position);
        popUp.GetComponentInChildren<TMP_Text>().text = damage.ToString();
    }

    /// <summary>
    /// システムエフェクトを対象ごとに再生（SEは1回）
    /// </summary>
    public void PlaySystemEffect(int id, List<Actor> targets)
    {
        for (int i = 0; i < targets.Count; i++)
            PlaySystemEffect(id, targets[i].transform.position, i == 0);
    }

    /// <summary>
    /// システムエフェクトの再生 1:撃破 2:召喚 3:ラスボス撃破
    /// </summary>
    /// <param name="isPlaySE">SEも再生するか</param>
    public void PlaySystemEffect(int id, Vector3 position, bool isPlaySE)
    {
        var effect = effectData.SystemEffect(id);
        _systemEffects.Add(Play(effect.AnimationPrefab, transform, position));
        if (isPlaySE)
            PlaySE(effect);
    }

    /// <summary>
    /// システムエフェクトが再生中か
    /// </summary>
    public bool IsEffectPlayed()
    {
        _systemEffects.RemoveAll(x => !x);
        return _systemEffects.Count > 0;
    }

    /// <summary>
    /// アイテムの表示（宝箱のポップアップと同じく4ユニット上に）
    /// </summary>
    public void ItemPopUp(Sprite icon, Vector3 position)
    {
        var popUp = Play(itemPopUpPrefab, GameObject.Find("WorldCanvas").transform,
            new Vector3(position.x, position.y + 4, position.z));
        popUp.GetComponent<SpriteRenderer>().sprite = icon;
    }

    private void PlaySE(EffectParameter effect)
    {
        foreach (var se in effect.SePlaySettings)
            SoundManager.Instance.PlaySE(se.TrackNo, se.StartTime);
    }

    // インスタンスはアニメーションの最後にRootAnimation.Destroyで自身を消す
    private GameObject Play(GameObject prefab, Transform parent, Vector3 position)
    {
        var instance = Instantiate(prefab, parent);
        instance.transform.position = position;
        return instance;
    }
}
