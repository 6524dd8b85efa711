/*
 * Actor is a MonoBehaviour base for pieces on a tile grid. It tracks a current and a reserved grid
 * cell, slides the transform between cell centers each frame, and decides whether a cell can be
 * entered or occupied. A step begins in GridMove, which tests the neighbor cell with CheckMovePass
 * and then calls StartMove; Update calls Move, which advances the transform and, on landing,
 * commits NextGridPosition and chains any remaining steps. Blocking uses the wall tilemap and the
 * other actors, reached through static references shared by every Actor, so those references must
 * be assigned before movement or placement. Placement helpers pick free cells through
 * CheckPlacePass, and two coroutines animate turning and blinking.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game.Data;

public class Actor : MonoBehaviour
{
    /// <summary>
    /// Progress of a command. Inside this class only Move writes a value, EsecutionEnd, when a
    /// multi-step move finishes or its next step is blocked; other values arrive from outside
    /// through CommandState.
    /// </summary>
    public enum CommandStates
    {
        Accept = 0,
        EsecutionWait = 1,
        EsecutionStay = 2,
        Esecution = 3,
        EsecutionEnd = 4,
        Cancel = 5,
    }

    public static int DefaultSortingOrder = 1;

    /// <summary>
    /// Shared by every Actor and assigned only through the write-only static properties below. Move
    /// and SetGridPosition read autoTilemap without a null check, while the other three references
    /// are tested before use in the blocking checks.
    /// </summary>
    protected static AutoTilemap autoTilemap = null;
    protected static EnemyManager enemyManager = null;
    protected static Player player = null;
    protected static GameObjectManager objectManager = null;

    public static AutoTilemap AutoTilemap { set => autoTilemap = value; }
    public static Player Player { set => player = value; }
    public static EnemyManager EnemyManager { set => enemyManager = value; }
    public static GameObjectManager ObjectManager { set => objectManager = value; }

    public Rigidbody2D rb = null;
    Animator animator = null;
    /// <summary>
    /// Animator parameter hashes for "x" and "y". Awake fills them only when an Animator is
    /// present; otherwise they stay 0.
    /// </summary>
    int moveIdX = 0;
    int moveIdY = 0;
    public Animator Animator { get => animator; }

    protected SpriteRenderer spriteRenderer = null;

    public bool IsActive()
    {
        return this.gameObject.activeSelf;
    }
    /// <summary>
    /// Needs a SpriteRenderer on the object; Blink toggles this property.
    /// </summary>
    public bool IsVisible
    {
        get
        {
            return spriteRenderer.enabled;
        }
        set
        {
            spriteRenderer.enabled = value;
        }
    }


    CommandStates _commandState = CommandStates.Accept;
    public CommandStates CommandState
    {
        get
        {
            return _commandState;
        }
        set
        {
            _commandState = value;
        }
    }
    /// <summary>
    /// _gridPosition is the occupied cell and _nextGridPosition is the cell being moved to or
    /// reserved. They match while idle after SetGridPosition or after a step lands, and other
    /// actors' movement checks compare against _nextGridPosition.
    /// </summary>
    protected Vector3Int _gridPosition;
    protected Vector3Int _nextGridPosition;
    public Vector3Int GridPosition
    {
        get => _gridPosition;
        set => _gridPosition = value;
    }
    public Vector3Int NextGridPosition
    {
        get => _nextGridPosition;
        set => _nextGridPosition = value;
    }

    Direct _spriteDirect = Direct.Down;
    public Direct SpriteDirect
    {
        get
        {
            return _spriteDirect;
        }
        set
        {
            _spriteDirect = value;
            // Only the "x" parameter is looked up. When it exists, both x and y get the
            // direction's unit offset, e.g. Left gives (-1, 0). HasParameter walks the whole
            // parameter list on every assignment.
            if(animator != null && HasParameter(animator, moveIdX))
            {
                var v = (Vector2)GetDirection(_spriteDirect);
                animator.SetFloat(moveIdX, v.x);
                animator.SetFloat(moveIdY, v.y);
            }
        }
    }
    bool HasParameter(Animator anim, int paramNameHash)
    {
        foreach(var parameter in anim.parameters)
        {
            if(parameter.nameHash == paramNameHash) { return true; }
        }
        return false;
    }

    Direct _moveDirect = Direct.Down;
    public Direct MoveDirect { get => _moveDirect; }

    public const int DefalutMoveSpeed = 4;
    int _moveSpeed = DefalutMoveSpeed;
    public int MoveSpeed
    {
        get => _moveSpeed;
        set
        {
            // Clamped to 1..7 because StartMove uses it as an exponent: 1 gives 0.125 and 7 gives
            // 8 units per 60 Hz frame, before the 1.5 factor in Move.
            _moveSpeed = Mathf.Clamp(value, 1, 7);
        }
    }

    private float _distancePerFrame;
    protected int _gridMoveWaitFrame = 0;
    protected int _gridMoveCount = 0;
    protected bool _isMoving = false;
    public bool IsMoving
    {
        get => _isMoving;
    }
    /// <summary>
    /// True only when no step is in progress and no steps remain queued, i.e. the actor is fully
    /// idle.
    /// </summary>
    public bool IsGridMoving
    {
        get => !_isMoving && (_gridMoveCount == 0);
    }

    /// <summary>
    /// Both return -1 when the object has no SpriteRenderer, the same value GetDefaultSortingOrder
    /// returns for unlisted types.
    /// </summary>
    protected int SortingLayerID()
    {
        return spriteRenderer != null ? spriteRenderer.sortingLayerID : -1;
    }
    public int SortingOrder()
    {
        return spriteRenderer != null ? spriteRenderer.sortingOrder : -1;
    }

    /// <summary>
    /// Passable actors may share a cell with another passable actor of a different sorting order;
    /// see CanOverlapOrder.
    /// </summary>
    [SerializeField]
    protected bool _isPassable = false;
    public bool IsPassable { get => _isPassable; set => _isPassable = value; }

    /// <summary>
    /// When true, CheckMovePass accepts every target cell and skips map bounds, walls and other
    /// actors.
    /// </summary>
    [SerializeField]
    protected bool _hasThroughable = false;
    public bool HasThroughable { get => _hasThroughable; set => _hasThroughable = value; }


    /// <summary>
    /// Subclasses return true to skip the wall test in CheckMovePass; bounds and actor checks still
    /// apply.
    /// </summary>
    protected virtual bool CanWallThrough() { return false; }

    /// <summary>
    /// Resets motion and speed and activates the object. Queued steps in _gridMoveCount and the
    /// grid position are left unchanged.
    /// </summary>
    public virtual void Init()
    {
        _isMoving = false;
        _moveSpeed = Actor.DefalutMoveSpeed;

        gameObject.SetActive(true);
    }

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        // Kinematic, so physics forces and contacts don't move the body; position comes only from
        // the transform writes in Move and SetGridPosition.
        rb.bodyType = RigidbodyType2D.Kinematic;

        animator = GetComponent<Animator>();
        if (animator != null)
        {
            moveIdX = Animator.StringToHash("x");
            moveIdY = Animator.StringToHash("y");
        }

        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    void FixedUpdate()
    {
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        // Movement advances once per rendered frame. Subclasses that override Update must still
        // reach Move for steps to progress.
        Move();
    }

    void LateUpdate()
    {
    }

    /// <summary>
    /// Instantiates the prefab under parent and returns its Actor component, or null if the prefab
    /// carries none.
    /// </summary>
    public static Actor Create(GameObject prefab, GameObject parent)
    {
        var go = GameObject.Instantiate(prefab, parent.transform);
        return go.GetComponent<Actor>();
    }

    public bool GridMove(Direct direct)
    {
        return GridMove(direct, 1);
    }
    /// <summary>
    /// The vector overloads convert through GetDirection(Vector2), so any vector other than the
    /// eight unit offsets becomes Up.
    /// </summary>
    public bool GridMove(Vector2 direct)
    {
        return GridMove(GetDirection(direct));
    }
    public bool GridMove(Vector2 direct, int moveCount)
    {
        return GridMove(GetDirection(direct), moveCount);
    }
    /// <summary>
    /// Sets the move facing even when the step is refused. The target is the neighbor cell in that
    /// direction; on success StartMove queues moveCount steps, and the first begins at once.
    /// Returns false while a step is in progress or when the cell is blocked.
    /// </summary>
    public bool GridMove(Direct direct, int moveCount)
    {
        if (_isMoving) { return false; }

        _moveDirect = direct;
        Vector2 v = GetDirection(_moveDirect);
        Vector3Int pos = new Vector3Int(
            _gridPosition.x + (int)v.x,
            _gridPosition.y + (int)v.y,
            _gridPosition.z
            );
        if (!CheckMovePass(pos))
        {
            return false;
        }
        StartMove(moveCount);
        return true;
    }

    /// <summary>
    /// Like GridMove, but it only claims the neighbor cell in NextGridPosition without moving.
    /// Other actors test their moves against NextGridPosition, so the claimed cell blocks them
    /// until this actor moves or is repositioned.
    /// </summary>
    public bool ReserveMove(Direct direct)
    {
        if (_isMoving) { return false; }

        _moveDirect = direct;
        Vector2 v = GetDirection(direct);
        Vector3Int pos = new Vector3Int(
            _gridPosition.x + (int)v.x,
            _gridPosition.y + (int)v.y,
            _gridPosition.z
            );
        if (!CheckMovePass(pos))
        {
            return false;
        }
        NextGridPosition = pos;
        return true;
    }

    /// <summary>
    /// Recomputes the target from _moveDirect, so the direction must be set first. At the default
    /// speed 4, _distancePerFrame is 2^4/16 = 1. _gridMoveCount is overwritten rather than added
    /// to, and Move relies on this when it calls GridMove with the remaining count.
    /// </summary>
    public void StartMove(int moveCount = 1)
    {
        if (_isMoving) return;

        Vector2 v = GetDirection(_moveDirect);
        Vector3Int pos = new Vector3Int(
            _gridPosition.x + (int)v.x,
            _gridPosition.y + (int)v.y,
            _gridPosition.z
            );
        NextGridPosition = pos;
        _distancePerFrame = Mathf.Pow(2.0f, (float)_moveSpeed) / 16.0f;
        _isMoving = true;
        _gridMoveCount = moveCount;
        _gridMoveWaitFrame = 10;
    }

    /// <summary>
    /// Defaults come from the matching subclass constants, and PlayCharacter and Enemy share
    /// Battler's. Any other type gives -1 here and false in GetDefaultIsPassable.
    /// </summary>
    public static int GetDefaultSortingOrder(ActorType actorType)
    {
        switch (actorType)
        {
            case ActorType.PlayCharacter:
            case ActorType.Enemy:
                return Battler.DefaultSortingOrder;
            case ActorType.Stairs:
                return Stairs.DefaultSortingOrder;
            case ActorType.Switch:
                return Switch.DefaultSortingOrder;
            case ActorType.TreasureBox:
                return TreasureBox.DefaultSortingOrder;
            case ActorType.Statue:
                return Statue.DefaultSortingOrder;
            case ActorType.Trap:
                return Trap.DefaultSortingOrder;
            case ActorType.DropItem:
                return DropItem.DefaultSortingOrder;

        }
        return -1;
    }
    public static bool GetDefaultIsPassable(ActorType actorType)
    {
        switch (actorType)
        {
            case ActorType.PlayCharacter:
            case ActorType.Enemy:
                return Battler.DefaultIsPassable;
            case ActorType.Stairs:
                return Stairs.DefaultIsPassable;
            case ActorType.Switch:
                return Switch.DefaultIsPassable;
            case ActorType.TreasureBox:
                return TreasureBox.DefaultIsPassable;
            case ActorType.Statue:
                return Statue.DefaultIsPassable;
            case ActorType.Trap:
                return Trap.DefaultIsPassable;
            case ActorType.DropItem:
                return DropItem.DefaultIsPassable;
        }
        return false;
    }

    /// <summary>
    /// Maps a direction to a unit grid offset with y pointing up; any unlisted value leaves (0, 0).
    /// </summary>
    public static Vector2Int GetDirection(Direct direct)
    {
        Vector2Int v = new Vector2Int();
        switch (direct)
        {
            case Direct.LeftDown:
                v = new Vector2Int(-1, -1);
                break;
            case Direct.Down:
                v = new Vector2Int(0, -1);
                break;
            case Direct.RightDown:
                v = new Vector2Int(1, -1);
                break;
            case Direct.Left:
                v = new Vector2Int(-1, 0);
                break;
            case Direct.Right:
                v = new Vector2Int(1, 0);
                break;
            case Direct.LeftUp:
                v = new Vector2Int(-1, 1);
                break;
            case Direct.Up:
                v = new Vector2Int(0, 1);
                break;
            case Direct.RightUp:
                v = new Vector2Int(1, 1);
                break;
        }
        return v;
    }
    /// <summary>
    /// Inverts the mapping above by exact comparison. Any other vector, including (0, 0) or (0.7,
    /// 0.7), falls back to Up.
    /// </summary>
    public static Direct GetDirection(Vector2 direct)
    {
        Direct direction = Direct.Up;
        if (direct == new Vector2(-1, -1))
        {
            direction = Direct.LeftDown;
        }
        else if (direct == new Vector2(0, -1))
        {
            direction = Direct.Down;
        }
        else if (direct == new Vector2(1, -1))
        {
            direction = Direct.RightDown;
        }
        else if (direct == new Vector2(-1, 0))
        {
            direction = Direct.Left;
        }
        else if (direct == new Vector2(1, 0))
        {
            direction = Direct.Right;
        }
        else if (direct == new Vector2(-1, 1))
        {
            direction = Direct.LeftUp;
        }
        else if (direct == new Vector2(0, 1))
        {
            direction = Direct.Up;
        }
        else if (direct == new Vector2(1, 1))
        {
            direction = Direct.RightUp;
        }
        return direction;
    }

    /// <summary>
    /// Handles only the four orthogonal directions; a diagonal throws ArgumentOutOfRangeException.
    /// </summary>
    public static Direct GetDirectReverse(Direct direct)
    {
        Direct reverse;
        switch (direct)
        {
            case Direct.Up:
                reverse = Direct.Down;
                break;

            case Direct.Down:
                reverse = Direct.Up;
                break;

            case Direct.Right:
                reverse = Direct.Left;
                break;

            case Direct.Left:
                reverse = Direct.Right;
                break;

            default:
                throw new System.ArgumentOutOfRangeException(nameof(direct));
        }
        return reverse;
    }

    /// <summary>
    /// Example: GridMove(Right, 3) starts step 1 with a count of 3. Each landing decrements the
    /// count, and a later frame restarts with 2 and then 1. After the third landing the count is 0
    /// and the state becomes EsecutionEnd. If a chained step is blocked, the queue is cleared and
    /// the command also ends.
    /// </summary>
    public void Move()
    {
        // グリッド移動中で現在移動中でない場合
        if (!_isMoving && _gridMoveCount > 0)
        {
            if (!GridMove(_moveDirect, _gridMoveCount))
            {
                _gridMoveCount = 0;
                _commandState = CommandStates.EsecutionEnd;
            }
        }

        // 移動中
        if (_isMoving)
        {
            // Multiplied by deltaTime*60 so speed is measured per 60 Hz frame whatever the frame
            // rate; at speed 4 and 60 fps this gives 1 * 1 * 1.5 = 1.5 units a frame.
            float moveDistance = _distancePerFrame * Time.deltaTime * 60 * 1.5f;
            transform.position += (Vector3)(Vector2)GetDirection(_moveDirect) * moveDistance;

            // Distance is measured from the starting cell's center. The step lands once that
            // distance comes within one frame's movement of 16, and the transform then snaps to
            // the exact target center so rounding never builds up across steps.
            if (Vector3.Distance(autoTilemap.tilemaps[autoTilemap.groundTilemapIndex].GetCellCenterWorld(_gridPosition), transform.position) >= 16 - moveDistance)
            {
                _gridPosition = _nextGridPosition;
                transform.position = autoTilemap.tilemaps[autoTilemap.groundTilemapIndex].GetCellCenterWorld(_gridPosition);
                _isMoving = false;
                // The count drops here, and the next step starts on a later frame from the check
                // at the top of Move.
                _gridMoveCount--;
                if (_gridMoveCount == 0)
                {
                    _commandState = CommandStates.EsecutionEnd;
                }
            }
        }
    }

    /// <summary>
    /// Teleports without animation and sets both positions, so no old reservation remains. Requires
    /// AutoTilemap to be set.
    /// </summary>
    public void SetGridPosition(Vector3Int gp)
    {
        _gridPosition = gp;
        _nextGridPosition = gp;
        transform.position = autoTilemap.tilemaps[autoTilemap.groundTilemapIndex].GetCellCenterWorld(gp);
    }

    /// <summary>
    /// Restores the cell, facing and active state from saved data. The facing goes through
    /// SpriteDirect, so animator parameters are updated too.
    /// </summary>
    public virtual void Restart(ActorSaveData saveData)
    {
        SetGridPosition((Vector3Int)saveData.gridPosition);
        SpriteDirect = saveData.direct;
        gameObject.SetActive(saveData.isActive);
    }

    // 次に移動しようとしている位置に通行可能かチェック
    private bool CheckMovePass(Vector3Int nextpos)
    {
        // Checks run in this order: the through flag accepts everything, then bounds, then walls
        // including diagonal corners, then other actors' reserved cells. An actor blocks only when
        // its sorting order is at least this actor's, so actors with a lower order can be walked
        // over.
        if (HasThroughable)
        {
            return true;
        }
        //移動場所がマップ外ならfalseを返す
        if (CheckMapOutSide(nextpos))
        {
            return false;
        }

        //当たり判定のタイルマップをロードし,プレイヤーが移動しようとしている場所にそれがあるかチェック
        if (!CanWallThrough() && CheckWall(nextpos, GetDirection(_moveDirect)))
        {
            return false;
        }

        if (objectManager)
        {
            // 宝箱
            if (CheckMovedCollision(objectManager.TreasureBoxes, nextpos))
            {
                return false;
            }
            // 石像
            if (CheckMovedCollision(objectManager.Statues, nextpos))
            {
                return false;
            }
        }
        if (player && CheckMovedCollision(player.Unit, nextpos))
        {
            return false;
        }
        if (enemyManager && CheckMovedCollision(enemyManager.EnemyList, nextpos))
        {
            return false;
        }
        if (objectManager)
        {
            // 階段
            if (CheckMovedCollision(objectManager.Staircases, nextpos))
            {
                return false;
            }
            // 仕掛け
            if (CheckMovedCollision(objectManager.Switches, nextpos))
            {
                return false;
            }
            if (CheckMovedCollision(objectManager.Traps, nextpos))
            {
                return false;
            }
            if (CheckMovedCollision(objectManager.DropItems, nextpos))
            {
                return false;
            }
        }

        return true;
    }

    public void RandomPlace()
    {
        RandomPlace(0);
    }
    // 指定のエリアからランダム配置
    public bool RandomPlace(List<Vector2Int> area, int space = 0)
    {
        // With an empty area, or when every cell is blocked, nothing is placed and the piece keeps
        // its current cell.
        List<Vector2Int> cells = new List<Vector2Int>(area);
        // Working on a copy leaves the caller's list unchanged. idx starts at -1 so the first pass
        // removes nothing; after that each refused cell is dropped, so every cell is tried at most
        // once and the loop ends within area.Count tries.
        int idx = -1;
        do
        {
            if (idx >= 0) cells.RemoveAt(idx);
            if (cells.Count == 0) return false;
            idx = Random.Range(0, cells.Count);
        } while (!Place((Vector3Int)cells[idx], space));
        return true;
    }
    /// <summary>
    /// Builds a candidate area with MapSearcher for this actor and tries random cells from it. The
    /// bool result of the placement is dropped.
    /// </summary>
    public void RandomPlace(int space)
    {
        MapSearcher searcher = new MapSearcher();
        searcher.BuildPlaceableArea(this);
        RandomPlace(searcher.TargetArea, space);
    }
    // 行き止まりにランダム配置
    public void RandomPlaceDeadEnd()
    {
        // Dead-end cells are stored with positive y, while grid rows run downward as negative y
        // (see CheckMapOutSide), so y is negated before testing and placing.
        List<Vector2Int> validDeadEnd = new List<Vector2Int>();
        Vector3Int pos = new Vector3Int();
        // 無効な配置箇所を取り除く
        for (int i = 0; i < autoTilemap.DeadEnd.Count; i++)
        {
            pos.x = autoTilemap.DeadEnd[i].x;
            pos.y = -autoTilemap.DeadEnd[i].y;
            if (CheckPlacePass(pos))
            {
                validDeadEnd.Add(autoTilemap.DeadEnd[i]);
            }
        }

        // With no usable dead end, the actor stays where it is.
        if (validDeadEnd.Count() == 0)
        {
            return;
        }
        int idx = Random.Range(0, validDeadEnd.Count);
        pos.x = validDeadEnd[idx].x;
        pos.y = -validDeadEnd[idx].y;
        Place(pos);
        return;
    }
    /// <summary>
    /// Tests other actors' current cells through CheckCollision, not their reserved cells, and
    /// ignores facing.
    /// </summary>
    public bool Place(Vector3Int pos, int space = 0)
    {
        if (!CheckPlacePass(pos, space))
        {
            return false;
        }

        SetGridPosition(pos);
        return true;
    }
    /// <summary>
    /// space widens the test around the player and enemies to a square of side 2*space+1. Statues,
    /// boxes, stairs, switches, traps and drop items are tested at the exact cell only.
    /// </summary>
    public bool CheckPlacePass(Vector3Int pos, int space = 0)
    {
        if (CheckWall(pos))
        {
            return false;
        }
        if (player && CheckCollision(player.Unit, pos, space))
        {
            return false;
        }
        if (enemyManager && CheckCollision(enemyManager.EnemyList, pos, space))
        {
            return false;
        }

        if (objectManager)
        {
            if (CheckCollision(objectManager.Statues, pos))
            {
                return false;
            }
            if (CheckCollision(objectManager.TreasureBoxes, pos))
            {
                return false;
            }
            if (CheckCollision(objectManager.Staircases, pos))
            {
                return false;
            }
            if (CheckCollision(objectManager.Switches, pos))
            {
                return false;
            }
            if (CheckCollision(objectManager.Traps, pos))
            {
                return false;
            }
            if (CheckCollision(objectManager.DropItems, pos))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Skips a null actor and this actor itself, then hands off to the other actor's own check, so
    /// sorting order and passability decide whether they overlap.
    /// </summary>
    bool CheckCollision<T>(T actor, Vector3Int pos, int space = 0) where T : Actor
    {
        if ((actor != null) && (this != actor))
        {
            if (space > 0)
            {
                if (actor.CheckSpaceCollision(pos, space, this))
                {
                    return true;
                }
            }
            else
            {
                if (actor.CheckCollision(pos, this))
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Returns true at the first listed actor that blocks pos; this actor is skipped if it appears
    /// in the list.
    /// </summary>
    bool CheckCollision<T>(List<T> actors, Vector3Int pos, int space = 0) where T : Actor
    {
        foreach (var actor in actors)
        {
            Actor other = actor as Actor;
            if (this == other) { continue; }
            if (space > 0)
            {
                if (!other.CheckSpaceCollision(pos, space, this)) continue;
            }
            else
            {
                if (!other.CheckCollision(pos, this)) continue;
            }
            return true;
        }
        return false;
    }
    bool CheckMovedCollision<T>(List<T> actors, Vector3Int pos) where T : Actor
    {
        if (actors == null) { return false; }

        foreach (var a in actors)
        {
            Actor actor = a as Actor;
            if (CheckMovedCollision(actor, pos))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Passes this actor's sorting order, and the other actor blocks only if its own order is at
    /// least as high. Passability plays no part here, unlike placement.
    /// </summary>
    bool CheckMovedCollision<T>(T actor, Vector3Int pos) where T : Actor
    {
        if (actor == null) { return false; }
        if (this == actor) { return false; }
        if (actor.CheckMovedCollision(pos, SortingOrder()))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 指定のグリッド座標との衝突判定
    /// SortingOrderを考慮しない
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public bool CheckCollision(Vector3Int position)
    {
        if (GridPosition == position)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 指定のグリッド座標との衝突判定
    /// </summary>
    /// <param name="position">判定対象のグリッド座標</param>
    /// <param name="sortingOrder">判定対象のSortingOrder</param>
    /// <returns></returns>
    public bool CheckCollision(Vector3Int position, int sortingOrder)
    {
        // Equal orders block: two actors at order 1 collide on the same cell, while an actor at
        // order 0 does not block one at order 1.
        if (SortingOrder() >= sortingOrder)
        {
            if (CheckCollision(position)) { return true; }
        }
        return false;
    }
    /// <summary>
    /// Blocks on the same cell unless CanOverlapOrder lets the two actors share it.
    /// </summary>
    public bool CheckCollision(Vector3Int position, Actor actor)
    {
        if (!CanOverlapOrder(actor))
        {
            if (CheckCollision(position)) { return true; }
        }
        return false;
    }
    // 指定座標がスペース分を含めて自身と衝突しているかをチェック
    private bool CheckSpaceCollision(Vector3Int pos, int space)
    {
        Vector3Int center = GridPosition;
        // Square test around the current cell: with space 1 and center (5,-3), x 4..6 and y -4..-2
        // collide.
        if ((center.x - space <= pos.x && pos.x <= center.x + space) && (center.y + space >= pos.y && pos.y >= center.y - space))
        {
            return true;
        }
        return false;
    }
    private bool CheckSpaceCollision(Vector3Int pos, int space, Actor actor)
    {
        if (!CanOverlapOrder(actor))
        {
            if (CheckSpaceCollision(pos, space)) { return true; }
        }
        return false;
    }

    /// <summary>
    /// 移動予約位置との衝突判定
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    private bool CheckMovedCollision(Vector3Int position)
    {
        if (NextGridPosition == position)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 移動予約位置との衝突判定(SortOrderあり)
    /// </summary>
    /// <param name="position">判定対象のグリッド座標</param>
    /// <param name="sortingOrder">判定対象のSortingOrder</param>
    /// <returns></returns>
    public bool CheckMovedCollision(Vector3Int position, int sortingOrder)
    {
        // Only the reserved cell is compared. A stepping actor therefore blocks its destination,
        // and its origin is already free for others.
        return (SortingOrder() >= sortingOrder) && CheckMovedCollision(position);
    }

    public bool CanOverlapOrder(Actor other)
    {
        // SortingOrderが同じだったら重ならない
        if (this.SortingOrder() == other.SortingOrder()) { return false; }
        // Overlap needs different sorting orders and both actors passable; a passable actor at one
        // order and a non-passable one at another still block each other.
        if (!this.IsPassable || !other.IsPassable) { return false; }
        return true;
    }
    /// <summary>
    /// The same rule checked against a type's defaults, for use when no instance of that type
    /// exists yet.
    /// </summary>
    public bool CanOverlapOrder(ActorType otherType)
    {
        // SortingOrderが同じだったら重ならない
        if (this.SortingOrder() == Actor.GetDefaultSortingOrder(otherType)) { return false; }
        if (!this.IsPassable || !Actor.GetDefaultIsPassable(otherType)) { return false; }
        return true;
    }

    // 指定座標がマップの外のときはtrueを返す
    public bool CheckMapOutSide(Vector3Int pos)
    {
        // With no tilemap set, nothing counts as outside.
        if (!autoTilemap) { return false; }
        // The map covers x 0..Width-1 and y from 0 down to -(Height-1); with Width 10 and Height
        // 8, x = 10, y = 1 and y = -8 are all outside.
        if (0 > pos.x || pos.x >= autoTilemap.Width || 0 < pos.y || pos.y <= -autoTilemap.Height)
        {
            return true;
        }
        return false;
    }
    // 指定座標にパス判定壁オブジェクトがあるときtrueを返す
    public bool CheckWall(Vector3Int pos)
    {
        if (!autoTilemap) { return false; }

        // Any tile on the wall layer at that cell blocks, whichever tile it is.
        var wallTile = autoTilemap.tilemaps[autoTilemap.wallTilemapIndex].GetTile(pos);
        if (wallTile)
        {
            return true;
        }
        return false;
    }
    // 指定座標にパス判定壁オブジェクトがあるときtrueを返す
    public bool CheckWall(Vector3Int pos, Vector2 direction)
    {
        if (!autoTilemap) { return false; }
        if (CheckWall(pos)) { return true; }

        var tilemap = autoTilemap.tilemaps[autoTilemap.wallTilemapIndex];
        // 斜め方向
        if (direction.x != 0 && direction.y != 0)
        {
            // A diagonal step is refused if either orthogonal cell it cuts past is a wall. Going
            // from (2,-2) to (3,-3) tests (3,-2) and (2,-3), so actors cannot squeeze between
            // corners.
            if (tilemap.GetTile(new Vector3Int(pos.x, GridPosition.y, pos.z)))
            {
                return true;
            }
            if (tilemap.GetTile(new Vector3Int(GridPosition.x, pos.y, pos.z)))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// スプライトを回転
    /// </summary>
    /// <param name="count"></param>
    /// <param name="speed"></param>
    public void Rotation(float count, float speed)
    {
        // Faces Up at once; the coroutine then cycles the facing.
        SpriteDirect = Direct.Up;
        StartCoroutine(RotationCorutine(count, speed));
    }
    public IEnumerator RotationCorutine(float count, float speed)
    {
        // Animator playback is frozen so only the direction parameters change the pose; speed 1 is
        // restored once the turns finish.
        animator.speed = 0;
        var direct =
            (new Direct[] { Direct.Left, Direct.Up, Direct.Right, Direct.Down });

        // One turn is the four facings, each held for speed/4 real seconds, so count 2 with speed
        // 1 gives eight changes over 2 seconds. A fractional count such as 1.5 still runs two
        // turns because the loop continues while count is above 0. Turning ends facing Down.
        while (count > 0)
        {
            for (int i = 0; i < direct.Count(); i++)
            {
                SpriteDirect = direct[i];
                yield return new WaitForSecondsRealtime(speed / direct.Count());
            }
            count--;
        }
        animator.speed = 1;
        yield break;
    }

    public void Blink(int count, float speed)
    {
        StartCoroutine(BlinkCorutine(count, speed));
    }
    public IEnumerator BlinkCorutine(int count, float speed)
    {
        // Each cycle hides the sprite for half of speed and shows it for the other half, in real
        // time so a zero timescale doesn't halt it. After count cycles the sprite is visible;
        // count 0 changes nothing.
        for (int i = 0; i < count; i++)
        {
            IsVisible = false;
            yield return new WaitForSecondsRealtime(speed / 2);
            IsVisible = true;
            yield return new WaitForSecondsRealtime(speed / 2);
        }
    }
}
