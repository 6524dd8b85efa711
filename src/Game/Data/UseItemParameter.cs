/*
 * Serializable catalogue entry for a use item, extending ItemParameter with targeting, damage and
 * effect data edited in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data {
    [System.Serializable]
    public class UseItemParameter : ItemParameter {
        [SerializeField]
        private ItemType _type;
        /// <summary>
        /// Its value plus one picks this item's slot in the category raffle, and FindAllPopList
        /// filters pop entries by it.
        /// </summary>
        [SerializeField]
        private UseItemCategory _category;
        [SerializeField]
        private bool _consumable;
        [SerializeField]
        private RangeParameter _range;

        [SerializeField]
        private ActivateParameter _activate;

        [SerializeField]
        private DamageParameter _damage;

        /// <summary>
        /// UseItem.CanUse reports true only when this list has at least one entry.
        /// </summary>
        [SerializeField]
        private List<UseEffect> _useEffects;

        [SerializeField]
        private List<PassiveEffect> _passiveEffects;

        public ItemType Type { set => _type = value; get => _type; }

        public UseItemCategory Category { set => _category = value;
            get => _category; }
        public bool Consumable { set => _consumable = value; get => _consumable; }
        public RangeParameter Range { set => _range = value; get => _range; }
        public ActivateParameter Activate { set => _activate = value;
            get => _activate; }
        public DamageParameter Damage { set => _damage = value; get => _damage; }
        public List<UseEffect> UseEffects { set => _useEffects = value; get => _useEffects; }
        public List<PassiveEffect> PassiveEffects { set => _passiveEffects = value; get => _passiveEffects; }
    }
}
