/*
 * Defines one floor's weighted pop list and the two-stage raffle that draws an item from it. A
 * category is raffled first from ItemPopCategoryRatio, restricted to the categories the pop list
 * contains. The pop list is then filtered to that category, and one entry is drawn by its own
 * Ratio weight. The chosen ID is resolved to a catalogue parameter through the static ItemData
 * that Item.ItemData assigns. The overloads taking addLowestRatio widen the weight of the rarest
 * categories and entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data {
    [System.Serializable]
    public class ItemTableParameter : ItemTableParameterBase {
        [SerializeField]
        public List<ItemPopParameter> _popList;

        /// <summary>
        /// Must be set, through Item.ItemData or the setter below, before any raffle or category
        /// lookup runs.
        /// </summary>
        private static ItemData itemData;
        public List<ItemPopParameter> PopList { set => _popList = value;
            get => _popList; }

        public static ItemData ItemData { set => itemData = value; }

        //カテゴリと個別に重み付けを変更する
        public ItemParameter RafflePopItem(ItemTableParameter table,ItemPopCategoryRatio categoryRatio,int addLowestRatio) {
            int categoryIndex = categoryRatio.RaffleCategoryRatio(table.PopList, itemData, addLowestRatio);
            List<ItemPopParameter> categoryList = ItemPopParameter.FindAllPopList(table.PopList, categoryIndex, itemData);

            //該当カテゴリがない場合
            if(categoryList.Count == 0) return null;

            // The index points into categoryList, not into the full pop list.
            int itemIndex = RandomItemPopParameter.Raffle(categoryList,addLowestRatio);
            ItemCategory category = categoryList[itemIndex].Category;
            int id = categoryList[itemIndex].ID;

            if(category == ItemCategory.Weapon) {
                return itemData.GetWeaponItem(id);
            } else {
                return itemData.GetUseItem(id);
            }
            
        }

        //カテゴリと個別に重み付けを変更しない
        public ItemParameter RafflePopItem(ItemTableParameter table, ItemPopCategoryRatio categoryRatio) {
            // Same two stages as the overload above, with plain weights at both stages.
            int categoryIndex = categoryRatio.RaffleCategoryRatio(table.PopList, itemData);
            List<ItemPopParameter> categoryList = ItemPopParameter.FindAllPopList(table.PopList, categoryIndex, itemData);

            //該当カテゴリがない場合
            if (categoryList.Count == 0) return null;

            int itemIndex = RandomItemPopParameter.Raffle(categoryList);
            ItemCategory category = categoryList[itemIndex].Category;
            int id = categoryList[itemIndex].ID;

            if (category == ItemCategory.Weapon) {
                return itemData.GetWeaponItem(id);
            } else {
                return itemData.GetUseItem(id);
            }

        }

    }

    [System.Serializable]
    public class RandomItemPopParameter {
        [SerializeField]
        public int _ratio;
        public int Ratio { set => _ratio = value;
            get => _ratio; }

        /// <summary>
        /// Sum of all weights. The raffle draws below this, so an entry with Ratio 0 can never be
        /// drawn.
        /// </summary>
        public static int GetTotalRatio<T>(List<T> popList) where T : RandomItemPopParameter {
            int totalRatio = 0;
            foreach(T param in popList) {
                totalRatio += param.Ratio;
            }
            return totalRatio;
        }

       

        /// <summary>
        /// Starts from 999, so an empty list returns 999.
        /// </summary>
        public static int GetLowestRatio<T>(List<T> popList) where T : RandomItemPopParameter {
            int lowestRatio = 999;
            foreach(T param in popList) {
                if(lowestRatio > param.Ratio) {
                    lowestRatio = param.Ratio;
                }
            }
            return lowestRatio;
        }

        /// <summary>
        /// Walks cumulative bands of width Ratio. With ratios 3, 5, 2 the total is 10 and
        /// Random.Range draws 0..9. A draw of 6 misses band 0..2 and lands in 3..7, returning 1. An
        /// empty list returns 0.
        /// </summary>
        public static int Raffle<T>(List<T> poplist) where T : RandomItemPopParameter {
            int resultIndex = 0;

            int currentRatio = 0;

            //抽選
            int raffleValue = UnityEngine.Random.Range(0, GetTotalRatio(poplist));

            foreach (T param in poplist) {
                if (raffleValue >= currentRatio && raffleValue < currentRatio + param.Ratio) {
                    break;
                } else {
                    currentRatio += param.Ratio;
                    resultIndex++;
                }
            }

            return resultIndex;
        }
        //下限増加式
        public static int Raffle<T>(List<T> popList,int addLowestRatio)  where T : RandomItemPopParameter {
            int resultIndex = 0;
            int currentRatio = 0;
            int totalRatio = GetTotalRatio(popList);

            //一番下位の確立の当選確率を増やす
            int lowestRatio = GetLowestRatio(popList);
            // One bonus per tied entry, matching the per-entry widening in the loop below.
            foreach(T param in popList.FindAll(x=>x.Ratio == lowestRatio)) {
                totalRatio += addLowestRatio;
            }

            {
                int raffleValue = UnityEngine.Random.Range(0, totalRatio);
                foreach (T param in popList) {
                    int tempRaitio = param.Ratio;
                    if(tempRaitio == lowestRatio) {
                        tempRaitio += addLowestRatio;
                    }
                    if (raffleValue >= currentRatio && raffleValue < currentRatio + tempRaitio) {
                        break;
                    } else {
                        currentRatio += tempRaitio;
                        resultIndex++;
                    }
                }
            }
            return resultIndex;
        }

    
    }

    [System.Serializable]
    public class ItemPopParameter : RandomItemPopParameter {
        [SerializeField]
        private ItemCategory _category;

        [SerializeField]
        private int _id;

        public ItemCategory Category { set => _category = value;
            get => _category; }

        public int ID { set => _id = value;
            get => _id; }

        /// <summary>
        /// Index 0 selects weapons. Index n selects use items whose UseItemCategory value is n - 1,
        /// matching the slot order of ItemPopCategoryRatio. Each non-weapon ID must exist in
        /// itemData, since its category is read from the catalogue.
        /// </summary>
        public static List<ItemPopParameter> FindAllPopList(List<ItemPopParameter> popList, int categoryIndex, ItemData itemData) {

            List<ItemPopParameter> outList = new List<ItemPopParameter>();

            //武器のみ指定
            if (categoryIndex == 0) {
                foreach (ItemPopParameter param in popList) {
                    if (param.Category == ItemCategory.Weapon) {
                        outList.Add(param);
                    }
                }
            }
            //即利用アイテムのみ指定
            else {
                foreach(ItemPopParameter param in popList) {
                    if(param.Category != ItemCategory.Weapon) {
                        UseItemCategory category = itemData.GetUseItem(param.ID).Category;

                        if(categoryIndex == (int)category + 1) {
                            outList.Add(param);
                        }
                    }
                }
            }

            return outList;
        }

        
    }
}
