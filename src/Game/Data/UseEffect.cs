/*
 * Describes one use effect as a type and an integer value. FindUseEffects returns a new list of
 * the effects of one type, in input order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data {
    [System.Serializable]
    public class UseEffect {
        [SerializeField]
        private UseEffectType _type;
        [SerializeField]
        private int _value;
        public UseEffectType Type { set => _type = value;
            get => _type; }
        public int Value { set => _value = value; get => _value; }

        public static List<UseEffect> FindUseEffects(List<UseEffect> useEffects, UseEffectType type) {
            return useEffects.FindAll(x=>x._type == type);
        }
    }
}
