/*
 * Builds the list of toggle buttons for one encyclopedia tab from weapon, use-item or enemy data.
 * SetContentsItem groups entries by display name into ID lists, loads discovery flags through a
 * new PlayRecord, and calls AddItem once per name; a name counts as discovered when any of its IDs
 * is. AddItem instantiates the prefab under the scroll content, joins the content's ToggleGroup,
 * fills icon and label only for discovered entries, and appends the toggle to Buttons. After the
 * list is built, the first button gets explicit navigation down to the second and becomes
 * FirstSelected, which SelectFirst later scrolls into view.
 */
using System.Collections.Generic;
using Game.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EncyclopediaContents : Contents
{
    [SerializeField]
    private ItemData itemData;
    [SerializeField]
    private EnemyData enemyData;

    [SerializeField]
    private GameObject itemPrefab;

    private PlayRecord playRecord;

    [SerializeField]
    private GameObject scrollViewContent;
    [SerializeField]
    private ScrollRect scrollRect;

    public ItemData ItemData { set { itemData = value; } }
    public EnemyData EnemyData { set { enemyData = value; } }
    public GameObject ItemPrefab { get { return itemPrefab; } set { itemPrefab = value; } }
    public GameObject ScrollViewContent { set { scrollViewContent = value; } }
    public ScrollRect ScrollRect { set { scrollRect = value; } }

    /// <summary>
    /// 内容初期化
    /// </summary>
    /// <param name="kind"></param>
    public void SetContentsItem(GameEncyclopedia.TabContentsKind kind)
    {
        // Keys are display names and each value lists every ID sharing that name in data order, so
        // two entries named alike with IDs 3 and 7 become one key with [3, 7] and produce a single
        // button.
        Dictionary<string, List<int>> items = new Dictionary<string, List<int>>();

        switch (kind)
        {
            case GameEncyclopedia.TabContentsKind.Weapon:
                foreach (WeaponItemParameter item in itemData.WeaponItems)
                {
                    if (items.ContainsKey(item.Name))
                    {
                        items[item.Name].Add(item.ID);
                    }
                    else
                    {
                        items.Add(item.Name, new List<int> { item.ID });
                    }
                }
                break;
            case GameEncyclopedia.TabContentsKind.Item:
                foreach (UseItemParameter item in itemData.UseItems)
                {
                    if (items.ContainsKey(item.Name))
                    {
                        items[item.Name].Add(item.ID);
                    }
                    else
                    {
                        items.Add(item.Name, new List<int> { item.ID });
                    }
                }
                break;
            case GameEncyclopedia.TabContentsKind.Enemy:
                foreach (EnemyParameter item in enemyData.List)
                {
                    if (items.ContainsKey(item.Name))
                    {
                        items[item.Name].Add(item.ID);
                    }
                    else
                    {
                        items.Add(item.Name, new List<int> { item.ID });
                    }
                }
                break;
        }

        // A new PlayRecord is made on every call, and LoadDiscoverd fills the discovery tables
        // read in the loop below, so it has to come before that loop.
        playRecord = new PlayRecord(itemData, enemyData);
        playRecord.LoadDiscoverd();

        foreach (var item in items)
        {
            bool isDiscovered = false;
            // Stops at the first discovered ID, so for [3, 7] with only 7 discovered the whole
            // name still counts as discovered.
            foreach(int id in item.Value)
            {
                if(kind == GameEncyclopedia.TabContentsKind.Weapon)
                {
                    if(playRecord.DiscoveredWeapon[id])
                    {
                        isDiscovered = true;
                        break;
                    }
                }
                else if(kind == GameEncyclopedia.TabContentsKind.Item)
                {
                    if (playRecord.DiscoveredItem[id])
                    {
                        isDiscovered = true;
                        break;
                    }
                }
                else if (kind == GameEncyclopedia.TabContentsKind.Enemy)
                {
                    if (playRecord.DiscoveredEnemy[id])
                    {
                        isDiscovered = true;
                        break;
                    }
                }
            }

            AddItem(kind, item, isDiscovered);
        }

        // ボタン遷移の整形
        Navigation navigation = Buttons[0].navigation;
        // Navigation is a struct, so the copy is changed and then written back to the button;
        // Buttons needs at least two entries here, since index 1 is read.
        navigation.mode = Navigation.Mode.Explicit;
        navigation.selectOnDown = Buttons[1];
        Buttons[0].navigation = navigation;
        FirstSelected = Buttons[0];
    }

    /// <summary>
    /// アイテムを追加する
    /// </summary>
    /// <returns></returns>
    public GameObject AddItem(GameEncyclopedia.TabContentsKind kind, KeyValuePair<string, List<int>> item, bool isDiscovered)
    {
        // The first ID of the name group names the instance and is the ID used for icon and label
        // lookup; for ID 3 a clone name ending in "(Clone)" ends in "3" instead.
        int id = item.Value[0];
        GameObject instance = Instantiate(itemPrefab, scrollViewContent.transform);
        instance.name = instance.name.Replace("(Clone)", id.ToString());

        Toggle toggle = instance.GetComponent<Toggle>();
        // Every entry joins the content's ToggleGroup, so at most one entry is on at a time.
        toggle.group = scrollViewContent.GetComponent<ToggleGroup>();

        EncyclopediaButton button = instance.GetComponent<EncyclopediaButton>();
        button.ScrollRect = scrollRect;

        // 発見されていないアイテムの場合表示しない
        if (isDiscovered)
        {
            // Undiscovered entries skip this block and keep the prefab's own icon and label, yet
            // are still added and selectable.
            switch (kind)
            {
                case GameEncyclopedia.TabContentsKind.Weapon:
                    WeaponItemParameter weapon = itemData.GetWeaponItem(id);
                    button.Icon.sprite = weapon.Icon;
                    button.Label.text = weapon.Name;
                    break;

                case GameEncyclopedia.TabContentsKind.Item:
                    UseItemParameter useItem = itemData.GetUseItem(id);
                    button.Icon.sprite = useItem.Icon;
                    button.Label.text = useItem.Name;
                    break;
                case GameEncyclopedia.TabContentsKind.Enemy:
                    EnemyParameter enemy = enemyData[id];
                    button.Icon.sprite = enemy.Icon;
                    button.Label.text = enemy.Name;
                    break;
            }
        }

        // Appended whether discovered or not, so Buttons follows creation order and index 0 is the
        // first created entry.
        Buttons.Add(toggle);

        return instance;
    }

    /// <summary>
    /// 最初の選択状態に戻る
    /// </summary>
    public override void SelectFirst()
    {
        base.SelectFirst();
        // After the base restores the first selection, the scroll view moves so that cell is
        // visible.
        ScrollRectUtility.ScrollToCell(scrollRect, FirstSelected.gameObject);
    }

    public override void SetActive(bool isActive)
    {
        base.SetActive(isActive);

        // Runs on both showing and hiding; 1 is the top of the vertical range, so the list always
        // starts scrolled to the top.
        scrollRect.verticalNormalizedPosition = 1f;
    }
}
