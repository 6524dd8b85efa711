/*
 * Base asset class that maps a floor number to a pop table.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data {
    public class ItemTableDataBase : ScriptableObject {
      

        /// <summary>
        /// Assumes Number ascends through the list. With Numbers 1, 5, 10, floor 7 gives the second
        /// entry, floor 12 the last and floor 0 the first. An empty list throws from Last().
        /// </summary>
        public T GetTableParameter<T>(List<T> tableList, int floorNum) where T : ItemTableParameterBase {

            int index = 0;
            if(floorNum >= tableList.Last().Number) {
                index = tableList.Count - 1;
            } else {
                for(int i = 0; i < tableList.Count; i++) {
                    if(tableList[i].Number <= floorNum && floorNum < tableList[i + 1].Number) {
                        index = i;
                        break;
                    }
                }
            }

            return tableList[index];
        }

    }
}
