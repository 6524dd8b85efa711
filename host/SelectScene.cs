// The scene "SelectScene", built in code as the scene file would hold it: the SelectSceneManager with
// its four panel prefabs (Select, Shop, Encyclopedia, Config) and the WindowManager for the shop's dialogs.
using System.Collections.Generic;
using Game.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Kind = SelectSceneManager.SelectScenesKind;

namespace Host
{
    /// <summary>
    /// Builds SelectScene's objects: scene basics, the panels' canvas, the WindowManager and a
    /// SelectSceneManager holding four panel prefabs.
    /// </summary>
    public static class SelectScene
    {
        public static void Build()
        {
            // Must run first, as every scene builder here starts with it.
            Common.SceneBasics();

            // The panels' canvas; the CanvasGroup blocks them while they fade.
            GameObject canvas = Host.Build.UI("Canvas", null, typeof(Canvas), typeof(CanvasGroup));
            // The shop's dialogs use the WindowManager.
            Common.WindowManager();

            // The manager sits on a plain root object. The Canvas and CanvasGroup it gets are
            // those on "Canvas" above.
            SelectSceneManager manager = Host.Build.Obj("SelectSceneManager", null).AddComponent<SelectSceneManager>();
            manager.Canvas = canvas.GetComponent<Canvas>();
            manager.CanvasGroup = canvas.GetComponent<CanvasGroup>();
            // Four holders in the order Select, Shop, Encyclopedpedia, Config. Each prefab is
            // built now, inside the scene builder.
            manager.PrefabSceneChanger = new PrefabSceneManager<Kind>.PrefabSelectSceneManager
            {
                Scenes = new List<PrefabSceneChanger<Kind>.PrefabSceneHolder>
                {
                    Holder(SelectPanel(), Kind.Select),
                    Holder(ShopPanel(), Kind.Shop),
                    Holder(SelectPanels.Encyclopedia(), Kind.Encyclopedpedia),
                    Holder(SelectPanels.Config(), Kind.Config),
                }
            };
        }

        static PrefabSceneChanger<Kind>.PrefabSceneHolder Holder(GameObject prefab, Kind kind)
        {
            return new PrefabSceneChanger<Kind>.PrefabSceneHolder { Prefab = prefab, Kind = kind };
        }

        /// <summary>A selectable button (with a child "Text" unless label is null), showing its help text in messagePanel when selected.</summary>
        static GameObject HelpButton(string name, Transform parent, string label, GameObject messagePanel, string help)
        {
            // Both Button and EventTrigger are on the object before ButtonEvent is added.
            GameObject button = Host.Build.UI(name, parent, typeof(Button), typeof(EventTrigger));
            // The shop's item buttons pass null, since they show an icon and a price instead of a
            // text.
            if (label != null) Host.Build.Text("Text", button.transform, label);
            ButtonEvent buttonEvent = button.AddComponent<ButtonEvent>();
            buttonEvent.IsMessageShowable = true;
            // When the button is selected, the help text is shown in messagePanel.
            buttonEvent.MessageShowEvent = new MessageShowEvent { MessagePanel = messagePanel, DefalutText = help };
            return button;
        }

        /// <summary>GameSelect: "MenuPanel" with SelectButton1..4 in order, and "MassagePanel/Text".</summary>
        static GameObject SelectPanel()
        {
            // The GameSelect root holds a MenuPanel with the four buttons and a MassagePanel whose
            // "Text" the help goes into.
            GameObject panel = UnityPlayer.CreatePrefab("GameSelect", typeof(RectTransform), typeof(GameSelect));
            GameObject menu = Host.Build.UI("MenuPanel", panel.transform);
            GameObject message = Host.Build.UI("MassagePanel", panel.transform);
            Host.Build.Text("Text", message.transform);
            // Buttons 1 to 4 are created in this order under MenuPanel.
            HelpButton("SelectButton1", menu.transform, "はじめから", message, "あたらしく\n\nぼうけんを はじめます");
            HelpButton("SelectButton2", menu.transform, "ショップ", message, "ためたおかねで\n\nアイテムを かいます");
            HelpButton("SelectButton3", menu.transform, "ずかん", message, "みつけた アイテムや\n\nモンスターを みます");
            HelpButton("SelectButton4", menu.transform, "せってい", message, "サウンドや キーの\n\nせっていを します");
            return panel;
        }

        /// <summary>GameShopping: the coins text, three item buttons side by side, the message window.</summary>
        static GameObject ShopPanel()
        {
            // The coins text, message window and item group are all set on GameShopping below.
            GameObject panel = UnityPlayer.CreatePrefab("GameShopping", typeof(RectTransform), typeof(GameShopping));
            GameShopping shop = panel.GetComponent<GameShopping>();
            shop.TotalCoinsTmp = Host.Build.Text("TotalCoins", panel.transform);
            GameObject message = Host.Build.UI("MessageWindow", panel.transform);
            Host.Build.Text("Text", message.transform);
            GameObject group = Host.Build.UI("ShopItemGroup", panel.transform);
            for (int i = 0; i < 3; i++)
            {
                // Empty help text.
                GameObject button = HelpButton("ShopItem" + (i + 1), group.transform, null, message, "");
                // Spaced 80 apart around the group: i = 0, 1, 2 give x = -80, 0, 80.
                button.transform.localPosition = new Vector3(-80 + 80 * i, 0, 0);
                ShopItemButton item = button.AddComponent<ShopItemButton>();
                item.Icon = Host.Build.Image("Icon", button.transform);
                item.Price = Host.Build.Text("Price", button.transform);
            }
            shop.ShopItemGroup = group;
            shop.MessageWindow = message;
            shop.ItemData = Assets.Load<ItemData>("ItemData");
            // A sprite named "IconDummy", set on the shop beside ItemData.
            shop.IconDummy = new Sprite("IconDummy");
            return panel;
        }
    }
}
