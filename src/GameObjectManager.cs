/*
 * Creates, tracks, places and destroys the dungeon's non-character objects: stairs, switches,
 * treasure boxes, traps, statues and drop items. Each kind has a prefab and a list, and Init must
 * run first so that the lists exist. Every creation path does the same steps: instantiate the
 * prefab under this object, set its parameters, call the actor's Init and add it to its list.
 * Placement goes through MapSearcher, which reads these same lists to keep occupied cells free.
 * AddActorSaveData writes all lists into a RestartData, and Restart rebuilds objects from one
 * using the id-taking Create methods instead of the random raffles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Game.Data;

public class GameObjectManager : MonoBehaviour
{
    /// <summary>
    /// Each prefab's root object must carry a component whose class name equals the matching
    /// GameObjectType name, because CreateClone looks the component up by that string.
    /// </summary>
    [SerializeField] GameObject _actorPrefab;
    public GameObject ActorPrefab { get { return _actorPrefab; } set { _actorPrefab = value; } }

    [SerializeField] GameObject _stairsPrefab;
    public GameObject StairsPrefab { set { _stairsPrefab = value; } }

    [SerializeField] GameObject _switchPrefab;
    public GameObject SwitchPrefab { set { _switchPrefab = value; } }

    [SerializeField] GameObject _TreasureBoxPrefab;
    public GameObject TreasureBoxPrefab { set { _TreasureBoxPrefab = value; } }

    [SerializeField] GameObject _trapPrefab;
    public GameObject TrapPrefab { set { _trapPrefab = value; } }

    [SerializeField] GameObject _statuePrefab;
    public GameObject StatuePrefab { set { _statuePrefab = value; } }

    [SerializeField] GameObject _dropItemPrefab;
    public GameObject DropItemPrefab { set { _dropItemPrefab = value; } }

    [SerializeField] StatueSpawner _statueSpawner;
    public StatueSpawner StatueSpawner { get { return _statueSpawner; } set { _statueSpawner = value; } }

    /// <summary>
    /// Must be set before a treasure box is made through Create, which reads the player's Unit
    /// luck.
    /// </summary>
    Player player;
    public Player Player { set { player = value; } }

    /// <summary>
    /// These lists stay null until Init runs. The getters return the list objects themselves, so
    /// MapSearcher and other callers see each addition and removal at once.
    /// </summary>
    List<Stairs> _staircases;
    public List<Stairs> Staircases { get { return _staircases; } }

    List<Switch> _switches;
    public List<Switch> Switches { get { return _switches; } }

    List<TreasureBox> _TreasureBoxes;
    public List<TreasureBox> TreasureBoxes { get { return _TreasureBoxes; } }

    List<Trap> _traps;
    public List<Trap> Traps { get { return _traps; } set { _traps = value; } }

    List<Statue> _statues;
    public List<Statue> Statues { get { return _statues; } set { _statues = value; } }

    List<DropItem> _dropItems;
    public List<DropItem> DropItems { get { return _dropItems; } set { _dropItems = value; } }


    /// <summary>
    /// Raffle tables. The item table and category ratio decide treasure box contents, and the trap
    /// table picks trap ids; only Create reads them.
    /// </summary>
    ItemTableParameter _itemTable;
    public ItemTableParameter ItemTalbe { set { _itemTable = value; } }

    ItemPopCategoryRatio _itemCategoryRate;
    public ItemPopCategoryRatio ItemCategoryRate { set { _itemCategoryRate = value; } }

    TrapTableParameter _trapTable;
    public TrapTableParameter TrapTable { set { _trapTable = value; } }

    ItemData itemData;
    public ItemData ItemData { set { itemData = value; } }


    void Start()
    {

    }
    void Update()
    {

    }

    /// <summary>
    /// Replaces every list with a new empty one but destroys nothing held in the old lists, so call
    /// AllClear first when objects already exist.
    /// </summary>
    public void Init()
    {
        _staircases = new List<Stairs>();
        _switches = new List<Switch>();
        _TreasureBoxes = new List<TreasureBox>();
        _traps = new List<Trap>();
        _statues = new List<Statue>();
        _dropItems = new List<DropItem>();
    }

    /// <summary>
    /// Instantiates one object of the given type and fills in randomly chosen contents. Stairs,
    /// Switch, TreasureBox, Trap and Statue have cases; drop items are made by CreateDropItem. The
    /// actor is added to its list before its Init runs, and it is not yet positioned on the map.
    /// </summary>
    public Actor Create(GameObjectType objectType)
    {
        Actor clone = null;
        switch (objectType)
        {
            case GameObjectType.Stairs:
                clone = CreateClone(_stairsPrefab, objectType.ToString());
                Staircases.Add((Stairs)clone);
                break;
            case GameObjectType.Switch:
                clone = (Switch)CreateClone(_switchPrefab, objectType.ToString());
                // A switch is wired to the first staircase only when one exists and its object has
                // not been destroyed, so stairs should be created before switches.
                if (Staircases.Count > 0 && Staircases[0])
                {
                    ((Switch)clone).Connect(Staircases[0]);
                }
                Switches.Add((Switch)clone);
                break;

            case GameObjectType.TreasureBox:
                clone = (TreasureBox)CreateClone(_TreasureBoxPrefab, objectType.ToString());
                // When the player has a unit with luck above zero, the luck-weighted raffle runs
                // first. If it yields null, or luck is zero or less, or there is no unit, the
                // plain raffle decides.
                ItemParameter itemParam = null;
                if (player.Unit)
                {
                    int luck = player.Unit.LucK;
                    if (luck > 0)
                    {
                        itemParam = _itemTable.RafflePopItem(_itemTable, _itemCategoryRate, luck);
                    }
                }
                if (itemParam == null)
                {
                    itemParam = _itemTable.RafflePopItem(_itemTable, _itemCategoryRate);
                }
                // The exact runtime type is compared, so only a WeaponItemParameter itself
                // produces a WeaponItem; every other parameter type becomes a UseItem.
                if (itemParam.GetType() == typeof(WeaponItemParameter))
                {
                    ((TreasureBox)clone).Item = new WeaponItem(itemParam.ID);
                }
                else
                {
                    ((TreasureBox)clone).Item = new UseItem(itemParam.ID);
                }
                _TreasureBoxes.Add((TreasureBox)clone);
                break;
            case GameObjectType.Trap:
                clone = (Trap)CreateClone(_trapPrefab, objectType.ToString());
                // RafflePopItem returns an index into popList, not an id, so the id is read from
                // the chosen entry.
                int popIndex = _trapTable.RafflePopItem<TrapPopParameter>(_trapTable.popList);
                int id = _trapTable.popList[popIndex].ID;
                ((Trap)clone).SetTrapParameter(id);
                _traps.Add((Trap)clone);
                break;
            case GameObjectType.Statue:
                clone = (Statue)CreateClone(_statuePrefab, objectType.ToString());
                int statueID = _statueSpawner.GetSelectedStatue();
                ((Statue)clone).SetParameter(statueID);
                _statues.Add((Statue)clone);
                break;
        }
        // Init runs only after the parameters are set and the actor is in its list.
        clone.Init();
        return clone;
    }

    /// <summary>
    /// Tries to put the item on a free cell near gridPosition, widening the search one step at a
    /// time: range 0 is the cell itself, and range 3 is every cell within three steps. The cast
    /// drops z. Each range that finds at least one cell creates and registers a new DropItem and
    /// asks it to place itself. The loop ends at the first placement that succeeds, or after range
    /// 3.
    /// </summary>
    public void PlaceDropItem(Vector3Int gridPosition, Item item)
    {
        MapSearcher searcher = new MapSearcher();
        Vector2Int placeIndex = (Vector2Int)gridPosition;
        for (int range = 0; range <= 3; range++)
        {
            searcher.BulidPlaceableAroundArea(ActorType.DropItem, placeIndex, 0, range);
            if (searcher.TargetArea.Count < 1)
            {
                continue;
            }
            if (CreateDropItem(item).RandomPlace(searcher.TargetArea, 0))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Same widening search as PlaceDropItem, but for a new staircase. The area is built with
    /// ActorType.DropItem, so drop item overlap rules decide which occupied cells are left out.
    /// </summary>
    public void PlaceStairs(Vector3Int gridPosition)
    {
        MapSearcher searcher = new MapSearcher();
        Vector2Int placeIndex = (Vector2Int)gridPosition;
        for (int range = 0; range <= 3; range++)
        {
            searcher.BulidPlaceableAroundArea(ActorType.DropItem, placeIndex, 0, range);
            if (searcher.TargetArea.Count < 1)
            {
                continue;
            }
            if (CreateStairs().RandomPlace(searcher.TargetArea, 0))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Unlike Create, this runs no raffle and assigns no Item. Restart uses it and then applies the
    /// saved box data.
    /// </summary>
    public TreasureBox CreateTreasureBox()
    {
        TreasureBox clone = (TreasureBox)CreateClone(_TreasureBoxPrefab, GameObjectType.TreasureBox.ToString());
        clone.Init();
        _TreasureBoxes.Add(clone);
        return clone;
    }

    /// <summary>
    /// Builds a statue with a known id instead of a raffled one; Restart uses it to rebuild saved
    /// statues.
    /// </summary>
    public Statue CreateStatue(int id)
    {
        Statue clone = (Statue)CreateClone(_statuePrefab, GameObjectType.Statue.ToString());
        clone.SetParameter(id);
        clone.Init();
        _statues.Add(clone);
        return clone;
    }

    /// <summary>
    /// Trap counterpart of CreateStatue: the given id is applied before Init.
    /// </summary>
    public Trap CreateTrap(int id)
    {
        Trap clone = (Trap)CreateClone(_trapPrefab, GameObjectType.Trap.ToString());
        clone.SetTrapParameter(id);
        clone.Init();
        _traps.Add(clone);
        return clone;
    }

    /// <summary>
    /// The item is assigned before Init. The object is registered but not positioned; callers such
    /// as PlaceDropItem position it.
    /// </summary>
    public DropItem CreateDropItem(Item item)
    {
        DropItem clone = (DropItem)CreateClone(_dropItemPrefab, GameObjectType.DropItem.ToString());
        clone.Item = item;
        clone.Init();
        DropItems.Add(clone);
        return clone;
    }

    public Stairs CreateStairs()
    {
        Stairs clone = (Stairs)CreateClone(_stairsPrefab, GameObjectType.Stairs.ToString());
        clone.Init();
        Staircases.Add(clone);
        return clone;
    }


    /// <summary>
    /// Instantiates the prefab as a child of this object and fetches the component by its type
    /// name; if no component has that name, the result is null.
    /// </summary>
    public Actor CreateClone(GameObject prefab, string componentName)
    {
        GameObject cloneObj = Instantiate(prefab, this.transform);
        return (Actor)cloneObj.GetComponent(componentName);
    }

    /// <summary>
    /// Returns true only when dead ends outnumber treasure boxes and statues together. For example,
    /// 5 dead ends with 3 boxes and 1 statue gives 5 - 4 = 1 and true, while 4 dead ends gives 0
    /// and false. Every box and statue counts, wherever it stands.
    /// </summary>
    public bool CheckDeadEnds()
    {
        MapSearcher searcher = new MapSearcher();
        List<Vector2Int> deadEnds = searcher.GetDeadEnd();

        int count = _TreasureBoxes.Count + _statues.Count;
        if ((deadEnds.Count - count) < 1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Creates one object and lets it place itself. Stairs, switches and traps go to any random
    /// cell. Treasure boxes and statues go only to a dead end, and are not created at all when
    /// CheckDeadEnds finds no spare one. DropItem has no case here and does nothing.
    /// </summary>
    public void Place(GameObjectType objectType)
    {
        switch (objectType)
        {
            case GameObjectType.Stairs:
                Create(objectType).RandomPlace();
                break;
            case GameObjectType.Switch:
                Create(objectType).RandomPlace();
                break;
            case GameObjectType.TreasureBox:
                if (CheckDeadEnds())
                {
                    Create(objectType).RandomPlaceDeadEnd();
                }
                break;
            case GameObjectType.Trap:
                Create(objectType).RandomPlace();
                break;
            case GameObjectType.Statue:
                if (CheckDeadEnds())
                {
                    Create(objectType).RandomPlaceDeadEnd();
                }
                break;
        }
    }

    /// <summary>
    /// Repeats Place count times; zero or a negative count does nothing. Boxes and statues silently
    /// stop appearing once dead ends run out.
    /// </summary>
    public void Place(GameObjectType objectType, int count)
    {
        for (int i = 0; i < count; i++)
        {
            Place(objectType);
        }
    }

    public void AllClear()
    {
        Clear(GameObjectType.Stairs);
        Clear(GameObjectType.Switch);
        Clear(GameObjectType.TreasureBox);
        Clear(GameObjectType.Trap);
        Clear(GameObjectType.Statue);
        Clear(GameObjectType.DropItem);
    }

    /// <summary>
    /// Destroys every object of one kind and empties its list.
    /// </summary>
    public void Clear(GameObjectType objectType)
    {
        switch (objectType)
        {
            case GameObjectType.Stairs:
                Clear<Stairs>(Staircases);
                break;
            case GameObjectType.Switch:
                Clear<Switch>(Switches);
                break;
            case GameObjectType.TreasureBox:
                Clear<TreasureBox>(TreasureBoxes);
                break;
            case GameObjectType.Trap:
                Clear<Trap>(Traps);
                break;
            case GameObjectType.Statue:
                Clear<Statue>(Statues);
                break;
            case GameObjectType.DropItem:
                Clear<DropItem>(DropItems);
                break;
        }
    }

    /// <summary>
    /// Destroys the actor's GameObject only if the reference is still alive; no list is updated.
    /// </summary>
    void Clear(Actor actor)
    {
        if (actor)
        {
            Destroy(actor.gameObject);
            actor = null;
        }
    }

    /// <summary>
    /// Unity carries out Destroy at the end of the current frame, so the objects may still exist
    /// briefly while the list is already empty.
    /// </summary>
    void Clear<T>(List<T> actors) where T : Actor
    {
        foreach (T actor in actors)
        {
            Destroy(actor.gameObject);
        }
        actors.Clear();
    }

    /// <summary>
    /// Removes and destroys one treasure box, trap, statue or drop item. Stairs and switches have
    /// no case here and are left untouched.
    /// </summary>
    public void RemoveAt(GameObjectType objectType, Actor actor)
    {
        switch (objectType)
        {
            case GameObjectType.TreasureBox:
                RemoveAt<TreasureBox>(TreasureBoxes, actor);
                break;
            case GameObjectType.Trap:
                RemoveAt<Trap>(Traps, actor);
                break;
            case GameObjectType.Statue:
                RemoveAt<Statue>(Statues, actor);
                break;
            case GameObjectType.DropItem:
                RemoveAt<DropItem>(DropItems, actor);
                break;
        }
    }

    /// <summary>
    /// The cast to T throws if the actor is of another type. An actor not in the list is neither
    /// destroyed nor removed.
    /// </summary>
    void RemoveAt<T>(List<T> actors, Actor actor) where T : Actor
    {
        int index = actors.IndexOf((T)actor);
        if (index == -1)
        {
            return;
        }
        Destroy(actor.gameObject);
        actors.RemoveAt(index);
    }


    /// <summary>
    /// Appends every tracked object to the save data in this order: stairs, switches, boxes, traps,
    /// statues, drop items.
    /// </summary>
    public void AddActorSaveData(RestartData restartData)
    {
        foreach (var stairs in _staircases)
        {
            restartData.AddActorSaveData(stairs);
        }
        foreach (var stSwitch in _switches)
        {
            restartData.AddActorSaveData(stSwitch);
        }
        foreach (var treasureBox in _TreasureBoxes)
        {
            restartData.AddActorSaveData(treasureBox);
        }
        foreach (var trap in _traps)
        {
            restartData.AddActorSaveData(trap);
        }
        foreach (var statue in _statues)
        {
            restartData.AddActorSaveData(statue);
        }
        foreach (var dropItem in _dropItems)
        {
            restartData.AddActorSaveData(dropItem);
        }
    }

    /// <summary>
    /// Rebuilds objects from save data on top of whatever the lists already hold, so Init or
    /// AllClear should run first. Stairs are rebuilt before the switch so the switch can be
    /// connected to them.
    /// </summary>
    public void Restart(RestartData restartData)
    {
        this.StatueSpawner.FloorsSinceLastCurseLifted = restartData.floorsSinceLastCurseLifted;

        if (restartData.stairs != null)
        {
            Stairs stairs = CreateStairs();
            stairs.Restart(restartData.stairs);
        }
        if (restartData.stSwitch != null)
        {
            // Create already connects the switch to the first staircase; the connection is made
            // again after the saved switch state is applied.
            Switch stSwitch = (Switch)Create(GameObjectType.Switch);
            stSwitch.Restart(restartData.stSwitch);
            if (Staircases.Count > 0 && Staircases[0])
            {
                stSwitch.Connect(Staircases[0]);
            }
        }
        foreach (var treasureBoxData in restartData.treasureBox)
        {
            TreasureBox treasureBox = CreateTreasureBox();
            treasureBox.Restart(treasureBoxData);
        }
        foreach (var statueData in restartData.statue)
        {
            Statue statue = CreateStatue(statueData.id);
            statue.Restart(statueData);
        }
        foreach (var trapData in restartData.trap)
        {
            Trap trap = CreateTrap(trapData.id);
            trap.Restart(trapData);
        }

        // A saved drop item becomes a WeaponItem when it has weapon data, otherwise a UseItem when
        // it has use-item data. With neither, a DropItem holding a null item is created.
        foreach (var itemData in restartData.item)
        {
            Item item = null;
            if (itemData.wepItem != null)
            {
                item = new WeaponItem(itemData.wepItem);
            }
            else if (itemData.useItem != null)
            {
                item = new UseItem(itemData.useItem);
            }
            DropItem dropItem = CreateDropItem(item);
            dropItem.Restart(itemData);
        }
    }

}
