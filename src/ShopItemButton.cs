/*
 * Fills a shop slot's icon and price text, and hands the item text to the ButtonEvent on the same
 * object, cut to its first line.
 */
using Game.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemButton : MonoBehaviour
{
    ItemTag itemTag;
    [SerializeField] Image icon;
    [SerializeField] TextMeshProUGUI price;
    // プロパティに変換
    public ItemTag ItemTag { get { return itemTag; } set { itemTag = value; } }
    public Image Icon { get { return icon; } set { icon = value; } }
    public TextMeshProUGUI Price { get { return price; } set { price = value; } }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    // パラメータのセット関数
    public void SetItemImage(Sprite icon,string price,string text)
    {
        this.icon.sprite = icon;
        this.price.text = price;

        var button = GetComponent<ButtonEvent>();
        // Example: "Potion\nRestores HP" passes "Potion", and text without a newline passes whole.
        // A ButtonEvent must be on this object, or GetComponent returns null and the assignment
        // throws.
        var newlineIndex = text.IndexOf("\n");
        if(newlineIndex != -1)
        {
            button.MessageShowEvent.InputText = text.Substring(0, newlineIndex);
        }
        else
        {
            button.MessageShowEvent.InputText = text;
        }
    }
}
