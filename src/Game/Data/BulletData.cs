/*
 * Holds bullet definitions in a ScriptableObject asset created from the
 * ScriptableObject/BulletData menu. Each BulletParameter bundles one bullet's animation override,
 * speed, travel distance, range and damage settings, and callers look up an entry by its ID
 * through the indexer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data
{
    [CreateAssetMenu(menuName = "ScriptableObject/BulletData")]
    public class BulletData : ScriptableObject
    {
        [SerializeField] private List<BulletParameter> _list = new List<BulletParameter>();

        public List<BulletParameter> List { get => _list; set => _list = value; }

        /// <summary>
        /// Linear search with List.Find: it returns the first entry whose ID matches, or null when
        /// none does, so IDs should be unique within the list.
        /// </summary>
        public BulletParameter this[int id] => _list.Find(x => x.ID == id);
    }

    [Serializable]
    public class BulletParameter
    {
        [SerializeField]
        private string _name;
        public string Name { get => _name; set => _name = value; }

        [SerializeField]
        private int _id;
        public int ID { get => _id; set => _id = value; }

        [SerializeField]
        private AnimatorOverrideController _animatorOVController;
        public AnimatorOverrideController AnimatorOVController { get => _animatorOVController; set => _animatorOVController = value; }

        [SerializeField]
        private int _speed;
        public int Speed { get => _speed; set => _speed = value; }

        [SerializeField]
        private int _distance;
        public int Distance { get => _distance; set => _distance = value; }

        [SerializeField]
        private RangeParameter _range;
        public RangeParameter Range { get => _range; set => _range = value; }

        [SerializeField]
        private DamageParameter _damage;
        public DamageParameter Damage { get => _damage; set => _damage = value; }

        /// <summary>
        /// Without SerializeField this private list is not saved with the asset and stays null
        /// until something assigns it.
        /// </summary>
        private List<UseEffect> _useEffects;
        public List<UseEffect> UseEffects { get => _useEffects; set => _useEffects = value; }
    }
}
