/*
 * Defines the serialized fields that characters share (name, ID, icon sprite and animator
 * override), and BattlerParameter extends them with level, hit points and attack power for
 * combatants.
 */
using System;
using UnityEngine;

namespace Game.Data
{
     [Serializable]
     public class CharacterParameter
     {
          [SerializeField]
          private string _name;
          public string Name { get => _name; set => _name = value; }

          [SerializeField]
          private int _id;
          public int ID { get => _id; set => _id = value; }

          [SerializeField]
          private Sprite _icon;
          public Sprite Icon { get => _icon; set => _icon = value; }

          [SerializeField]
          private AnimatorOverrideController _animatorOVController;
          public AnimatorOverrideController AnimatorOVController { get => _animatorOVController; set => _animatorOVController = value; }
     }

     public class BattlerParameter : CharacterParameter
     {
          /// <summary>
          /// New entries start at level 1 because Unity applies this initializer when it creates
          /// the serialized object, while hit points and attack power start at 0.
          /// </summary>
          [SerializeField]
          private int _lv = 1;
          public int LV { get => _lv; set => _lv = value; }

          [SerializeField]
          private int _hp;
          public int HP { get => _hp; set => _hp = value; }

          [SerializeField]
          private int _attackPower;
          public int AttackPower { get => _attackPower; set => _attackPower = value; }
     }
}
