// The Encyclopedia and Config panel prefabs of "SelectScene", built in code as the prefab files would hold them.
using System;
using System.Collections.Generic;
using Game.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the Encyclopedia and Config panel prefabs handed to SelectScene's manager. Each
    /// returns a root whose GameLoop component gets a tab changer that pairs the toggles from Tabs
    /// with content views built under the same root.
    /// </summary>
    public static class SelectPanels
    {
        /// <summary>
        /// The Encyclopedia panel prefab (UnityPlayer.CreatePrefab, built inside the current scene builder): root carries GameEncyclopedia.
        /// </summary>
        public static GameObject Encyclopedia()
        {
            // The root carries the RectTransform and GameEncyclopedia together. The component is
            // fetched next so its TabContentsChanger can be set at the end.
            GameObject panel = UnityPlayer.CreatePrefab("EncyclopediaPanel", typeof(RectTransform), typeof(GameEncyclopedia));
            GameEncyclopedia encyclopedia = panel.GetComponent<GameEncyclopedia>();
            // Loaded once and shared: every contents view below gets these same two data objects.
            ItemData itemData = Assets.Load<ItemData>("ItemData");
            EnemyData enemyData = Assets.Load<EnemyData>("EnemyData");
            // A single list-entry prefab is built before the loop, so every contents view
            // references the same ItemPrefab.
            GameObject itemPrefab = EncyclopediaItem();

            // Cancel on a tab leaves the encyclopedia.
            ToggleButtonGroup tabs = Tabs(panel.transform, encyclopedia, "EndScene", null, "ぶき", "アイテム", "てき");

            // One holder per TabContentsKind value. Enum.GetValues yields them in order of their
            // values.
            var contents = new List<GameEncyclopedia.ConfigTabContentsChanger.ContentHolder>();
            foreach (GameEncyclopedia.TabContentsKind kind in Enum.GetValues(typeof(GameEncyclopedia.TabContentsKind)))
            {
                // Named after the kind, so a kind X gives "XContents". The view sits directly
                // under the panel root.
                EncyclopediaContents view = Build.UI(kind + "Contents", panel.transform, typeof(EncyclopediaContents)).GetComponent<EncyclopediaContents>();
                // The hierarchy is ScrollView/Viewport/Content under the view. Content holds a
                // ToggleGroup, so at most one list entry is on at a time.
                ScrollRect scrollRect = Build.UI("ScrollView", view.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
                GameObject viewport = Build.UI("Viewport", scrollRect.transform);
                GameObject content = Build.UI("Content", viewport.transform, typeof(ToggleGroup));
                // The list fits in the view, so nothing needs scrolling.
                ((RectTransform)viewport.transform).sizeDelta = new Vector2(400f, 400f);
                // The ScrollRect only works with these two references; without them it has nothing
                // to move.
                scrollRect.viewport = (RectTransform)viewport.transform;
                scrollRect.content = (RectTransform)content.transform;
                // With allowSwitchOff, every entry in the list may be off at once.
                content.GetComponent<ToggleGroup>().allowSwitchOff = true;
                view.ItemData = itemData;
                view.EnemyData = enemyData;
                view.ItemPrefab = itemPrefab;
                view.ScrollViewContent = content;
                view.ScrollRect = scrollRect;
                // Buttons starts as an empty list rather than null.
                view.Buttons = new List<Selectable>();
                contents.Add(new GameEncyclopedia.ConfigTabContentsChanger.ContentHolder { View = view, Kind = kind });
            }
            // Ties the per-kind views to the tab bar built above.
            encyclopedia.TabContentsChanger = new GameEncyclopedia.ConfigTabContentsChanger
            {
                Contents = contents,
                ToggleButtonGroup = tabs,
                IsSelectChangeActive = true
            };
            return panel;
        }

        /// <summary>
        /// The Config panel prefab: root carries GameConfig.
        /// </summary>
        public static GameObject Config()
        {
            // Built the same way as Encyclopedia: the GameConfig root gets its changer at the end.
            GameObject panel = UnityPlayer.CreatePrefab("ConfigPanel", typeof(RectTransform), typeof(GameConfig));
            GameConfig config = panel.GetComponent<GameConfig>();

            // Cancel on a tab goes to the Back tab; Submit or Cancel there leaves the config.
            ToggleButtonGroup tabs = Tabs(panel.transform, config, "SelectTabContentsBack", "EndScene", "サウンド", "キーコンフィグ", "せつめい", "もどる");

            // The Sound view holds two rows, BGM then SE, each with ON and OFF toggles.
            SoundConfigContents sound = Build.UI("SoundContents", panel.transform, typeof(SoundConfigContents)).GetComponent<SoundConfigContents>();
            // Tabs creates the tabs in label order as children of the group, so child 0 is Tab1,
            // the Sound tab. Each sound row gets it as parentToggle.
            Toggle soundTab = tabs.transform.GetChild(0).GetComponent<Toggle>();
            List<Toggle> bgm = SoundButton(sound.transform, "BGM", SoundConfigButton.SoundMuteEventType.BGM, soundTab);
            List<Toggle> se = SoundButton(sound.transform, "SE", SoundConfigButton.SoundMuteEventType.SE, soundTab);
            // Explicit navigation on the 2x2 grid. For i = 0, BGM ON has no up, goes down to SE
            // ON, and left and right both go to BGM OFF. SE ON goes up to BGM ON and has no down.
            // Left and right therefore just flip between a row's two toggles.
            for (int i = 0; i < 2; i++)
            {
                Navigate(bgm[i], null, se[i], bgm[1 - i], bgm[1 - i]);
                Navigate(se[i], bgm[i], null, se[1 - i], se[1 - i]);
            }
            // Listed row by row: BGM ON, BGM OFF, SE ON, SE OFF. Selection starts on BGM ON.
            sound.Buttons = new List<Selectable> { bgm[0], bgm[1], se[0], se[1] };
            sound.FirstSelected = bgm[0];

            // Two pages, keyboard and gamepad, each built by KeyPage. BackButton and NextButton
            // are plain children of the view. WrapAround is false.
            KeyConfigContents keyConfig = Build.UI("KeyConfigContents", panel.transform, typeof(KeyConfigContents)).GetComponent<KeyConfigContents>();
            keyConfig.Buttons = new List<Selectable>();
            keyConfig.PageContentsChanger = new KeyConfigContents.KeyConfigPageContentsChanger
            {
                Contents = new List<KeyConfigContents.KeyConfigPageContentsChanger.ContentHolder>
                {
                    KeyPage(keyConfig.transform, KeyConfigContents.PageContentsKind.KeyBord, "キーボード", InputAnyButton.OverrideInputAction.BindingInputType.Keyboard),
                    KeyPage(keyConfig.transform, KeyConfigContents.PageContentsKind.GamePad, "ゲームパッド", InputAnyButton.OverrideInputAction.BindingInputType.Gamepad)
                },
                BackButton = Build.UI("BackButton", keyConfig.transform, typeof(Button)).GetComponent<Button>(),
                NextButton = Build.UI("NextButton", keyConfig.transform, typeof(Button)).GetComponent<Button>(),
                WrapAround = false
            };

            // A view holding one text line. Screen.Print shows its newline as " / ".
            Contents explanation = Build.UI("ExplanationContents", panel.transform, typeof(Contents)).GetComponent<Contents>();
            Build.Text("Text", explanation.transform, "やじるし: いどう / Enter: けってい / Esc: もどる\nキーコンフィグは ←→ でページをきりかえ");
            explanation.Buttons = new List<Selectable>();
            // The Back view has no controls. Its tab's Submit or Cancel reaches EndScene through
            // the EventTrigger that Tabs wires up.
            Contents back = Build.UI("BackContents", panel.transform, typeof(Contents)).GetComponent<Contents>();
            back.Buttons = new List<Selectable>();

            // Listed in the same order as the four tab labels, so Tab1 to Tab4 line up with Sound,
            // KeyConfig, Explanation and Back.
            config.TabContentsChanger = new GameConfig.ConfigTabContentsChanger
            {
                Contents = new List<GameConfig.ConfigTabContentsChanger.ContentHolder>
                {
                    new GameConfig.ConfigTabContentsChanger.ContentHolder { View = sound, Kind = GameConfig.TabContentsKind.Sound },
                    new GameConfig.ConfigTabContentsChanger.ContentHolder { View = keyConfig, Kind = GameConfig.TabContentsKind.KeyConfig },
                    new GameConfig.ConfigTabContentsChanger.ContentHolder { View = explanation, Kind = GameConfig.TabContentsKind.Explanation },
                    new GameConfig.ConfigTabContentsChanger.ContentHolder { View = back, Kind = GameConfig.TabContentsKind.Back }
                },
                ToggleButtonGroup = tabs,
                IsSelectChangeActive = true
            };
            return panel;
        }

        /// <summary>
        /// The tab bar: a ToggleGroup with one Toggle (and EventTrigger) a tab. Cancel on a tab calls cancelMethod of
        /// the panel; on the last tab, Submit and Cancel call lastMethod instead when it is given.
        /// </summary>
        static ToggleButtonGroup Tabs(Transform panel, GameLoop loop, string cancelMethod, string lastMethod, params string[] labels)
        {
            // The group carries both the ToggleGroup that makes the tabs exclusive and the
            // ToggleButtonGroup handed to the changer. allowSwitchOff lets no tab be on.
            GameObject group = Build.UI("Tabs", panel, typeof(ToggleGroup), typeof(ToggleButtonGroup));
            group.GetComponent<ToggleGroup>().allowSwitchOff = true;
            // Tabs are named Tab1 to TabN in label order, each with a "Label" text child.
            for (int i = 0; i < labels.Length; i++)
            {
                GameObject tab = Build.UI("Tab" + (i + 1), group.transform, typeof(Toggle), typeof(EventTrigger));
                Build.Text("Label", tab.transform, labels[i]);
                tab.GetComponent<Toggle>().group = group.GetComponent<ToggleGroup>();
                EventTrigger trigger = tab.GetComponent<EventTrigger>();
                // Config passes "EndScene" with four labels, so Tab4 sends both Submit and Cancel
                // to EndScene, while Tab1 to Tab3 send Cancel to SelectTabContentsBack.
                // Encyclopedia passes null, so all three of its tabs send Cancel to EndScene.
                if (lastMethod != null && i == labels.Length - 1)
                {
                    Entry(trigger, EventTriggerType.Submit, loop, lastMethod);
                    Entry(trigger, EventTriggerType.Cancel, loop, lastMethod);
                }
                else
                {
                    Entry(trigger, EventTriggerType.Cancel, loop, cancelMethod);
                }
            }
            // The caller wires this component into its changer.
            return group.GetComponent<ToggleButtonGroup>();
        }

        /// <summary>An EventTrigger entry calling a method of target, as wired in the inspector.</summary>
        static void Entry(EventTrigger trigger, EventTriggerType type, UnityEngine.Object target, string method)
        {
            // One entry per event type. The callback holds the target and method name, so the
            // method is found by name when the event fires.
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddPersistentListener(target, method);
            // Appended, so a trigger given two entries, as the Back tab is, keeps both.
            trigger.triggers.Add(entry);
        }

        /// <summary>The encyclopedia's list entry: undiscovered ones keep the "？？？" label.</summary>
        static GameObject EncyclopediaItem()
        {
            // Shared by every encyclopedia list. Its Toggle joins the Content's ToggleGroup
            // wherever entries are placed.
            GameObject item = UnityPlayer.CreatePrefab("Item", typeof(RectTransform), typeof(Toggle), typeof(EncyclopediaButton), typeof(EventTrigger));
            EncyclopediaButton button = item.GetComponent<EncyclopediaButton>();
            button.Icon = Build.Image("Icon", item.transform);
            button.Label = Build.Text("Label", item.transform, "？？？");
            // Move and PointerClick events on the entry reach EncyclopediaButton's MoveEvent and
            // PointerClickEvent.
            Entry(item.GetComponent<EventTrigger>(), EventTriggerType.Move, button, "MoveEvent");
            Entry(item.GetComponent<EventTrigger>(), EventTriggerType.PointerClick, button, "PointerClickEvent");
            return item;
        }

        /// <summary>A sound row: the ON/OFF toggles in a group, under the Sound tab (parentToggle); returns ON, OFF.</summary>
        static List<Toggle> SoundButton(Transform parent, string name, SoundConfigButton.SoundMuteEventType type, Toggle tab)
        {
            // The row is named "BGM" or "SE". Its own ToggleGroup keeps ON and OFF exclusive.
            GameObject row = Build.UI(name, parent, typeof(ToggleGroup), typeof(SoundConfigButton));
            Build.Text("Label", row.transform, name);
            SoundConfigButton button = row.GetComponent<SoundConfigButton>();
            button.MuteEventType = type;
            button.parentToggle = tab;
            var toggles = new List<Toggle>();
            // ON is created first, so index 0 is ON and index 1 is OFF. Config relies on this
            // order for navigation and Buttons.
            foreach (string label in new[] { "ON", "OFF" })
            {
                GameObject obj = Build.UI(label, row.transform, typeof(Toggle), typeof(EventTrigger));
                Build.Text("Label", obj.transform, label);
                Toggle toggle = obj.GetComponent<Toggle>();
                toggle.group = row.GetComponent<ToggleGroup>();
                toggles.Add(toggle);
            }
            // ON starts set, so a freshly built panel shows sound enabled.
            toggles[0].isOn = true;
            button.onToggle = toggles[0];
            button.offToggle = toggles[1];
            return toggles;
        }

        /// <summary>
        /// Explicit mode moves only to the given neighbours. A null neighbour means no move in that
        /// direction.
        /// </summary>
        static void Navigate(Selectable selectable, Selectable up, Selectable down, Selectable left, Selectable right)
        {
            selectable.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = up, selectOnDown = down, selectOnLeft = left, selectOnRight = right };
        }

        /// <summary>A key config page: an InputAnyButton for every rebindable Player action, on one device.</summary>
        static KeyConfigContents.KeyConfigPageContentsChanger.ContentHolder KeyPage(Transform parent, KeyConfigContents.PageContentsKind kind, string title,
            InputAnyButton.OverrideInputAction.BindingInputType device)
        {
            // Named after the kind, so each page sits under the KeyConfig view as "<kind>Page".
            Contents page = Build.UI(kind + "Page", parent, typeof(Contents)).GetComponent<Contents>();
            Build.Text("Title", page.transform, title);
            page.Buttons = new List<Selectable>();
            // Four Player actions, each given a row named after the action with a display label.
            // Buttons follow this order, so the first action, Pose, is FirstSelected.
            foreach (var (action, label) in new[] { ("Pose", "ポーズ"), ("SelectItem", "アイテムせんたく"), ("UseItem", "アイテムしよう"), ("WaitHold", "その場たいき") })
            {
                GameObject obj = Build.UI(action, page.transform, typeof(Toggle), typeof(EventTrigger), typeof(InputAnyButton));
                Build.Text("Name", obj.transform, label);
                // "Label" and "CheckPanel/ButtonLabel" are created with no text given.
                Build.Text("Label", obj.transform);
                Build.Text("ButtonLabel", Build.UI("CheckPanel", obj.transform).transform);
                // Each row overrides one binding: the named action in the "Player" map, on this
                // page's device.
                obj.GetComponent<InputAnyButton>().OverrideInputActions = new List<InputAnyButton.OverrideInputAction>
                {
                    new InputAnyButton.OverrideInputAction { inputActionMapName = "Player", inputActionName = action, bindingInputType = device }
                };
                page.Buttons.Add(obj.GetComponent<Toggle>());
            }
            page.FirstSelected = page.Buttons[0];
            // Pairs the page with its kind for the page changer.
            return new KeyConfigContents.KeyConfigPageContentsChanger.ContentHolder { View = page, Kind = kind };
        }
    }
}
