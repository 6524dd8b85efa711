/*
 * Finds the status panel's text fields, weapon image, three item slots and status icons by child
 * name, and exposes them as properties. Each getter runs Init when its own field is null, and Init
 * fills every field at once from the Status01–Status04 children. So the first such access sets up
 * the rest. OffItemToggle turns the item toggles off and drops the UI selection if it sits on one
 * of them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// UIパネルコンポーネントクラス
public class StatusPanel : MonoBehaviour
{
    // 文字表示コンポーネント
    // 全体の情報
    TextMeshProUGUI textHP;
    TextMeshProUGUI textMaxHP;
    TextMeshProUGUI textShield;
    TextMeshProUGUI textCoin;
    TextMeshProUGUI textStairs;
    // 武器の情報
    Image imageWeapon;
    TextMeshProUGUI textWeaponPower;
    TextMeshProUGUI textPower;
    TextMeshProUGUI textWeaponDurability;
    TextMeshProUGUI textDurability;
    // アイテム情報
    Image[] imageItems = new Image[3];
    Toggle[] buttonItems = new Toggle[3];
    // 状態異常のアイコン
    Image imagePray;
    Image imagePowerUp;
    Image imageConfuse;

    // パラメータのゲッターとセッター
    public TextMeshProUGUI TextHP
    {
        get
        {
            // Init reassigns every field, not just this one, so a value set through any setter is
            // replaced whenever some getter later finds its own field null.
            if (textHP == null) { Init(); }
            return textHP;
        }
        set { textHP = value; }
    }
    public TextMeshProUGUI TextMaxHP
    {
        get
        {
            if (textMaxHP == null) { Init(); }
            return textMaxHP;
        }

        set { textMaxHP = value; }
    }
    public TextMeshProUGUI TextShield
    {
        get
        {
            if (textShield == null) { Init(); }
            return textShield;
        }

        set { textShield = value; }
    }
    public TextMeshProUGUI TextCoin
    {
        get
        {
            if (textCoin == null) { Init(); }
            return textCoin;
        }

        set { textCoin = value; }
    }
    public TextMeshProUGUI TextStairs
    {
        get
        {
            if (textStairs == null) { Init(); }
            return textStairs;
        }

        set { textStairs = value;}
    }
    public Image ImageWeapon
    {
        get
        {
            if (imageWeapon == null) { Init(); }
            return imageWeapon;
        }

        set { imageWeapon = value; }
    }
    public TextMeshProUGUI TextWeaponPower
    {
        get
        {
            if (textWeaponPower == null) { Init(); }
            return textWeaponPower;
        }

        set { textWeaponPower = value; }
    }
    public TextMeshProUGUI TextPower
    {
        get
        {
            if (textPower == null) { Init(); }
            return textPower;
        }

        set { textPower = value;}
    }
    public TextMeshProUGUI TextWeaponDurability
    {
        get
        {
            if (textWeaponDurability == null) { Init(); }
            return textWeaponDurability;
        }

        set { textWeaponDurability = value; }
    }
    public TextMeshProUGUI TextDurability
    {
        get
        {
            if (textDurability == null) { Init(); }
            return textDurability;
        }

        set { textDurability = value;}
    }
    public Image[] ImageItems
    {
        get
        {
            // imageItems exists from construction, so this check only runs Init after the setter
            // has stored null.
            if (imageItems == null) { Init(); }
            return imageItems;
        }

        set { imageItems = value; }
    }
    public Image this[int i]
    {
        get
        {
            // Checks the element rather than the array, so reading a slot here is what runs Init
            // for the item images. i must be 0–2, or the access throws IndexOutOfRangeException.
            if (imageItems[i] == null) { Init(); }
            return imageItems[i];
        }
        set { imageItems[i] = value; }
    }
    public Toggle[] ButtonItems
    {
        get
        {
            // buttonItems exists from construction and has no setter, so this check does not call
            // Init. The toggles are filled only after another getter or the indexer has run it.
            if (buttonItems == null) { Init(); }
            return buttonItems;
        }
    }
    public Image ImagePray
    {
        get
        {
            if (imagePray == null) { Init(); }
            return imagePray;
        }
    }
    public Image ImagePowerUp
    {
        get
        {
            if (imagePowerUp == null) { Init(); }
            return imagePowerUp;
        }
    }
    public Image ImageConfuse
    {
        get
        {
            if (imageConfuse == null) { Init(); }
            return imageConfuse;
        }
    }

    // アイテム欄以外の初期化
    void Init()
    {
        // Every child looked up here must exist under that exact name, or Find returns null and
        // .gameObject throws.
        var Status01 = transform.Find("Status01").gameObject;
        var Status02 = transform.Find("Status02").gameObject;
        var Status03 = transform.Find("Status03").gameObject;
        var Status04 = transform.Find("Status04").gameObject;

        // みてくれ以外の設定
        textHP = Status01.transform.Find("TextHP").gameObject.GetComponent<TextMeshProUGUI>();
        textMaxHP = Status01.transform.Find("TextMaxHP").gameObject.GetComponent<TextMeshProUGUI>();
        textShield = Status01.transform.Find("TextShield").gameObject.GetComponent<TextMeshProUGUI>();
        textCoin = Status01.transform.Find("TextCoin").gameObject.GetComponent<TextMeshProUGUI>();
        textStairs = Status01.transform.Find("TextStairs").gameObject.GetComponent<TextMeshProUGUI>();
        imageWeapon = Status02.transform.Find("ImageWeapon").gameObject.GetComponent<Image>();
        textWeaponPower = Status02.transform.Find("TextWeaponPower").gameObject.GetComponent<TextMeshProUGUI>();
        textPower = Status02.transform.Find("TextPower").gameObject.GetComponent<TextMeshProUGUI>();
        textWeaponDurability = Status02.transform.Find("TextWeaponDurability").gameObject.GetComponent<TextMeshProUGUI>();
        textDurability = Status02.transform.Find("TextDurability").gameObject.GetComponent<TextMeshProUGUI>();

        // アイテムアイコン
        for (int i = 0; i < 3; i++)
        {
            // Slots are named Item01–Item03 for i = 0–2.
            var itemSlot = Status03.transform.Find("Item0" + (i + 1).ToString()).gameObject;
            imageItems[i] = itemSlot.transform.Find("ImageItem").gameObject.GetComponent<Image>();
            // Each item icon starts hidden. Every later Init hides them again, which happens
            // whenever a getter finds its field null.
            imageItems[i].gameObject.SetActive(false);
            buttonItems[i] = itemSlot.GetComponent<Toggle>();
        }

        // 係中状態異常
        imagePray = Status04.transform.Find("IconPray").gameObject.GetComponent<Image>();
        imagePowerUp = Status04.transform.Find("IconPowerUp").gameObject.GetComponent<Image>();
        imageConfuse = Status04.transform.Find("IconConfuse").gameObject.GetComponent<Image>();
    }
    public void OffItemToggle()
    {
        // Null when there is no EventSystem, so the selection check below is skipped.
        GameObject current = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        bool resetSelection = false;
        // Reads buttonItems directly rather than through ButtonItems, so Init must already have
        // filled the toggles, or toggle.isOn throws NullReferenceException.
        foreach (Toggle toggle in buttonItems)
        {
            toggle.isOn = false;
            if (current != null)
            {
                // The selection counts as on a slot when it is the toggle itself or any object
                // below it.
                if (current == toggle.gameObject || current.transform.IsChildOf(toggle.transform))
                {
                    resetSelection = true;
                }
            }
        }
        if (resetSelection && EventSystem.current != null)
        {
            // Clearing the selection makes Player.IsSelectedItem false for later input checks.
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
