/*
 * Defines one item's serialized data (name, ID, icon, description text and price), with a public
 * property to read and write each value.
 */
using System;
using UnityEngine;

namespace Game.Data
{
    [Serializable]
    public class ItemParameter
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

        /// <summary>
        /// Multiline(2) only turns the inspector field into a two-line text box; the stored string
        /// can be any length.
        /// </summary>
        [SerializeField, Multiline(2)]
        private string _text;
        public string Text { get => _text; set => _text = value; }

        [SerializeField]
        private int _price;
        public int Price { get => _price; set => _price = value; }
    }
}
