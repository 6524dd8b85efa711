/*
 * Finds the map cells where an object may be placed, working on a grid layer sized to the tilemap.
 * The tilemap, object manager, player and enemy list are static and shared by every instance, so
 * they must be set before any searcher is built; each instance keeps its own result in TargetArea.
 * A build first marks floor or reachable cells, then clears cells held by actors that may not be
 * overlapped, and finally turns the marked cells back into tilemap positions. Grid rows run
 * downward while tilemap y runs negative, so y is negated on the way in and again on the way out.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

using Game.Data;

public class MapSearcher
{
    /// <summary>
    /// Shared by all instances and set through the static setters below before a searcher is
    /// constructed.
    /// </summary>
    static AutoTilemap autoTilemap;
    static GameObjectManager objectManager;
    static Battler playCharacter;
    static List<Battler> enemys;

    public static AutoTilemap AutoTilemap { set { autoTilemap = value; } }
    public static GameObjectManager ObjectManager { set { objectManager = value; } }
    public static Battler PlayCharacter { set { playCharacter = value; } }
    public static List<Battler> Enemys { set { enemys = value; } }
    /// <summary>
    /// Result of the last build, as tilemap positions.
    /// </summary>
    List<Vector2Int> _targetArea;
    public List<Vector2Int> TargetArea { get { return _targetArea; } }

    /// <summary>
    /// Holds one value per cell at index x + Width * row, where row is the negated tilemap y. A
    /// value of 1 marks a candidate cell, and an excluded cell is set to 0.
    /// </summary>
    Layer2D _targetGrid;
    // MakeAroundArea の各マスに届いたときの残り歩数
    Layer2D _reachCount;

    /// <summary>
    /// Returns the tilemap's dead-end list, or null when no tilemap is set.
    /// </summary>
    public List<Vector2Int> GetDeadEnd()
    {
        if (autoTilemap)
        {
            return autoTilemap.DeadEnd;
        }
        return null;
    }

    /// <summary>
    /// The grid is sized to the tilemap only if a tilemap was already set when the searcher is
    /// constructed.
    /// </summary>
    public MapSearcher()
    {
        _targetArea = new List<Vector2Int>();
        _targetGrid = new Layer2D();
        if (autoTilemap)
        {
            _targetGrid.Create(autoTilemap.Width, autoTilemap.Height);
        }
    }

    public void MakeAreaRangeFront(Vector2Int startPosition, int minRange, int maxRange, Direct direct)
    {

    }

    public void MakeAreaRangeFrontRecursion(Vector2Int startPosition, Direct direct, int count)
    {

    }

    /// <summary>
    /// Starts from every floor cell. The cells within minRange steps of the actor, its own cell
    /// included, are passed to Exclude, and cells held by actors it may not overlap are cleared.
    /// With minRange 0, only the actor's own cell goes to Exclude.
    /// </summary>
    public void BuildPlaceableArea(Actor actor, int minRange)
    {
        _targetArea.Clear();
        _targetGrid.Clear();
        MakeBaseFloor();
        Vector2Int startPos = new Vector2Int(actor.GridPosition.x, -actor.GridPosition.y);
        Layer2D exclude = MakeAroundArea(startPos, minRange, true);
        _targetGrid.Exclude(exclude);

        ExcludeExistingActor(actor);
        _targetArea = ConvertGridToTargetArea(_targetGrid);

    }

    /// <summary>
    /// Same as above without the distance step: every floor cell not held by a blocking actor.
    /// </summary>
    public void BuildPlaceableArea(Actor actor)
    {
        _targetArea.Clear();
        _targetGrid.Clear();
        MakeBaseFloor();
        ExcludeExistingActor(actor);
        _targetArea = ConvertGridToTargetArea(_targetGrid);
    }


    /// <summary>
    /// Marks every non-wall cell with 1, turning each grid row back into a tilemap y by negation
    /// for the wall test.
    /// </summary>
    void MakeBaseFloor()
    {
        for (int x = 0; x < _targetGrid.Width; x++)
        {
            for (int y = 0; y < _targetGrid.Height; y++)
            {
                var pos = new Vector3Int(x, -y, 0);
                if (autoTilemap.CheckWall(pos) == false)
                {
                    _targetGrid.Values[x + _targetGrid.Width * y] = 1;
                }
            }
        }
    }

    /// <summary>
    /// Clears the cells of statues, boxes, stairs, switches, traps, enemies and the player unless
    /// placeActor may overlap them. Drop items are not among these. enemys is iterated without a
    /// null check, so it must be set.
    /// </summary>
    void ExcludeExistingActor(Actor placeActor)
    {
        foreach (var actor in objectManager.Statues)
        {
            ExcludeActorPosition(placeActor, actor);
        }
        foreach (var actor in objectManager.TreasureBoxes)
        {
            ExcludeActorPosition(placeActor, actor);
        }
        foreach (var actor in objectManager.Staircases)
        {
            ExcludeActorPosition(placeActor, actor);
        }
        foreach (var actor in objectManager.Switches)
        {
            ExcludeActorPosition(placeActor, actor);
        }
        foreach (var actor in objectManager.Traps)
        {
            ExcludeActorPosition(placeActor, actor);
        }
        foreach (var actor in enemys)
        {
            ExcludeActorPosition(placeActor, actor);
        }
        if (playCharacter)
        {
            ExcludeActorPosition(placeActor, playCharacter);
        }
    }

    /// <summary>
    /// Actors outside the grid are ignored. Here the actor being placed is asked whether it may
    /// overlap the existing one.
    /// </summary>
    void ExcludeActorPosition(Actor placeActor, Actor excludeActor)
    {
        var x = excludeActor.GridPosition.x;
        var y = -excludeActor.GridPosition.y;
        if (!_targetGrid.IsInBounds(x, y))
        {
            return;
        }
        if (placeActor.CanOverlapOrder(excludeActor))
        {
            return;
        }
        var index = x + _targetGrid.Width * y;
        _targetGrid.Values[index] = 0;
    }

    /// <summary>
    /// Walks column by column, so the list comes out ordered by x and then by row. Only cells
    /// holding exactly 1 are returned, with each row turned back into y, so row 2 becomes y = -2.
    /// </summary>
    static List<Vector2Int> ConvertGridToTargetArea(Layer2D layer2D)
    {
        List<Vector2Int> targetArea = new List<Vector2Int>();
        for (int x = 0; x < layer2D.Width; x++)
        {
            for (int y = 0; y < layer2D.Height; y++)
            {
                var index = x + layer2D.Width * y;
                if (layer2D.Values[index] == 1)
                {
                    targetArea.Add(new Vector2Int(x, -y));
                }
            }
        }
        return targetArea;
    }

    /// <summary>
    /// Builds a fresh layer of the cells within range steps of startPosition, given in grid
    /// coordinates, and resets _reachCount for the walk. With includeSelf, the walk starts at the
    /// centre with range + 1 steps, so range 2 reaches every cell up to two steps away, at most 13.
    /// Without it, the walk starts on the four neighbours with range steps each. The centre is then
    /// reached back from a neighbour whenever range is 2 or more, and is left out only for range 1.
    /// </summary>
    Layer2D MakeAroundArea(Vector2Int startPosition, int range, bool includeSelf)
    {
        Layer2D aroundArea = new Layer2D(autoTilemap.Width, autoTilemap.Height);
        _reachCount = new Layer2D(autoTilemap.Width, autoTilemap.Height);
        if (includeSelf)
        {
            MakeAroundArea(aroundArea, startPosition, range + 1);
        }
        else
        {
            if (range <= 0)
            {
                return aroundArea;
            }

            List<Direct> directList = new List<Direct>();
            directList.Add(Direct.Up);
            directList.Add(Direct.Down);
            directList.Add(Direct.Left);
            directList.Add(Direct.Right);

            foreach (Direct direct in directList)
            {
                var roundPositionOffset = Actor.GetDirection(direct);

                var roundPosition = new Vector2Int(
                startPosition.x + roundPositionOffset.x,
                startPosition.y + roundPositionOffset.y
                );
                MakeAroundArea(aroundArea, roundPosition, range);
            }
        }

        return aroundArea;
    }
    /// <summary>
    /// A depth-limited flood fill. Walls are not marked but are still walked through, so the area
    /// can reach past a thin wall. A cell is walked again when it is reached with more steps left.
    /// </summary>
    void MakeAroundArea(Layer2D aroundArea, Vector2Int checkPosition, int count)
    {
        if (count == 0)
        {
            return;
        }
        if (aroundArea.IsOutOfRange(checkPosition.x, checkPosition.y))
        {
            return;
        }

        int index = checkPosition.x + aroundArea.Width * checkPosition.y;
        if (_reachCount.Values[index] >= count)
        {
            return;
        }
        _reachCount.Values[index] = count;

        // The grid row is turned back into tilemap y for the wall test.
        var checkWallPosition = new Vector3Int(checkPosition.x, -checkPosition.y);
        if (autoTilemap.CheckWall(checkWallPosition) == false)
        {
            aroundArea.Values[index] = 1;
        }

        List<Direct> directList = new List<Direct>();
        directList.Add(Direct.Up);
        directList.Add(Direct.Down);
        directList.Add(Direct.Left);
        directList.Add(Direct.Right);

        foreach (Direct direct in directList)
        {
            var roundPositionOffset = Actor.GetDirection(direct);

            var roundPosition = new Vector2Int(
            checkPosition.x + roundPositionOffset.x,
            checkPosition.y + roundPositionOffset.y
            );
            // Each neighbour is tried with one step fewer; cells off the grid are stopped by the
            // range check above.
            MakeAroundArea(aroundArea, roundPosition, count - 1);
        }
    }

    /// <summary>
    /// Sets TargetArea to the cells within maxRange steps of start, a tilemap position, minus cells
    /// held by actors that do not let actorType overlap them. minRange matters only through the
    /// includeSelf choice: 0 includes the start cell, and any other value starts from the
    /// neighbours. The new layer replaces _targetGrid, so the exclusion that follows works on it.
    /// </summary>
    public void BulidPlaceableAroundArea(ActorType actorType, Vector2Int start, int minRange, int maxRange)
    {
        _targetArea.Clear();
        _targetGrid.Clear();

        _targetGrid = MakeAroundArea(new Vector2Int(start.x, -start.y), maxRange, minRange == 0);
        ExcludeExistingActor(actorType, start);
        _targetArea = ConvertGridToTargetArea(_targetGrid);
    }

    /// <summary>
    /// Checks the same kinds of actors as the other overload, testing each one against actorType.
    /// </summary>
    void ExcludeExistingActor(ActorType actorType, Vector2Int position)
    {
        int sortingOrder = Actor.GetDefaultSortingOrder(actorType);

        foreach (var actor in objectManager.Statues)
        {
            ExcludeActorPosition(actorType, actor);
        }
        foreach (var actor in objectManager.TreasureBoxes)
        {
            ExcludeActorPosition(actorType, actor);
        }
        foreach (var actor in objectManager.Staircases)
        {
            ExcludeActorPosition(actorType, actor);
        }
        foreach (var actor in objectManager.Switches)
        {
            ExcludeActorPosition(actorType, actor);
        }
        foreach (var actor in objectManager.Traps)
        {
            ExcludeActorPosition(actorType, actor);
        }
        foreach (var actor in enemys)
        {
            ExcludeActorPosition(actorType, actor);
        }

        if (playCharacter)
        {
            ExcludeActorPosition(actorType, playCharacter);
        }
    }

    /// <summary>
    /// Unlike the Actor overload, here the existing actor is asked whether a newcomer of otherType
    /// may overlap it.
    /// </summary>
    void ExcludeActorPosition(ActorType otherType, Actor self)
    {
        int x = self.GridPosition.x;
        int y = -self.GridPosition.y;
        if (!_targetGrid.IsInBounds(x, y))
        {
            return;
        }
        if (self.CanOverlapOrder(otherType))
        {
            return;
        }
        var index = x + _targetGrid.Width * y;
        _targetGrid.Values[index] = 0;
    }

    /// <summary>
    /// Builds the around area as BulidPlaceableAroundArea does. It then keeps only the cells that
    /// pass CheckPlacePass with the type's default sorting order, a test that also covers walls and
    /// drop items. Failing cells are removed from a copy so that the list being enumerated is not
    /// modified.
    /// </summary>
    public void MakeActorPlaceAreaAround(ActorType actorType, Vector2Int start, int minRange, int maxRange)
    {
        int sortingOrder = Actor.GetDefaultSortingOrder(actorType);

        Layer2D targetGrid = MakeAroundArea(new Vector2Int(start.x, -start.y), maxRange, minRange == 0);
        _targetArea = ConvertGridToTargetArea(targetGrid);

        List<Vector2Int> resize = new List<Vector2Int>(_targetArea);
        foreach (Vector2Int key in _targetArea)
        {
            if (CheckPlacePass((Vector3Int)key, sortingOrder) == false)
            {
                // Grid cells are distinct, so the first match is the only one.
                int del = resize.FindIndex(x => x == key);
                resize.RemoveAt(del);
            }
        }
        _targetArea = resize;
    }

    /// <summary>
    /// Passes the actor's grid position unchanged to MakeAreaAround as a tilemap position. It then
    /// filters with the actor's own CheckPlacePass, using 0 as the sorting order.
    /// </summary>
    public void MakeActorPlaceAreaAround(Actor actor, int minRange, int maxRange)
    {
        Vector2Int start = (Vector2Int)actor.GridPosition;
        _targetArea.Clear();
        MakeAreaAround(start, minRange, maxRange);

        List<Vector2Int> resize = new List<Vector2Int>(_targetArea);
        foreach (Vector2Int key in _targetArea)
        {
            if (actor.CheckPlacePass((Vector3Int)key, 0) == false)
            {
                int del = resize.FindIndex(x => x == key);
                resize.RemoveAt(del);
            }
        }
        _targetArea = resize;
    }

    /// <summary>
    /// Same as the Actor overload, but filters with the CheckPlacePass overload that takes no
    /// sorting order.
    /// </summary>
    public void MakePlaceAreaAround(Vector2Int start, int minRange, int maxRange)
    {
        _targetArea.Clear();
        MakeAreaAround(start, minRange, maxRange);

        List<Vector2Int> resize = new List<Vector2Int>(_targetArea);
        foreach (Vector2Int key in _targetArea)
        {
            if (CheckPlacePass((Vector3Int)key) == false)
            {
                int del = resize.FindIndex(x => x == key);
                resize.RemoveAt(del);
            }
        }
        _targetArea = resize;
    }
    /// <summary>
    /// Appends cells to _targetArea along four arms from startPosition, in tilemap coordinates.
    /// With minRange 0, the start cell is added if it is floor, and the arms begin one step out.
    /// Each arm begins minRange steps away and runs with 1 + maxRange - minRange steps. For
    /// minRange 1 and maxRange 3, the arm starts one step out and goes at most two steps further.
    /// This method only appends, so callers clear _targetArea first.
    /// </summary>
    public void MakeAreaAround(Vector2Int startPosition, int minRange, int maxRange, bool ignoreWall = false)
    {
        if (minRange == 0)
        {
            if (autoTilemap.CheckWall(startPosition) == false)
            {
                _targetArea.Add(startPosition);
            }
            minRange++;
        }
        if (maxRange == 0)
        {
            return;
        }

        int[] directions = new int[] { 2, 4, 6, 8 };

        foreach (int direct in directions)
        {
            var getDirecton = Actor.GetDirection((Direct)direct);

            getDirecton *= minRange;

            var nextPosition = new Vector2Int(
            startPosition.x + getDirecton.x,
            startPosition.y + getDirecton.y
            );

            MakeAreaAroundRecursion(nextPosition, (Direct)direct, 1 + (maxRange - minRange), ignoreWall);
        }

    }

    /// <summary>
    /// Adds checkPosition when it is floor, or ignoreWall is set, and it is not yet listed, then
    /// continues with one step fewer. A wall cell is skipped, but the walk still tries its
    /// neighbours. From each cell the walk continues in the same direction and in the two next to
    /// it in the ring {2, 4, 8, 6}, never the one two places away; for 4 that gives 4, 8 and 2.
    /// Cells reached by several paths are deduplicated by a linear scan of the list.
    /// </summary>
    void MakeAreaAroundRecursion(Vector2Int checkPosition, Direct direct, int count, bool ignoreWall)
    {
        if (autoTilemap.CheckMapOutSide(checkPosition))
        {
            return;
        }
        if (count <= 0)
        {
            return;
        }

        if (ignoreWall || (autoTilemap.CheckWall(checkPosition) == false))
        {
            bool hasData = false;
            foreach (Vector2Int data in _targetArea)
            {
                if ((Vector2)data == (Vector2)checkPosition)
                {
                    hasData = true;
                    break;
                }
            }

            if (!hasData)
            {
                _targetArea.Add(new Vector2Int(checkPosition.x, checkPosition.y));
            }
        }

        int[] directions = new int[] { 2, 4, 8, 6 };
        int index = Array.IndexOf(directions, (int)direct);
        foreach (int d in new int[] { directions[index], directions[(index + 1) % 4], directions[(index + 3) % 4] })
        {
            var getDirecton = Actor.GetDirection((Direct)d);

            var nextPosition = new Vector2Int(
            checkPosition.x + getDirecton.x,
            checkPosition.y + getDirecton.y
            );

            MakeAreaAroundRecursion(nextPosition, (Direct)d, count - 1, ignoreWall);
        }
    }

    /// <summary>
    /// A cell passes when it is not a wall and no statue, box, player, enemy, staircase, switch,
    /// trap or drop item reports a collision there for the given sorting order. The first collision
    /// found ends the check.
    /// </summary>
    bool CheckPlacePass(Vector3Int checkPosition, int sortingOrder)
    {
        if (autoTilemap.CheckWall(checkPosition))
        {
            return false;
        }
        foreach (var statue in objectManager.Statues)
        {
            if (statue.CheckCollision(checkPosition, sortingOrder))
            {
                return false;
            }
        }

        foreach (var treasureBox in objectManager.TreasureBoxes)
        {
            if (treasureBox.CheckCollision(checkPosition, sortingOrder))
            {
                return false;
            }
        }

        if (playCharacter)
        {
            if (playCharacter.CheckCollision(checkPosition, sortingOrder))
            {
                return false;
            }
        }

        foreach (var enemy in enemys)
        {
            if (enemy.CheckCollision(checkPosition, sortingOrder))
            {
                return false;
            }
        }

        foreach (var stairs in objectManager.Staircases)
        {
            if (stairs.CheckCollision(checkPosition, sortingOrder))
            {
                return false;
            }
        }

        foreach (var stSwitch in objectManager.Switches)
        {
            if (stSwitch.CheckCollision(checkPosition, sortingOrder))
            {
                return false;
            }
        }

        foreach (var trap in objectManager.Traps)
        {
            if (trap.CheckCollision(checkPosition, sortingOrder))
            {
                return false;
            }
        }
        foreach (var item in objectManager.DropItems)
        {
            if (item.CheckCollision(checkPosition, sortingOrder))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Runs the same checks as above, using each actor's collision test without a sorting order.
    /// </summary>
    bool CheckPlacePass(Vector3Int checkPosition)
    {
        if (autoTilemap.CheckWall(checkPosition))
        {
            return false;
        }
        foreach (var statue in objectManager.Statues)
        {
            if (statue.CheckCollision(checkPosition))
            {
                return false;
            }
        }

        foreach (var treasureBox in objectManager.TreasureBoxes)
        {
            if (treasureBox.CheckCollision(checkPosition))
            {
                return false;
            }
        }

        if (playCharacter)
        if (playCharacter.CheckCollision(checkPosition))
        {
            return false;
        }

        foreach (var enemy in enemys)
        {
            if (enemy.CheckCollision(checkPosition))
            {
                return false;
            }
        }

        foreach (var stairs in objectManager.Staircases)
        {
            if (stairs.CheckCollision(checkPosition))
            {
                return false;
            }
        }

        foreach (var stSwitch in objectManager.Switches)
        {
            if (stSwitch.CheckCollision(checkPosition))
            {
                return false;
            }
        }

        foreach (var trap in objectManager.Traps)
        {
            if (trap.CheckCollision(checkPosition))
            {
                return false;
            }
        }
        foreach (var item in objectManager.DropItems)
        {
            if (item.CheckCollision(checkPosition))
            {
                return false;
            }
        }
        return true;
    }
}
