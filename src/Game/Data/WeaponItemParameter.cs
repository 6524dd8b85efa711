/*
 * Serializable catalogue entry for a weapon. WeaponItem copies its attack power and durability as
 * starting stats in Init and Clear, and returns its passive list from Passives.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data {
    [System.Serializable]
    public class WeaponItemParameter : ItemParameter {
        [SerializeField]
        private int _attackPower;

        [SerializeField]
        private int _durability;

        [SerializeField]
        private List<PassiveEffect> _passiveEffects;

        public int AttackPower { set => _attackPower = value; get => _attackPower; }
        public int Durability { set => _durability = value; get => _durability; }
        public List<PassiveEffect> PassiveEffects { set => _passiveEffects = value; get => _passiveEffects; }
    }
}
