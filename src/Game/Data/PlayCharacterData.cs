/*
 * Stores the player character's serialized parameters as an asset. It adds two
 * AnimatorOverrideController references to the battler parameters and exposes them, along with the
 * whole parameter block, through settable properties.
 */
using System;
using UnityEngine;

namespace Game.Data{
    [System.Serializable]
    public class PlayCharacterParameter : BattlerParameter {
        [SerializeField]
        AnimatorOverrideController _equipAnimatorOVController;
        [SerializeField]
        AnimatorOverrideController _equipShieldAnimatorOVController;

        public AnimatorOverrideController EquipAnimatorOVController { set => _equipAnimatorOVController = value;
            get => _equipAnimatorOVController; }
        public AnimatorOverrideController EquipShieldAnimatorOVController { set => _equipShieldAnimatorOVController = value;
            get => _equipShieldAnimatorOVController; }
    }

    [CreateAssetMenu(menuName = "ScriptableObject/PlayCharacterData")]
    public class PlayCharacterData : ScriptableObject {
        [SerializeField]
        private PlayCharacterParameter _parameter;
        public PlayCharacterParameter Parameter { set => _parameter = value;
            get => _parameter; }
        
        public void MakeAnimationClip() {

        }
    }
}
