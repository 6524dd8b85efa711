/*
 * SupportCharacterData asset listing support characters. Each entry extends CharacterParameter
 * with an item tag to give, and entries are looked up by ID.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Game.Data
{
    [CreateAssetMenu(menuName = "ScriptableObject/SupportCharacterData")]
    public class SupportCharacterData : ScriptableObject
    {
        /// <summary>
        /// リスト
        /// </summary>
        [SerializeField]
        private List<SupportCharacterParameter> _list;
        /// <summary>
        /// リスト
        /// </summary>
        public List<SupportCharacterParameter> List
        { 
            get { return _list; } 
            set { _list = value; } 
        }

        /// <summary>
        /// ID指定
        /// </summary>
        public SupportCharacterParameter this[int id]
        {
            get
            {
                // Matches on each entry's ID rather than its list position, and returns null when
                // no entry matches.
                return _list.Find(x => x.ID == id);
            }
        }
    }

    [System.Serializable]
    public class SupportCharacterParameter : CharacterParameter
    {
        [SerializeField]
        ItemTag _giveItem;
        /// <summary>
        /// The lower-case giveItem property simply reads and writes _giveItem.
        /// </summary>
        public ItemTag giveItem { get { return _giveItem; } set { _giveItem = value; } }
    }
}
