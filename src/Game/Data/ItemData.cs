/*
 * Holds the item catalogue as a ScriptableObject and wraps its entries in runtime item objects.
 * Item keeps a static reference to the catalogue, and assigning Item.ItemData also hands it to
 * ItemTableParameter, so both item construction and table raffles depend on that assignment having
 * happened first. Constructors look an ID up in the weapon or use-item list and keep the match as
 * BaseParameter. WeaponItem then copies attack and durability from it into clamped fields that
 * mirror themselves into UI text. Optional UI references are refreshed whenever the matching value
 * changes and are released by the Clear methods.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
namespace Game.Data {
    [CreateAssetMenu(menuName ="ScriptableObject/ItemData")]
    public class ItemData : ScriptableObject {

        [SerializeField]
        private List<WeaponItemParameter> _weaponItems = new List<WeaponItemParameter>();

        [SerializeField]
        private List<UseItemParameter> _useItems = new List<UseItemParameter>();

        public List<WeaponItemParameter> WeaponItems { set => _weaponItems = value; get => _weaponItems; }
        public List<UseItemParameter> UseItems { set => _useItems = value; get => _useItems; }

        /// <summary>
        /// List.Find returns null when no entry has the ID, so unknown IDs give null here and in
        /// GetWeaponItem. With duplicate IDs the first entry in list order wins.
        /// </summary>
        public UseItemParameter GetUseItem(int id) {
            return _useItems.Find(x => x.ID == id);
        }

        public WeaponItemParameter GetWeaponItem(int id) {
            return _weaponItems.Find(x => x.ID == id);
        }

    }

    public class Item{
        /// <summary>
        /// Shared by every Item instance and subclass. While it is unset, the lookup constructors
        /// leave BaseParameter null.
        /// </summary>
        protected static ItemData itemData;

        protected ItemParameter baseParameter;

        protected UnityEngine.UI.Image panelImage;
        /// <summary>
        /// Write-only. It also forwards the same catalogue to ItemTableParameter, so pop-table
        /// raffles resolve IDs against it.
        /// </summary>
        public static ItemData ItemData { set { itemData = value;  ItemTableParameter.ItemData = value; } }
        public ItemParameter BaseParameter { set => baseParameter = value; get => baseParameter; }

        /// <summary>
        /// Activates the image's GameObject even when BaseParameter is null. The sprite is only
        /// replaced when a parameter exists, so an item with no parameter keeps whatever sprite the
        /// image already had.
        /// </summary>
        public void SetPanelImage(UnityEngine.UI.Image panelImage) {
            this.panelImage = panelImage;
            panelImage.gameObject.SetActive(true);
            if(baseParameter != null) {
                this.panelImage.sprite = baseParameter.Icon;
            }
        }

        public Item() {
        }

        public Item(ItemParameter baseParameter) {
            this.baseParameter = baseParameter;
        }

        public Item(ItemPopParameter itemPopParam) : this(itemPopParam.Category,itemPopParam.ID) {
        }

        public Item(ItemCategory category,int id) {
            // The implicit bool conversion of a UnityEngine.Object makes this false for a null or
            // destroyed asset. Every non-Weapon category is searched in the use-item list.
            if(itemData) {
                if(category == ItemCategory.Weapon) {
                    BaseParameter = itemData.WeaponItems.Find(x => x.ID == id);
                } else {
                    BaseParameter = itemData.UseItems.Find(x => x.ID == id);
                }
            }
        }

        /// <summary>
        /// baseParameter must be non-null here because Icon is read directly. The image's active
        /// state is left as it is.
        /// </summary>
        public Item(ItemParameter baseParameter,UnityEngine.UI.Image panelImage) : this(baseParameter) {
            this.panelImage = panelImage;
            this.panelImage.sprite = baseParameter.Icon;
        }

        /// <summary>
        /// Requires a panel image to have been assigned, since it is deactivated before the
        /// reference is dropped.
        /// </summary>
        public void ClearPanelImage() {
            panelImage.gameObject.SetActive(false);
            panelImage = null;
        }

        public virtual void Clear() {
            ClearPanelImage(); 
        }

        /// <summary>
        /// Weapon gives a WeaponItem whose stats are initialised from the catalogue, and every
        /// other category gives a UseItem.
        /// </summary>
        public static Item Create(ItemCategory category,int id) {
            Item item;
            if(category == ItemCategory.Weapon) {
                item = new WeaponItem(id);
            }else {
                item = new UseItem(id);
            }

            return item;
        }
    }

    public class UseItem : Item {
        public UseItem(int id) {
            if(itemData) {
                baseParameter = itemData.UseItems.Find(x => x.ID == id);
            }
        }

        public UseItem(int id, UnityEngine.UI.Image panelImage) : this(id) {
            SetPanelImage(panelImage);
        }

        public UseItem(UseItemSaveData saveData) : this(saveData.id) {

        }

        /// <summary>
        /// The cast requires BaseParameter to be a UseItemParameter. The list returned is the
        /// catalogue entry's own list.
        /// </summary>
        public List<PassiveEffect> Passives() {
            return ((UseItemParameter)baseParameter).PassiveEffects;
        }

        /// <summary>
        /// True when the catalogue entry has one or more use effects. An entry carrying only
        /// passives counts as not usable.
        /// </summary>
        public bool CanUse() {
            if(((UseItemParameter)baseParameter).UseEffects.Count >= 1) {
                return true;
            }
            return false;
        }
    }

    public class WeaponItem : Item {
        private int _attackPower=0;
        private int _durability = 0;
        private int _modifyDurability = 0;
        private bool _isBroken = false;
        private TMPro.TextMeshProUGUI attackText;
        private TMPro.TextMeshProUGUI durabilityText;
        private TMPro.TextMeshProUGUI modifyDurabilityText;

        /// <summary>
        /// Can be negative, since durability may go below zero: a durability of -3 with a modifier
        /// of 2 gives -1.
        /// </summary>
        public int TotalDurability { get => _durability + _modifyDurability; }
        /// <summary>
        /// Write-only. The text is filled only when a parameter exists and uses two-digit padding,
        /// so 7 shows as 07.
        /// </summary>
        public TMPro.TextMeshProUGUI AttackText {
            set {
                attackText = value;
                if(baseParameter != null) {
        
                    attackText.text = _attackPower.ToString("00");
                }
            }
        }
        public TMPro.TextMeshProUGUI DurabilityText {
            set {
                durabilityText = value;
                UpdateDurabilityUI();
            }
        }
        public TMPro.TextMeshProUGUI ModifyDurabilityText {
            set {
                modifyDurabilityText = value;
                UpdateModifyDurabilityUI();
            }
        }
        public List<PassiveEffect> Passives() {
            return ((WeaponItemParameter)baseParameter).PassiveEffects;
        }
        public int AttackPower {
            get => _attackPower;
            set {
                // Clamped to 0..99, so UpGrade(5) on 97 stores 99. The text is rewritten only when
                // a text component is attached.
                _attackPower = Mathf.Clamp(value, 0, 99);
                if(attackText) {
                    attackText.text = _attackPower.ToString("00");
                }
                
            }
        }
        public int Durability {
            get => _durability;
            set {
                // The range -9..99 lets durability drop below zero, while the durability text
                // clamps its own display to 0..99.
                _durability = Mathf.Clamp(value, -9, 99);
                UpdateDurabilityUI();
            }
        }
        public int ModifyDurability {
            get => _modifyDurability;
            set {
                _modifyDurability = Mathf.Clamp(value, 0, 9);
                UpdateModifyDurabilityUI();
            }
        }
        public bool IsBroken { get => _isBroken; }

        public WeaponItem() {
        }

        /// <summary>
        /// Init always runs, so an unknown ID or a missing catalogue still resets the modifier to
        /// 0, leaving attack and durability at 0.
        /// </summary>
        public WeaponItem(int id) {
            if(itemData != null) {
                baseParameter = itemData.WeaponItems.Find(x => x.ID == id);
            }
            Init();
        }

        public WeaponItem(int id,UnityEngine.UI.Image panelImage) : this(id) {
            SetPanelImage(panelImage);
        }

        public WeaponItem(int id,int modifyDurability) : this(id) {
            ModifyDurability = modifyDurability;
        }

        /// <summary>
        /// Init first loads the catalogue stats, then the saved values overwrite them through the
        /// clamping setters.
        /// </summary>
        public WeaponItem(WeaponItemSaveData saveData) : this(saveData.id) {
            AttackPower = saveData.atk;
            Durability = saveData.dcy;
            ModifyDurability = saveData._modifyDcy;
        }

        public void Init() {
            if(baseParameter != null) {
                
                AttackPower = ((WeaponItemParameter)baseParameter).AttackPower;
                Durability = ((WeaponItemParameter)baseParameter).Durability;
            }
            ModifyDurability = 0;
        }

        public void ClearPanelText() {
            attackText.text = "00";
            durabilityText.text = "00";
            attackText = null;
            durabilityText = null;
        }

        /// <summary>
        /// Resets the weapon to its catalogue stats and blanks the texts. ClearPanelText runs last
        /// so its "00" overwrites what the setters just wrote. BaseParameter, the panel image and
        /// both texts must be set.
        /// </summary>
        public override void Clear() {
            base.Clear(); 
            AttackPower = ((WeaponItemParameter)baseParameter).AttackPower;
            Durability = ((WeaponItemParameter)baseParameter).Durability;
            ModifyDurability = 0;
            ClearPanelText();
        }

        /// <summary>
        /// Sets the flag when the summed durability is exactly 0. Nothing in this class clears it
        /// again, and the early return stops any re-evaluation.
        /// </summary>
        public void Break() {
            if (_isBroken) return;
            if(Durability + ModifyDurability == 0) {
                _isBroken = true;
            }
        }

        /// <summary>
        /// Raises both stats by the same amount, each through its own clamp. A negative value
        /// lowers them.
        /// </summary>
        public void UpGrade(int value) {
            AttackPower += value;
            Durability += value;
        }

        private void UpdateDurabilityUI() {
            if(durabilityText != null) {
                durabilityText.text = Mathf.Clamp(_durability, 0, 99).ToString("00");
            }
            UpdateModifyDurabilityUI();
        }

        private void UpdateModifyDurabilityUI() {
            if(modifyDurabilityText != null) {
                // Shows the smaller of the modifier and the total, floored at 0. Durability -3
                // with modifier 5 gives total 2, shown as +2. Durability -9 with modifier 3 gives
                // total -6, shown as +0. Durability 7 with modifier 2 shows +2.
                int tempModifyDurability = TotalDurability < _modifyDurability ? TotalDurability : _modifyDurability;
                tempModifyDurability = Mathf.Max(0, tempModifyDurability);
                modifyDurabilityText.text = tempModifyDurability.ToString("+0");
            }
        }
    }

    
}
