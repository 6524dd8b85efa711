/*
 * Runs the shop screen. It loads the coin total and the stock list from the savedata file, shows
 * three offers on the buttons under shopItemGroup, and sells them through confirmation windows.
 * Buying is driven by EventTrigger callbacks attached in Init rather than by the coroutine. The
 * coroutine only fades in and unblocks input, and on End fades out and switches back to the Select
 * screen. Each purchase subtracts the price, marks the entry out of stock and writes both coins
 * and list back to the save. Cancel on an item button leads to End.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameShopping : GameLoop
{
    public enum Phase {
      Start,
      Main,
      End
    }
    /// <summary>
    /// MainCoroutine has no Main case; PhaseEndEvent is what moves this from Main to End.
    /// </summary>
    private Phase _phase;

    /// <summary>
    /// Can hold an unclamped value just after the TryRead in Init, until Init reassigns it through
    /// TotalCoins.
    /// </summary>
    private int totalCoins;
    public int TotalCoins { get { return totalCoins; } 
    set{
        // Keeps the total within 0 to 999 and shows it as three digits. Setting 1200 stores and
        // shows 999, setting 7 shows 007, and a result below zero stores 0.
        totalCoins = Mathf.Clamp (value, 0,999); 
        if (totalCoinsTmp){
            totalCoinsTmp.text = totalCoins.ToString("000");
        }
    }}

    [SerializeField] TMPro.TextMeshProUGUI totalCoinsTmp;
    public TMPro.TextMeshProUGUI TotalCoinsTmp { set{totalCoinsTmp = value; } }
    [SerializeField] GameObject shopItemGroup;
    public GameObject ShopItemGroup { set{shopItemGroup = value;} }

    [SerializeField] GameObject _messageWindow;
    public GameObject MessageWindow { set{ _messageWindow = value; } }

    List<ShopItemButton> shopItemButtons;

    List<ShopItem> _shopItems = null; 

    [SerializeField] ItemData itemData;
     public Game.Data.ItemData ItemData { set{itemData = value; } }

    [SerializeField] Sprite iconDummy;
    public Sprite IconDummy{ set{iconDummy = value;} }


    public override void Init()
    {
        if(EventSystem.current != null){
            EventSystem.current.enabled = true;
        }

        base.Init();

        PrefabSceneManager<SelectSceneManager.SelectScenesKind>.instance.BlockUI();

        //要素取得
        QuickSave quickSave = new QuickSave();
        // TryRead writes the field directly, bypassing the clamp and the text update. The
        // assignment through TotalCoins that follows applies both.
        if (!quickSave.TryRead<int>("savedata", "TotalCoins", out totalCoins)){
            TotalCoins = 0;
        }
        TotalCoins = totalCoins;

        shopItemButtons = new List<ShopItemButton>();   
        // GetComponentInChildren<Transform> returns shopItemGroup's own Transform, so this
        // enumerates its direct children. Each child needs an EventTrigger and a ShopItemButton,
        // and this order is the index UpdateShopItems uses.
        foreach(Transform tr in shopItemGroup.transform.GetComponentInChildren<Transform>()){
            EventTrigger eventTrigger = tr.GetComponent<EventTrigger>();
            EventTriggerUtility.Attach(eventTrigger, BuyItemEvent, EventTriggerType.PointerClick);   
            EventTriggerUtility.Attach(eventTrigger, BuyItemEvent, EventTriggerType.Submit);  
            EventTriggerUtility.Attach(eventTrigger, PhaseEndEvent, EventTriggerType.Cancel);   
            shopItemButtons.Add(tr.GetComponent<ShopItemButton>());
        }

        UpdateShopItems();

        // Needs at least one item button. The message window starts with the first button's text.
        EventSystem.current.SetSelectedGameObject(shopItemButtons[0].gameObject);

        _messageWindow.transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = shopItemButtons[0].GetComponent<ButtonEvent>().MessageShowEvent.InputText;
    }

    protected override IEnumerator MainCoroutine()
    {
        switch (this._phase)
            {
                case Phase.Start: 
                    yield return new WaitForSeconds(0.25f); 
                    // Unlike the select menu, the shop track is started every time this phase
                    // runs.
                    SoundManager.Instance.PlayBGM("ショップ");
                    yield return TransitionEffects.Instance.FadeInCoroutine(0.1f);
                    PrefabSceneManager<SelectSceneManager.SelectScenesKind>.instance.UnBlockUI();
                    _phase = Phase.Main; 
                    break;
                case Phase.End:
                    yield return new WaitForSeconds(0.1f);
                    yield return TransitionEffects.Instance.FadeOutCoroutine(0.15f, TransitionEffects.WhiteColor);
                    SoundManager.Instance.StopBGM();
                    // Input stays blocked from PhaseEndEvent until this switch, so nothing is
                    // bought during the fade-out.
                    PrefabSceneManager<SelectSceneManager.SelectScenesKind>.Instance.SelectScene(SelectSceneManager.SelectScenesKind.Select);
                    break;     
            }
            yield return null;
    }

    /// <summary>
    /// Loads the stock list, or creates and saves a default of three UseItem entries (IDs 25, 10
    /// and 15) when none is saved, then sets the first three buttons from it. The loop assumes at
    /// least three entries and three buttons. An in-stock entry passes its ItemTag and the matching
    /// icon, price and text. A sold entry clears the button's ItemTag and shows the dummy icon,
    /// which BuyItemEvent treats as unbuyable.
    /// </summary>
    public void UpdateShopItems(){
        QuickSave quickSave = new QuickSave();
        if(!quickSave.TryRead<List<ShopItem>>("savedata", "ShopItems", out _shopItems)){

            _shopItems = new List<ShopItem>();
            _shopItems.Add(new ShopItem(new Game.Data.ItemTag(ItemCategory.UseItem, 25)));
            _shopItems.Add(new ShopItem(new Game.Data.ItemTag(ItemCategory.UseItem, 10)));
            _shopItems.Add(new ShopItem(new Game.Data.ItemTag(ItemCategory.UseItem, 15)));
            quickSave.Write<List<ShopItem>>("savedata", "ShopItems", _shopItems);
        }
        
       
    
        for (int i = 0; i < 3; i++)
        {
            if (_shopItems[i].Stock){
                shopItemButtons[i].ItemTag = _shopItems[i].ItemTag;
                if (_shopItems[i].ItemTag.Category == ItemCategory.Weapon){
                    WeaponItemParameter weapon = itemData.GetWeaponItem(_shopItems[i].ItemTag.ID);
                    shopItemButtons[i].SetItemImage(weapon.Icon,weapon.Price.ToString(),weapon.Text);
                }else{
                    UseItemParameter useItem = itemData.GetUseItem(_shopItems[i].ItemTag.ID);
                     shopItemButtons[i].SetItemImage(useItem.Icon,useItem.Price.ToString(),useItem.Text);
                }
            }else{
                shopItemButtons[i].ItemTag = null;
                 shopItemButtons[i].SetItemImage(iconDummy,"","アイテムをえらんでください");
            }
           
        }
    }

    /// <summary>
    /// Called by a click or submit on an item button. It ignores buttons with no ItemTag or whose
    /// entry is out of stock, then compares coins with the price. With 20 coins and a price of 25
    /// it shows the not-enough alert; with 30 coins it opens the confirmation. The entry is found
    /// by comparing with == against the tag the button received from _shopItems in UpdateShopItems.
    /// </summary>
    public void BuyItemEvent(BaseEventData baseEventData){
        
        ShopItemButton shopItemButton = baseEventData.selectedObject.GetComponent<ShopItemButton>();

        if (shopItemButton.ItemTag == null || !_shopItems.Find(x => x.ItemTag == shopItemButton.ItemTag).Stock){//すでに購入済み
            return;
        }

        int price = 0;
        if (shopItemButton.ItemTag.Category == ItemCategory.Weapon){
            price = itemData.GetWeaponItem(shopItemButton.ItemTag.ID).Price;
        }else{
            price = itemData.GetUseItem(shopItemButton.ItemTag.ID).Price;
        }

        if (totalCoins < price){
            StartCoroutine(AlertNotEnoughCourtine());
            return;
        }
        //購入確認
        StartCoroutine(ConfirmBuyItemCoroutine(shopItemButton));
    }

    public IEnumerator AlertNotEnoughCourtine(){
        yield return  Singleton<WindowManager>.Instance.AlertCoroutine("\nおかねがたりません",false);//おかねがたりませんのウィンドウを表示する。
    }

    /// <summary>
    /// After the nested window coroutine finishes, confirm.Current holds its last yielded value and
    /// is cast to bool, so ConfirmCoroutine must end by yielding a bool. The price is looked up
    /// again rather than passed in, and a price of 25 puts 25 into the question text.
    /// </summary>
    public IEnumerator ConfirmBuyItemCoroutine(ShopItemButton shopItemButton){//購入確認。
        int price = 0;
        if (shopItemButton.ItemTag.Category == ItemCategory.Weapon){
            price = itemData.GetWeaponItem(shopItemButton.ItemTag.ID).Price;
        }else{
            price = itemData.GetUseItem(shopItemButton.ItemTag.ID).Price;
        }

        string text = "\n" + price.ToString() + "Gになります\n\nこうにゅうしますか?";
        IEnumerator confirm = Singleton<WindowManager>.Instance.ConfirmCoroutine(text, "はい", " いいえ");
        yield return confirm;

        if ((bool)confirm.Current){
            BuyAction(shopItemButton);   
        }
        yield return null;
    }

    /// <summary>
    /// Does not re-check coins or stock itself and relies on BuyItemEvent having done so. The
    /// button keeps its ItemTag, so a second click is rejected by the Stock check rather than the
    /// null check. Coins and the stock list are both saved right after the change.
    /// </summary>
    public void BuyAction(ShopItemButton shopItemButton){
        int price = 0;
        if (shopItemButton.ItemTag.Category == ItemCategory.Weapon){
            price = itemData.GetWeaponItem(shopItemButton.ItemTag.ID).Price;
        }else{
            price = itemData.GetUseItem(shopItemButton.ItemTag.ID).Price;
        }

        SoundManager.Instance.PlaySE("アイテム獲得1");
        //購入処理
        TotalCoins -= price;
        //アイテムのストックを消す
        shopItemButton.SetItemImage(iconDummy,"","アイテムをえらんでください");//アイテムを見えなくする。
        _shopItems.Find(x => x.ItemTag == shopItemButton.ItemTag).Stock = false;
        
        QuickSave quickSave = new QuickSave();
        quickSave.Write<int>("savedata", "TotalCoins",TotalCoins);
        quickSave.Write<List<ShopItem>>("savedata", "ShopItems", _shopItems);

    }

    /// <summary>
    /// Plays the sound on every cancel but only moves Main to End. A cancel during the fade-in, or
    /// while already leaving, has no other effect.
    /// </summary>
    public void PhaseEndEvent(BaseEventData baseEventData){
        
        SoundManager.Instance.PlaySE("セレクト1");
        if (_phase == Phase.Main){
            _phase = Phase.End;
            PrefabSceneManager<SelectSceneManager.SelectScenesKind>.instance.BlockUI();
        }
    }
}
