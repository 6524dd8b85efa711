/*
 * Supplies the floor number shared by pop tables and the per-category weights used for the first
 * stage of an item raffle. ItemPopCategoryRatio keeps five weights in a fixed slot order, weapon
 * then four use-item slots, and every bool or int array here follows that order. The category
 * raffle first marks which slots the pop list contains. It then sums only their weights and walks
 * the marked slots in order until the draw falls inside one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data {
    [System.Serializable]
    public class ItemTableParameterBase {
        [SerializeField]
        private int _number;
        public int Number { set => _number = value;
            get => _number; }

        /// <summary>
        /// Virtual hook that by default uses the plain weighted Raffle and returns an index into
        /// the list.
        /// </summary>
        public virtual int RafflePopItem<T>(List<T> list) where T : RandomItemPopParameter{
            return RandomItemPopParameter.Raffle(list);
        }
    }

    [System.Serializable]
    public class ItemPopCategoryRatio {
        public int weapon, potion, scroll, charm, food;

        public int GetAllRatio() {
            return weapon + potion + scroll + charm + food;
        }

        public int GetRatios(bool isWeapon,bool isPotion,bool isScroll,bool isCharm,bool isFood) {
            int outRatio = 0;
            if(isWeapon) {
                outRatio += weapon;
            }
            if(isPotion) {
                outRatio += potion;
            }
            if(isScroll) {
                outRatio += scroll;
            }
            if(isCharm) {
                outRatio += charm;
            }
            if(isFood) {
                outRatio += food;
            }
            return outRatio;
        }


        /// <summary>
        /// Expects at least five flags, in the slot order of GetRatioArray.
        /// </summary>
        public int GetRatios(bool[] raites) {
            return GetRatios(raites[0], raites[1], raites[2], raites[3], raites[4]);
        }

        public int[] GetRatioArray() {
            return new int[] { weapon, potion, scroll, charm, food };
        }

        /// <summary>
        /// Lowest weight among the flagged slots, or 999 when no slot is flagged.
        /// </summary>
        public int GetLowestRatio(bool[] ratioCategory) {
            int[] ratios = GetRatioArray();
            int lowestRatio = 999;
            for(int i = 0; i < ratios.Length; i++) {
                if(ratioCategory[i] && ratios[i] < lowestRatio) {
                    lowestRatio = ratios[i];
                }
            }
            return lowestRatio;
        }

        //下限重み付け対象
        private bool[] GetLowestRaffleCategory(bool[] raffleCategory,int lowestRatio) {
            int[] ratios = GetRatioArray();
            bool[] lowestRaffleCategory = new bool[5];
            for(int i = 0; i < ratios.Length; i++) {
                if(raffleCategory[i] && ratios[i] == lowestRatio) {
                    lowestRaffleCategory[i] = true;
                }
            }
            return lowestRaffleCategory;
        }

        /// <summary>
        /// A weapon entry marks slot 0 and a use item marks slot category + 1, with the category
        /// looked up in itemData by ID. Duplicates just set the same flag again.
        /// </summary>
        private bool[] GetRaffleCategory(List<ItemPopParameter> popList, ItemData itemData) {
            bool[] raffleCategory = new bool[5];

            //抽選を行うカテゴリを探す
            foreach (ItemPopParameter param in popList) {
                if (param.Category == ItemCategory.Weapon) {
                    raffleCategory[0] = true;
                } else {
                    UseItemCategory category = itemData.GetUseItem(param.ID).Category;
                    raffleCategory[(int)category + 1] = true;
                }
            }
            return raffleCategory;
        }

        //カテゴリーのみの重み付け
        public int RaffleCategoryRatio(List<ItemPopParameter> popList,ItemData itemData) {
            bool[] raffleCategory = GetRaffleCategory(popList, itemData);

            int totalRatio = GetRatios(raffleCategory);

            //抽選
            int currentRatio = 0;
            int raffleValue = UnityEngine.Random.Range(0, totalRatio);
            int[] raitos = GetRatioArray();
            for (int i = 0; i < raitos.Length; i++) {
                if (raffleCategory[i]) {
                    if (raffleValue < currentRatio + raitos[i]) {
                        return i;
                    } else {
                        currentRatio += raitos[i];
                    }
                }
            }

            return 0;
        }

        //カテゴリーのみの重み付け（下限増加）
        public int RaffleCategoryRatio(List<ItemPopParameter> popList, ItemData itemData, int addLowestRatio) {
            bool[] raffleCategory = GetRaffleCategory(popList, itemData);
            int totalRatio = GetRatios(raffleCategory);
            bool[] lowestRaffleCategory = GetLowestRaffleCategory(raffleCategory, GetLowestRatio(raffleCategory));
            for (int i = 0; i < lowestRaffleCategory.Length; i++) {
                if (lowestRaffleCategory[i]) {
                    totalRatio += addLowestRatio;
                }
            }

            //抽選
            int currentRatio = 0;
            int raffleValue = UnityEngine.Random.Range(0, totalRatio);
            int[] raitos = GetRatioArray();
            for (int i = 0; i < raitos.Length; i++) {
                int tempRatio = raitos[i];
                if (raffleCategory[i]) {
                    if (lowestRaffleCategory[i]) {
                        tempRatio += addLowestRatio;
                    }
                    if (raffleValue >= currentRatio && raffleValue < currentRatio + tempRatio) {
                        return i;
                    } else {
                        currentRatio += tempRatio;
                    }
                }
            }

            return 0;
        }
    }
}
