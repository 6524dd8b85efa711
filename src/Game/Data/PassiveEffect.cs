/*
 * Describes one passive effect as a type, an integer value and the trigger that fires it, with
 * static filters and a display string. The FindPassives overloads select by type, by trigger or by
 * both, and each returns a new list, leaving the input unchanged. GetMessage builds the text from
 * a trigger prefix plus a body chosen by type, with the value appended where the body uses it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data {
    [System.Serializable]
    public class PassiveEffect  {

        [SerializeField]
        private PassiveEffectType _type;
        [SerializeField]
        private int _value;
        [SerializeField]
        private PassiveEffectTrigger _trigger;

        public PassiveEffectType Type { set => _type = value;
            get => _type; }
        public int Value { set => _value = value; get => _value; }
        public PassiveEffectTrigger Trigger { set => _trigger = value;
            get => _trigger; }

        /// <summary>
        /// Matches keep the input order, and an empty input gives an empty list.
        /// </summary>
        public static List<PassiveEffect> FindPassives(List<PassiveEffect> passives,PassiveEffectType type) {
            List<PassiveEffect> outList = new List<PassiveEffect>();

            foreach(PassiveEffect passive in passives) {
                if(passive.Type == type) {
                    outList.Add(passive);
                }
            }
            
            return outList;
        }

        public static List<PassiveEffect> FindPassives(List<PassiveEffect> passives, PassiveEffectTrigger trigger) {
            return passives.FindAll(x => x.Trigger == trigger);
        }

        public static List<PassiveEffect> FindPassives(List<PassiveEffect> passives, PassiveEffectType type, PassiveEffectTrigger trigger) {
            List<PassiveEffect> outList = new List<PassiveEffect>();

            foreach (PassiveEffect passive in passives) {
                if (passive.Type == type && passive.Trigger == trigger) {
                    outList.Add(passive);
                }
            }

            return outList;
        }

        /// <summary>
        /// Only the Attack and KnockDown triggers add a prefix. An Attack trigger with BasePowerUp
        /// and value 2 yields the attack prefix followed by ATK+2.
        /// </summary>
        public string GetMessage() {
            string startMessage="";
            string bodyMessage="";
            if(_trigger == PassiveEffectTrigger.Attack){
                startMessage = "こうげきすると ";
            }else if(_trigger == PassiveEffectTrigger.KnockDown) {
                startMessage = "テキをたおすと ";
            }
            // Types not listed here leave bodyMessage empty, so only the trigger prefix, or
            // nothing, is shown.
            switch (_type) {
                case PassiveEffectType.BasePowerUp:
                    bodyMessage = "ATK+" + _value.ToString();
                    break;
                case PassiveEffectType.BasePowerDown:
                    bodyMessage = "ATK-" + _value.ToString();
                    break;
                // BaseDurabilityUp and EquipDurabilityUp produce the same DCY+ text. BasePowerDown
                // and DurabirityInsteadConsumePower both produce ATK-. The message alone does not
                // tell these types apart.
                case PassiveEffectType.BaseDurabilityUp:
                    bodyMessage = "DCY+" + _value.ToString();
                    break;
                // The value is an int placed between two fixed words, so the rate shown is always
                // a whole number.
                case PassiveEffectType.DamageRate:
                    bodyMessage = "こうげき" + _value.ToString()+"ばい";
                    break;
                case PassiveEffectType.RecoveryRate:
                    bodyMessage = "かいふく" + _value.ToString()+"ばい";
                    break;
                case PassiveEffectType.Regenerate:
                    bodyMessage = "HP+" + _value.ToString();
                    break;
                case PassiveEffectType.RecoilDamage:
                    bodyMessage = "HP-" + _value.ToString();
                    break;
                // This body, the two sensing bodies and MaxHpUpExcessRecovery ignore _value.
                case PassiveEffectType.RandomDirection:
                    bodyMessage = "いどうするほうこうがランダム";
                    break;
                case PassiveEffectType.SensedTrap:
                    bodyMessage = "トラップをかんち";
                    break;
                case PassiveEffectType.SensedStairs:
                    bodyMessage = "かいだんをかんち";
                    break;
                // Fixed-value types use = instead of a sign, for example ATK=5 for a value of 5.
                case PassiveEffectType.FiexdPower:
                    bodyMessage = "ATK=" + _value.ToString();
                    break;
                case PassiveEffectType.FiexdDurability:
                    bodyMessage = "DCY=" + _value.ToString();
                    break;
                case PassiveEffectType.EquipDurabilityUp:
                    bodyMessage = "DCY+" + _value.ToString();
                    break;
                case PassiveEffectType.DurabirityInsteadConsumePower:
                    bodyMessage = "ATK-" + _value.ToString();
                    break;
                case PassiveEffectType.DamageInsteadConsumeDurabirity:
                    bodyMessage = "こうげきガード/DCY-" + _value.ToString();
                    break;
                case PassiveEffectType.MaxHpUpExcessRecovery:
                    bodyMessage = "さいだいHPがあがった";
                    break;
            }
            return startMessage + bodyMessage;
        }
    }

}
