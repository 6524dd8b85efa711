/*
 * Serialisable skill definitions stored in a SkillData asset. Each SkillParameter bundles a name
 * and ID with a range block (target side, shape, pierce flag and distance bounds), an activation
 * block (category, accuracy, direct-attack flag, UEActivationType and animation ID), a damage
 * block (type, calculation type and value) and a list of use effects. The parameter classes only
 * hold inspector-serialised fields behind get/set properties, and SkillData finds a skill by its
 * ID field.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Game.Data
{
    [System.Serializable]
    public class RangeParameter
    {
        /// <summary>
        /// A new range targets Opponent by default.
        /// </summary>
        [SerializeField]
        private RangeTarget _target = RangeTarget.Opponent;
        [SerializeField]
        private RangeType _type;
        [SerializeField, NamedArrayAttirbute("貫通属性")]
        private bool _hasPierceAttribute;
        /// <summary>
        /// Both distances default to 1, so a new range spans exactly distance 1 until it is edited.
        /// Nothing here checks that the minimum is no larger than the maximum.
        /// </summary>
        [SerializeField]
        private int _minDistance = 1;
        [SerializeField]
        private int _maxDistance = 1;

        public RangeTarget Target { get { return _target; } set { _target = value; } }
        public RangeType Type { get { return _type; } set { _type = value; } }
        public int MinDistance { get { return _minDistance; } set { _minDistance = value; } }
        public int MaxDistance { get { return _maxDistance; } set { _maxDistance = value; } }
        public bool HasPierceAttribute { get { return _hasPierceAttribute; } set { _hasPierceAttribute = value; } }
    }


    [System.Serializable]
    public class ActivateParameter
    {
        [SerializeField]
        private ActivateCategory _category;
        /// <summary>
        /// Accuracy defaults to 100 for a new entry, and the setter does not clamp it.
        /// </summary>
        [SerializeField]
        private int _accuracy = 100;
        [SerializeField]
        private bool _isDirectAttack;
        [SerializeField]
        private UEActivationType _ueActivationType;
        [SerializeField]
        private int _animationID;

        public int Accuracy { get { return _accuracy; } set { _accuracy = value; } }
        public ActivateCategory Category { get { return _category; } set { _category = value; } }
        public bool IsDirectAttack { get { return _isDirectAttack; } set { _isDirectAttack = value; } }
        public UEActivationType UEActivationType { get { return _ueActivationType; } set { _ueActivationType = value; } }
        public int AnimationID { get { return _animationID; } set { _animationID = value; } }
    }

    [System.Serializable]
    public class DamageParameter
    {
        [SerializeField]
        private DamageType _type;
        [SerializeField]
        private DamageCalculationType _calcType;
        [SerializeField]
        private int _value;

        public DamageType Type { get { return _type; } set { _type = value; } }
        public DamageCalculationType CalcType { get { return _calcType; } set { _calcType = value; } }
        public int Value { get { return _value; } set { _value = value; } }
    }

    [System.Serializable]
    public class SkillParameter
    {
        [SerializeField]
        private string _name;
        [SerializeField]
        private int _id;
        [SerializeField]
        private RangeParameter _range;
        [SerializeField]
        private ActivateParameter _activate;
        [SerializeField]
        private DamageParameter _damage;
        [SerializeField]
        private List<UseEffect> _useEffects;

        public string Name { get { return _name; } set { _name = value; } }
        public int ID { get { return _id; } set { _id = value; } }
        public RangeParameter Range { get { return _range; } set { _range = value; } }
        public ActivateParameter Activate { get { return _activate; } set { _activate = value; } }
        public DamageParameter Damage { get { return _damage; } set { _damage = value; } }
        public List<UseEffect> UseEffects { get { return _useEffects; } set { _useEffects = value; } }
    }

    /// <summary>
    /// スキルデータ
    /// </summary>
    [CreateAssetMenu(menuName = "ScriptableObject/SkillData")]
    public class SkillData : ScriptableObject
    {
        /// <summary>
        /// The list is initialised, so a new asset starts with an empty list rather than null.
        /// </summary>
        [SerializeField]
        private List<SkillParameter> _list = new List<SkillParameter>();

        public List<SkillParameter> List { get { return _list; } set { _list = value; } }

        /// <summary>
        /// The id is matched against each entry's ID, not used as a list position; for example,
        /// this[5] returns the entry with ID 5 wherever it sits. Find returns the first match when
        /// IDs repeat, and null when none matches.
        /// </summary>
        public SkillParameter this[int id]
        {
            get { return _list.Find(x => x.ID == id ); }
        }
    }
}
