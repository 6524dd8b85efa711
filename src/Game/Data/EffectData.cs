/*
 * Stores two lists of visual effects in a ScriptableObject: system effects and battle effects,
 * each a prefab to spawn plus sound-effect play settings. BattleEffectParameter adds when damage
 * lands and where the effect is shown, and BattleEffect and SystemEffect each fetch one entry from
 * their own list by ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game.Data
{
    [CreateAssetMenu(menuName = "ScriptableObject/EffectData")]
    public class EffectData : ScriptableObject
    {
        [SerializeField]
        private List<EffectParameter> _systemEffects;
        public List<EffectParameter> SystemEffects { get => _systemEffects; set => _systemEffects = value; }

        [SerializeField]
        private List<BattleEffectParameter> _battleEffects;
        public List<BattleEffectParameter> BattleEffects { get => _battleEffects; set => _battleEffects = value; }

        /// <summary>
        /// Both lookups scan their list with List.Find and return null when no entry has the ID.
        /// The two lists are searched separately, so the same ID may appear in each.
        /// </summary>
        public BattleEffectParameter BattleEffect(int id) => _battleEffects.Find(x => x.ID == id);
        public EffectParameter SystemEffect(int id) => _systemEffects.Find(x => x.ID == id);
    }

     [Serializable]
     public class EffectParameter
     {
          [SerializeField]
          private string _name;
          public string Name { get => _name; set => _name = value; }

          [SerializeField]
          private int _id;
          public int ID { get => _id; set => _id = value; }

          [SerializeField]
          private GameObject animationPrefab;
          public GameObject AnimationPrefab { get => animationPrefab; set => animationPrefab = value; }

          [SerializeField]
          private List<SEPlaySettingParameter> _sePlaySettings;
          public List<SEPlaySettingParameter> SePlaySettings { get => _sePlaySettings; set => _sePlaySettings = value; }
     }

    [Serializable]
    public class BattleEffectParameter : EffectParameter
    {
        public enum DisplayPosition
        {
            /// <summary>
            /// Unity stores the enum's integer value in the asset, so inserting a member ahead of
            /// others shifts the saved selections.
            /// </summary>
            None,Screen,Target,TargetTopOffScreen
        }

        // ダメージを受けるタイミング
        [SerializeField]
        private int _damageStartTime;
        public int DamageStartTime { get => _damageStartTime; set => _damageStartTime = value; }

        // 表示位置
        [SerializeField]
        private DisplayPosition _position;
        public DisplayPosition position { get => _position; set => _position = value; }
    }
}
