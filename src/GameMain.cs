/*
 * Runs a dungeon run in a Unity scene. Init copies data assets and scene managers into static
 * slots, then builds a new floor or restores one from a saved RestartData snapshot. MainCoroutine
 * drives a phase machine: StartPhase opens input, the separately running MainPhase turns a
 * committed command into a phase and battle step, BattlePhase resolves the player's action,
 * counters, movement and the remaining enemy actions, and EndPhase saves the turn. Actions flow
 * through StartAction, InvokeAction, ApplyDamage and InvokeUseEffect, then StateBasedAction and
 * DeathAction settle deaths, rewards and drops. FloorEndPhase chooses between a continue, the next
 * floor and the game end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Data;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// Overrides GameLoop's Init and MainCoroutine. Every phase method below reads and writes the
/// shared _gamePhase and _battleStep fields, so together they form one state machine rather than a
/// set of independent helpers.
/// </summary>
public class GameMain : GameLoop
{
    // カメラマネージャ
    [SerializeField] private CameraManager cameraManager;
    public CameraManager CameraManager
    {
        get { return cameraManager; }
        set { cameraManager = value; }
    }

    // グリッド
    private GameObject gridObj;
    private AutoTilemap autoTilemap;
    
    // クリアフラグ
    private bool _isGameClear;
    
    // 現在の階層数
    private int _floorNum;
    /// <summary>
    /// Setting FloorNum also refreshes the stairs text on the status panel with two-digit padding,
    /// so 7 shows as 07 and 51 as 51. Before Init has found the panel, only the field changes.
    /// </summary>
    public int FloorNum
    {
        get { return _floorNum; }
        set {
            _floorNum = value;
            
            if(statusPanel)
                statusPanel.TextStairs.text = _floorNum.ToString(
                    "00");
        }
    }
    
    // 開始階層のシード値
    private int _floorStartSeed;
    
    // プレイヤー
    private GameObject playerObj;
    private Player player;
    
    // 敵キャラマネージャ
    private GameObject enemyManagerObj;
    private EnemyManager enemyManager;
    
    // オブジェクトマネージャ
    private GameObjectManager objectManager;
    
    // 弾マネージャ
    private GameObject bulletManagerObj;
    private BulletManager bulletManager;

    // ダイアログマネージャ
    private GameObject dialogManagerObj;
    // エフェクトマネージャ
    private GameObject effectManagerObj;
    private EffectManager effectManager;
    
    // ウインドウ/パネル
    private GameObject panel;
    private StatusPanel statusPanel;

    // 試用版フラグ
    [SerializeField] private bool _isTrialVersion;

    public bool IsTrialVersion
    {
        get { return _isTrialVersion; }
        set{ _isTrialVersion = value; }
    }

    // オープニングロールプレハブ
    [SerializeField] private GameObject openingRollPrefab;
    
    public GameObject OpeningRollPrefab
    {
        get { return openingRollPrefab; }
        set { openingRollPrefab = value; }
    }
    
    // 最終階層イベントプレハブ
    [SerializeField] private GameObject lastFloorEventPrefab;
    
    public GameObject LastFloorEventPrefab
    {
        get { return lastFloorEventPrefab; }
        set { lastFloorEventPrefab = value; }
    }
    
    // ゲームオーバープレハブ
    [SerializeField] private GameObject resultPrefab;
    
    public GameObject ResultPrefab
    {
        get { return resultPrefab; }
        set { resultPrefab = value; }
    }
    
    // ゲームクリアプレハブ
    [SerializeField] private GameObject clearPrefab;
    
    public GameObject ClearPrefab
    {
        get { return clearPrefab; }
        set { clearPrefab = value; }
    }
    
    /// <summary>
    /// The data assets below are assigned in the inspector. Init copies them into static slots on
    /// Item, Enemy, Trap, Statue, GameAction, Battler and GameActionResult, so they must be set
    /// before Init runs.
    /// </summary>
    [SerializeField] private StateData stateData;
    public StateData StateData
    {
        get { return stateData; }
        set { stateData = value; }
    }
    
    [SerializeField] private ItemData itemData;
    public ItemData ItemData
    {
        get { return itemData; }
        set { itemData = value; }
    }
    
    [SerializeField] private SkillData skillData;
    public SkillData SkillData
    {
        get { return skillData; }
        set { skillData = value; }
    }
    
    [SerializeField] private EnemyData enemyData;

    public EnemyData EnemyData
    {
        get { return enemyData; }
        set { enemyData = value; }
    }
    
    [SerializeField] private TrapData trapData;
    public TrapData TrapData
    {
        get { return trapData; }
        set { trapData = value; }
    }

    [SerializeField] private StatueData statueData;
    public StatueData StatueData
    {
        get { return statueData; }
        set { statueData = value; }
    }

    // サポートキャラクターデータ
    [SerializeField] private SupportCharacterData supportData;

    public SupportCharacterData SupportData
    {
        get { return supportData; }
        set { supportData = value; }
    }
    
    // 階層データ
    [SerializeField] private DungeonData dungeonData;
    public DungeonData DungeonData
    {
        get { return dungeonData; }
        set { dungeonData = value; }
    }

    /// <summary>
    /// This is the current phase of the state machine. MainCoroutine branches on it, and the phase
    /// and confirm coroutines overwrite it to choose where control goes next. A coroutine that
    /// leaves it unchanged makes MainCoroutine take that case's default path.
    /// </summary>
    private GamePhases _gamePhase;

    public GamePhases GamePhase
    {
        get { return _gamePhase; }
        set { _gamePhase = value; }
    }

    /// <summary>
    /// These are entry points into BattlePhase, which falls through them in declaration order.
    /// Attack1 runs the player's action and any counters, CommandSelect lets enemies choose, Move
    /// resolves movement, and Attack2 runs the remaining enemy actions. Entering at CommandSelect
    /// means the player takes no action that turn.
    /// </summary>
    public enum BattleSteps
    {
        Attack1 = 1,
        CommandSelect,
        Move,
        Attack2
    }
    /// <summary>
    /// MainPhase, ConfirmUseItem and the treasure-box and statue coroutines set this before
    /// switching the phase to Battle. BattlePhase reads it once to pick its entry case.
    /// </summary>
    private BattleSteps _battleStep;

    /// <summary>
    /// Selects the end screen that GameEndPhase shows. It is also written into the restart data, so
    /// a run quit during the end screens resumes there.
    /// </summary>
    public enum GameEndSteps
    {
        GameClear = 1,
        GameOver
    }
    private GameEndSteps _gameEndSteps;

    /// <summary>
    /// StateBasedAction raises this when the player dies or the last boss falls. StartAction,
    /// AttackStep, Attack2Step and BattlePhase stop early while it is set, and BattlePhase clears
    /// it at the start of every battle.
    /// </summary>
    private bool _requireBreakBattleStep;

    public bool RequireBreakBattleStep
    {
        get { return _requireBreakBattleStep; }
        set { _requireBreakBattleStep = value; }
    }

    // リスタートデータ
    private RestartData _restartData;
    
    // 最終フロアイベント済みフラグ
    private bool _hasLastFloorEvent;

    /// <summary>
    /// 初期化完了処理
    /// </summary>
    public override void Init()
    {
        // base.Init runs first. Each data asset and manager is then copied into the static slots
        // that actors, actions and the map searcher read; in this method all of them are filled
        // before any floor is built or any actor is placed.
        base.Init();
        
        Game.Data.Item.ItemData = ItemData;
        Enemy.EnemyData = EnemyData;
        Trap.TrapData = trapData;
        Statue.StatueData = statueData;
        GameAction.StateData = stateData;
        GameAction.SkillData = SkillData;
        GameAction.ItemData = ItemData;

        // エフェクトマネージャ取得
        effectManagerObj = GameObject.Find("EffectManager");
        // Managers are found by scene object name or path. GameObject.Find returns null for a
        // renamed object, so the GetComponent call that follows would throw.
        effectManager = effectManagerObj.GetComponent<EffectManager>();
        
        // ステータスパネル取得
        panel = GameObject.Find("Canvas/Panel");
        statusPanel = panel.GetComponent<StatusPanel>();

        // オートタイルマップ初期化
        gridObj = GameObject.Find("Grid");
        autoTilemap = gridObj.GetComponent<AutoTilemap>();
        Actor.AutoTilemap = autoTilemap;
        
        // オブジェクトマネージャ初期化
        var objectManagerObj = GameObject.Find("GameObjectManager");
        objectManager = objectManagerObj.GetComponent<GameObjectManager>();
        // objectManager.Init is called before its item category rate and item data are assigned.
        // The player is attached to it only later, at the player step.
        objectManager.Init();
        objectManager.ItemCategoryRate = 
            dungeonData.ItemTables.ItemCategoryRate;
        Actor.ObjectManager = objectManager;
        GameAction.ObjectManager = objectManager;
        objectManager.ItemData = itemData;

        Battler.StateData = stateData;
        GameActionResult.StateData = stateData;
        
        // 敵キャラマネージャ初期化
        enemyManagerObj = GameObject.Find("EnemyManager");
        enemyManager = enemyManagerObj.GetComponent<EnemyManager>();
        Actor.EnemyManager   = enemyManager;
        GameAction.EnemyManager = enemyManager;
        enemyManager.Init();
        
        // プレイヤー操作開始
        playerObj = GameObject.Find("Player");
        player = playerObj.GetComponent<Player>();
        Actor.Player = player;
        GameAction.Player    = player;
        objectManager.Player = player;
        // The play record is created and its best score and discovered lists are loaded before
        // player.Init runs.
        player.PlayRecord = new PlayRecord(ItemData, EnemyData);
        player.PlayRecord.LoadBestScore();
        player.PlayRecord.LoadDiscoverd();
        player.Init();
        
        // 弾マネージャ初期化
        bulletManagerObj = GameObject.Find("BulletManager");
        bulletManager = bulletManagerObj.GetComponent<BulletManager>();
        GameAction.BullteData = bulletManager.BulletData;
        
        // 階層数初期化
        FloorNum = 1;
        
        // 最短距離検索初期値
        MapSearcher.AutoTilemap = autoTilemap;
        MapSearcher.ObjectManager = objectManager;
        // MapSearcher receives the player's unit only after player.Init has run, along with the
        // enemy manager's list.
        MapSearcher.PlayCharacter = player.Unit;
        MapSearcher.Enemys = enemyManager.EnemyList;
        
        // カメラ設定
        var camera = GameObject.Find("Main Camera").GetComponent<Camera>();
        // The transition canvas renders through the main camera. The whiteout that follows is the
        // starting point for the first fade-in, in either the opening roll or the floor start.
        TransitionEffects.Instance.Canvas.worldCamera = camera;
        
        // フェードエフェクト
        TransitionEffects.Instance.Whiteout();
        
        // BGMストップ
        SoundManager.Instance.StopBGM();
        
        // リスタートデータ
        _restartData = RestartData.Load();

        // When RestartData.Load returns null, a new run starts: purchased items are granted, a
        // fresh floor is generated and the opening roll plays. Otherwise the saved run is restored
        // in one of the three ways below.
        if (_restartData == null)
        {
            _restartData = new RestartData();
            
            // プレイヤーセットアップ
            player.GainBoughttem();
        
            // 階層生成
            MakeFloor();

            _gamePhase = GamePhases.OpeningRoll;
        }
        else
        {
            _hasLastFloorEvent = _restartData.hasLastFloorEvent;
            // FloorNum is restored before any branch, so MakeFloor reads the saved floor number
            // when a pending continue builds a new layout.
            FloorNum = _restartData.floorNum;
            
            player.ContinueCount = _restartData.continueCount;
            player.EarnedCoins = _restartData.earnedCoins;
            player.IsCarryingJobBox = _restartData.isCarryingJobBox;
            player.JobBoxDeliveryDistance = _restartData.jobBoxDeliveryDistance;
            enemyManager.IsBossDead = _restartData.isBossDead;
            
            // A save taken during GameEnd returns straight to the end screens. HasDefeatedLastBoss
            // is rebuilt from the saved step because GameEndPhase picks the screen from that flag,
            // not from _gameEndSteps.
            if (_restartData.gamePhases == GamePhases.GameEnd)
            {
                player.IsGiveUp = _restartData.isGiveUp;
                player.HasDefeatedLastBoss = _restartData.gameEndSteps == GameEndSteps.GameClear;
                player.Unit.Restart(_restartData.playCharacter);
                
                _gamePhase = GamePhases.GameEnd;
                _gameEndSteps = _restartData.gameEndSteps;
            }
            else
            {
                // A continueSupportID above 1 is handled as a pending continue:
                // RestartCotinueEvent grants that support item again and applies the continue, and
                // then a new layout is generated. Values of 0 and 1 take the path that rebuilds
                // the saved floor from its seed and its saved actors.
                if (_restartData.continueSupportID > 1)
                {
                    RestartCotinueEvent();
                    
                    // 階層生成
                    MakeFloor();
                    _gamePhase = GamePhases.FloorStart;
                }
                else
                {
                    MakeResartFloor(_restartData);
                    _gamePhase = GamePhases.FloorStart;
                }
            }
        }
    }
    
    /// <summary>
    /// 新規フロアーデータ作成
    /// </summary>
    private void MakeFloor()
    {
        // The seed is the current millisecond, so it lies in 0 to 999. It is kept in
        // _floorStartSeed, and UpdateRestartData stores it at the end, which lets MakeResartFloor
        // replay the same seeded steps.
        _floorStartSeed = DateTime.Now.Millisecond;
        UnityEngine.Random.InitState(_floorStartSeed);
        
        // 階層データ設定
        var floor = dungeonData.GetFloor(_floorNum);
        
        // マップの初期化
        autoTilemap.wallTile   = floor.WallTile;
        autoTilemap.groundTile = floor.GroundTile;
        // The tiles and size come from the floor entry for _floorNum, so the floor number must
        // already hold the floor being built.
        autoTilemap.AutoMappingExpandWall(floor.Width, floor.Height);
        
        // プレイヤーが移動できそうな場所を探す
        var offsetPos = 1;
        // Floors divisible by 10 and floor 51 use 2 instead of 1 for the first PlaceTile
        // arguments. For example, floor 30 gives offsetPos 2 and floor 31 gives 1.
        if (FloorNum % 10 == 0 || FloorNum == 51)
            offsetPos = 2;
        
        // In each of the FloorExpandNum passes, PlaceTile is tried at (offsetPos, offsetPos). Only
        // when that call reports false is it retried with (offsetPos, 1).
        for (var i = 0; i < floor.FloorExpandNum; ++i)
        {
            if (!autoTilemap.PlaceTile(offsetPos, offsetPos, 
                    autoTilemap.groundTilemapIndex))
                autoTilemap.PlaceTile(offsetPos, 1, 
                    autoTilemap.groundTilemapIndex);
        }
        
        // オブジェクト管理初期化
        objectManager.ItemTalbe = dungeonData.ItemTables.GetTableParameter<ItemTableParameter>(
            dungeonData.ItemTables.TableList, _floorNum);
        objectManager.TrapTable = dungeonData.TrapTables.GetTableParameter<TrapTableParameter>(
            dungeonData.TrapTables.TableList, _floorNum);
        
        // 敵キャラ管理
        enemyManager.Table = dungeonData.EnemyTables.GetTableParameter<EnemyTableParameter>(
            dungeonData.EnemyTables.TableList, _floorNum);
        
        // 階段と宝箱と石像の配置を考慮して配置
        if(objectManager.StatueSpawner.CheckSpawn(player.Unit.IsPrayState()))
            objectManager.Place(GameObjectType.Statue);
        
        // Placement runs in this order: a statue when StatueSpawner.CheckSpawn agrees (it is given
        // whether the player is in the pray state), then treasure boxes, then stairs and the
        // switch, then traps, then the player, and finally the enemies.
        objectManager.Place(GameObjectType.TreasureBox, floor.TreasureBoxPopNum);
        
        // Floors 50 and above get no stairs or switch here. On floor 50, DeathAction places stairs
        // where the boss dies.
        if (FloorNum < 50)
        {
            objectManager.Place(GameObjectType.Stairs);
            objectManager.Place(GameObjectType.Switch);
        }

        objectManager.Place(GameObjectType.Trap, floor.TrapPopNum);

        // プレイヤー操作開始
        player.Unit.IsPassable = false;
        player.Unit.RandomPlace();
        player.Unit.IsPassable = true;

        // 敵キャラ管理
        enemyManager.StartPlace(floor.EnemyPopNum);

        // The snapshot is written after every actor is placed, so quitting on a fresh floor
        // restores these positions.
        UpdateRestartData();
    }

    /// <summary>
    /// Rebuilds a saved floor. The seed is set from the snapshot and the map steps repeat those in
    /// MakeFloor, so the same random draws occur only while these steps keep the same order and
    /// arguments as MakeFloor's. The player, the enemies and the objects are then restored from
    /// saved data instead of being placed.
    /// </summary>
    private void MakeResartFloor(RestartData restartData)
    {
        _floorStartSeed = restartData.seed;
        UnityEngine.Random.InitState(_floorStartSeed);
        
        // 階層データ設定
        FloorNum = restartData.floorNum;
        var floor = dungeonData.GetFloor(_floorNum);
        
        // マップの初期化
        autoTilemap.wallTile   = floor.WallTile;
        autoTilemap.groundTile = floor.GroundTile;
        autoTilemap.AutoMappingExpandWall(floor.Width, floor.Height);
        
        // プレイヤーが移動できそうな場所を探す
        var offsetPos = 1;
        if (FloorNum % 10 == 0 || FloorNum == 51)
            offsetPos = 2;
        
        for (var i = 0; i < floor.FloorExpandNum; ++i)
        {
            if (!autoTilemap.PlaceTile(offsetPos, offsetPos, 
                    autoTilemap.groundTilemapIndex))
                autoTilemap.PlaceTile(offsetPos, 1, 
                    autoTilemap.groundTilemapIndex);
        }
        
        // オブジェクト管理初期化
        objectManager.ItemTalbe = dungeonData.ItemTables.GetTableParameter<ItemTableParameter>(
            dungeonData.ItemTables.TableList, _floorNum);
        objectManager.TrapTable = dungeonData.TrapTables.GetTableParameter<TrapTableParameter>(
            dungeonData.TrapTables.TableList, _floorNum);
        
        // 敵キャラ管理
        enemyManager.Table = dungeonData.EnemyTables.GetTableParameter<EnemyTableParameter>(
            dungeonData.EnemyTables.TableList, _floorNum);
        
        // プレイヤー操作開始
        player.Unit.Restart(restartData.playCharacter);
        
        // Enemies and objects are restored after the player, from the lists the last
        // UpdateRestartData wrote.
        enemyManager.Restart(restartData.enemy);
        
        objectManager.Restart(restartData);
    }

    /// <summary>
    /// アプリケーション終了
    /// </summary>
    private void OnApplicationQuit()
    {
        // In this file _restartData becomes null only at the end of GameOverEvent, after the
        // stored data was deleted, so a finished run is not saved again on quit.
        if (_restartData == null)
            return;
        
        // SkipCountGainCoin is called before Coins is read. The coin value is written into the
        // player's saved entry directly, because the rest of the snapshot is refreshed only where
        // UpdateRestartData runs.
        player.Unit.SkipCountGainCoin();
        _restartData.playCharacter.coin = player.Unit.Coins;
        _restartData.Save();
    }

    /// <summary>
    /// リスタートデータ更新
    /// </summary>
    private void UpdateRestartData()
    {
        // The snapshot is reinitialized and then refilled: run-wide counters first, then actor
        // entries with the player before the enemies, and the objects last. It is called after a
        // floor is created, at every turn end, and twice when the player dies.
        _restartData.Init();
        
        _restartData.seed                    = _floorStartSeed;
        _restartData.floorNum                = _floorNum;
        _restartData.earnedCoins             = player.EarnedCoins;
        _restartData.continueCount           = player.ContinueCount;
        _restartData.isCarryingJobBox        = player.IsCarryingJobBox;
        _restartData.jobBoxDeliveryDistance  = player.JobBoxDeliveryDistance;
        _restartData.floorsSinceLastCurseLifted = 
            objectManager.StatueSpawner.FloorsSinceLastCurseLifted;
        _restartData.isBossDead = enemyManager.IsBossDead;
        
        _restartData.AddActorSaveData(player.Unit);
        
        foreach(var enemy in enemyManager.EnemyList)
            _restartData.AddActorSaveData(enemy);

        objectManager.AddActorSaveData(_restartData);
    }

    /// <summary>
    /// フロアーデータ片づけ
    /// </summary>
    private void ClearFloor()
    {
        // Empties objects, enemies and tiles before MakeFloor builds the next floor. FloorEndPhase
        // calls it after the fade-out.
        objectManager.AllClear();
        enemyManager.Clear();
        autoTilemap.Clear();
    }
    
    /// <summary>
    /// メインフロー
    /// </summary>
    protected override IEnumerator MainCoroutine()
    {
        // Execution enters at the case for _gamePhase, and goto case chains the phases, so one run
        // can carry a floor start through many turns. A run ends after the opening roll, after
        // FloorEnd or GameEnd finish, or when a turn reaches Main before any command has been
        // committed.
        switch (_gamePhase)
        {
            case GamePhases.OpeningRoll:
                yield return OpeningRollPhase();
                break;
            
            case GamePhases.FloorStart:
                // FloorStartPhase sets FloorEnd when the player begins the floor dead, and
                // TurnStart otherwise.
                yield return FloorStartPhase();

                if (_gamePhase == GamePhases.FloorEnd)
                    goto case GamePhases.FloorEnd;

                if (_gamePhase == GamePhases.GameEnd)
                    goto case GamePhases.GameEnd;

                goto case GamePhases.TurnStart;
            
            case GamePhases.TurnStart:
                // MainPhase is started rather than awaited, so it keeps polling input alongside
                // this coroutine. StartCoroutine runs it up to its first yield before returning,
                // so a command committed in that same frame can change _gamePhase before the Main
                // check below.
                StartPhase();
                StartCoroutine(MainPhase());
                goto case GamePhases.Main;
            
            case GamePhases.Main:
                // If MainPhase has not yet moved to another phase, this run stops with _gamePhase
                // still Main. A later run that enters here continues once MainPhase or a confirm
                // coroutine has set Event, GameEnd or Battle.
                if (_gamePhase == GamePhases.Event)
                    goto case GamePhases.Event;

                if (_gamePhase == GamePhases.GameEnd)
                    goto case GamePhases.GameEnd;
                
                if (_gamePhase != GamePhases.Battle)
                    yield break;
                
                goto case GamePhases.Battle;

            case GamePhases.Event:
                // Only the open and pray commands reach Event. Each event coroutine sets the phase
                // to Battle and picks the battle step before control falls into Battle.
                if (player.Command == Player.Commands.Open)
                    yield return StartOpenTreasureBox();
                
                else if (player.Command == Player.Commands.Pray)
                    yield return StartPrayStatue();
                
                goto case GamePhases.Battle;
            
            case GamePhases.Battle:
                // BattlePhase returns with GameEnd or FloorEnd set by StateBasedAction or
                // ConfirmNextFloor. Any other outcome ends the turn.
                yield return BattlePhase();
                
                if(GamePhase == GamePhases.GameEnd)
                    goto case GamePhases.GameEnd;
                
                if(GamePhase == GamePhases.FloorEnd)
                    goto case GamePhases.FloorEnd;
                
                // Every path that does not lead to a game end or a floor end finishes as TurnEnd.
                _gamePhase = GamePhases.TurnEnd;
                goto case GamePhases.TurnEnd;
            
            case GamePhases.TurnEnd:
                // EndPhase saves the turn. Play then loops straight to the next TurnStart inside
                // this same run unless FloorEnd has been set.
                EndPhase();

                if (_gamePhase != GamePhases.FloorEnd)
                {
                    _gamePhase = GamePhases.TurnStart;
                    goto case GamePhases.TurnStart;
                }
                
                goto case GamePhases.FloorEnd;
            
            case GamePhases.FloorEnd:
                yield return FloorEndPhase();
                
                break;
            
            case GamePhases.GameEnd:
                yield return GameEndPhase();
                break;
        }
    }

    /// <summary>
    /// The player receives the argument, while enemies read the field _gamePhase. At both call
    /// sites in this file the two hold the same value.
    /// </summary>
    private void UpdateStateTurn(GamePhases gamePhase)
    {
        player.Unit.UpdateStateTurn(gamePhase);
        
        foreach(var enemy in enemyManager.EnemyList)
            enemy.UpdateStateTurn(_gamePhase);
    }

    /// <summary>
    /// Shows the opening panel under Canvas and fades in from the whiteout applied in Init. It then
    /// waits for the UI/Submit action, plays two sounds and fades to white before setting
    /// FloorStart. The panel is destroyed only after the fade, so it stays visible while the screen
    /// whitens.
    /// </summary>
    private IEnumerator OpeningRollPhase()
    {
        var clone = Instantiate(openingRollPrefab, 
            GameObject.Find("Canvas").transform);
        
        yield return new WaitForSeconds(0.1f);
        yield return TransitionEffects.Instance.
            FadeInCoroutine(0.1f);
        
        yield return new WaitUntil(()=>
            InputSystem.actions.FindAction(
                "UI/Submit").WasPressedThisFrame());
        
        SoundManager.Instance.PlaySE("セレクト1");
        
        yield return new WaitForSeconds(0.2f);
        SoundManager.Instance.PlaySE("階段");
        
        yield return TransitionEffects.Instance.
            FadeOutCoroutine(0.2f, TransitionEffects.WhiteColor);
        
        Destroy(clone);
        
        _gamePhase = GamePhases.FloorStart;
    }
    
    /// <summary>
    /// フロアスタートフェイズ
    /// </summary>
    private IEnumerator FloorStartPhase()
    {
        // Runs the one-time floor 51 event, chooses the music and fades in. It then sets
        // TurnStart, or FloorEnd when the player is already dead, as after restoring a save taken
        // during death.
        yield return new WaitForSeconds(0.5f);

        // _hasLastFloorEvent is saved in the snapshot and restored by Init, so the event plays
        // once per run, even across a quit and restart.
        if (FloorNum == 51 && !_hasLastFloorEvent)
        {
            SoundManager.Instance.StopBGM();
            
            var eventPanel = Instantiate(lastFloorEventPrefab, 
                GameObject.Find("Canvas").transform);
            yield return new WaitForSeconds(0.1f);
            yield return TransitionEffects.Instance.
                FadeInCoroutine(0.1f);
            
            yield return new WaitUntil(()=>  
                InputSystem.actions.FindAction(
                    "UI/Submit").WasPressedThisFrame());
            
            _hasLastFloorEvent = true;
            
            // モチモチのかねを手放す
            for (int index = 1; index < player.Unit.Inventory.Length; index++)
            {
                var item = player.Unit.Inventory[index];
                if (item != null && item.BaseParameter.ID == 4)
                {
                    player.Unit.DiscardItem(index);
                    
                    break;
                }
            }
            
            // Only the event flag and the player's entry are added here, without a full
            // UpdateRestartData, so the discard is recorded before the next turn end saves
            // everything.
            _restartData.hasLastFloorEvent = _hasLastFloorEvent;
            _restartData.AddActorSaveData(player.Unit);
            
            yield return new WaitForSeconds(0.1f);
            yield return TransitionEffects.Instance.FadeOutCoroutine(
                0.15f, TransitionEffects.WhiteColor);
            
            Destroy(eventPanel);
            
            yield return new WaitForSeconds(0.5f);
        }

        // BGM再生
        if (player.Unit.IsDeathState())
            SoundManager.Instance.StopBGM();
        
        else if(enemyManager.hasBoss())
        {
            // Boss floors play the last-boss track on floor 51 and the boss track on other floors.
            // Ordinary floors start the dungeon track only when nothing is playing, so the music
            // carries over between floors.
            if(FloorNum == 51)
                SoundManager.Instance.PlayBGM("ラストボス");
            
            else
                SoundManager.Instance.PlayBGM("ボス");
        }
        
        else if(!SoundManager.Instance.IsPlayingBGM())
            SoundManager.Instance.PlayBGM("ダンジョン");
        
        yield return TransitionEffects.Instance.
            FadeInCoroutine(0.1f);
        
        // A dead player is shown dying and loses all items if it holds at least one. It then goes
        // straight to FloorEnd, where the continue or game-end decision is made.
        if (player.Unit.IsDeathState())
        {
            player.Unit.Animator.SetTrigger("Death");
            player.Visibility.Blackout();

            yield return new WaitForSeconds(0.5f);
            
            if (player.Unit.InventoryItem().Count >= 1)
            {
                player.Unit.DiscardAllItem();
            }

            yield return new WaitForSeconds(0.5f);
            
            GamePhase = GamePhases.FloorEnd;
        }
        else
        {
            GamePhase = GamePhases.TurnStart;
        }
    }

    /// <summary>
    /// フロアーエンドフェイズ
    /// </summary>
    private IEnumerator FloorEndPhase()
    {
        // The checks run in this order. A dead player with continues left is asked to continue
        // when CanContinue allows, and goes to GameEnd when it does not. After that, a dead player
        // without an accepted continue, the trial build on floor 20, and floor 50 without a halo
        // all end the game. Example: with ContinueCount 0, a dead player skips the prompt and ends
        // at the second death check.
        if (player.ContinueCount >= 1 
            && player.Unit.IsDeathState())
        {
            if (player.CanContinue())
                yield return CofirmContinue();
            
            else
            {
                GamePhase = GamePhases.GameEnd;
                yield break;
            }
        }

        // IsContinued is set by CofirmContinue. The support event hands over an item before the
        // floor is rebuilt.
        if (player.IsContinued)
            yield return SupportEventCoroutine();
        
        else
        {
            if (player.Unit.IsDeathState())
            {
                GamePhase = GamePhases.GameEnd;
                yield break;
            }
            
            if (IsTrialVersion && FloorNum == 20)
            {
                _gamePhase = GamePhases.GameEnd;
                yield break;
            }

            if (FloorNum == 50 && !player.Unit.HasHalo())
            {
                _gamePhase = GamePhases.GameEnd;
                yield break;
            }
        }

        // The fade-out finishes before ClearFloor, so the floor is cleared and rebuilt while the
        // screen is covered.
        yield return TransitionEffects.Instance.
            FadeOutCoroutine(0.15f);
        
        // フロア片づけ
        ClearFloor();
        
        // After a continue, the floor number stays the same but a new layout is generated.
        // Otherwise the floor number rises and the per-floor upkeep below runs before MakeFloor.
        if (player.IsContinued)
            ContinueEvent();
        else
        {
            // 次のフロアへ
            FloorNum += 1;
            
            // IsBossDead is reset for each new floor, so the flag describes only the floor being
            // played.
            enemyManager.IsBossDead = false;
            
            // モノモノのかね
            if (player.IsCarryingJobBox)
            {
                // Each floor descended while carrying the job box adds 1. GameOverEvent pays out
                // one amount per floor counted here.
                player.JobBoxDeliveryDistance++;
            }
            
            // 残ターン処理
            UpdateStateTurn(GamePhases.FloorEnd);
            
            // ターンアイテム削除
            for (var index = 1; index < player.Unit.Inventory.Length; index++)
            {
                // Slots from 1 are treated as use items. Any whose parameter type is Timed is
                // discarded on leaving the floor, after the FloorEnd state turns have been
                // counted.
                var item = player.Unit.Inventory[index];
                if (item == null) continue;
                if (((UseItemParameter)item.BaseParameter).Type
                    == ItemType.Timed)
                    player.Unit.DiscardItem(index);
            }
            
            // The unit is parked at (-999, -999), outside any floor, and turned to face down
            // before MakeFloor places it again.
            player.Unit.Place(new Vector3Int(-999,-999,0));
            player.Unit.SpriteDirect = Direct.Down;
        }
        
        // 階層生成
        MakeFloor();

        _gamePhase = GamePhases.FloorStart;
    }
    
    /// <summary>
    /// メインフェイズ
    /// </summary>
    /// <returns></returns>
    private IEnumerator MainPhase()
    {
        // Polls player input once per frame until a command reaches the execution state, then
        // turns it into a phase change. Declined confirms put the player back into Accept, so the
        // loop keeps polling. The loop exits as soon as _gamePhase is no longer Main.
        while (true)
        {
            // コマンド入力
            player.InputCommand();

            if (player.CommandState != Player.CommandStates.Esecution)
            {
                yield return null;
                continue;
            }

            switch (player.Command)
            {
                case Player.Commands.Giveup:
                    yield return ConfirmGiveup();
                    break;
                
                case Player.Commands.Item:
                    yield return ConfirmUseItem();
                    break;
                
                case Player.Commands.Action:
                case Player.Commands.Wait:
                case Player.Commands.Attack:
                case Player.Commands.Open:
                case Player.Commands.Pray:
                    // Wait and move commands start the battle at CommandSelect, so the player does
                    // not act. An action starts at Attack1, so the player's action resolves before
                    // enemies choose. Open and Pray only ask for confirmation here and move to
                    // Event when accepted.
                    switch (player.Unit.Command)
                    {
                        case BattleCommand.Wait:
                        case BattleCommand.Move:
                            _gamePhase = GamePhases.Battle;
                            _battleStep = BattleSteps.CommandSelect;
                            break;
                        
                        case BattleCommand.Action:
                            _gamePhase = GamePhases.Battle;
                            _battleStep = BattleSteps.Attack1;
                            break;

                        case BattleCommand.Open:
                            yield return ConfirmOpenTreasureBox();
                            break;
                        
                        case BattleCommand.Pray:
                            yield return ConfirmPrayStatue();
                            break;
                        
                        default:
                            break;
                    }

                    break;
            }

            if (_gamePhase != GamePhases.Main)
                break;
        }
    }
    
    /// <summary>
    /// バトルフェイズ
    /// </summary>
    /// <returns></returns>
    private IEnumerator BattlePhase()
    {
        // The break request is cleared at the start of each battle, so a request left from an
        // earlier battle does not stop this one.
        _requireBreakBattleStep = false;
        
        switch (_battleStep)
        {
            case BattleSteps.Attack1:
                yield return AttackStep();
                
                if (RequireBreakBattleStep)
                    yield break;
                
                goto case BattleSteps.CommandSelect;
            
            case BattleSteps.CommandSelect:
                // Enemies choose their commands only after the player's action and any counters
                // have resolved. StartAction has already removed enemies killed in Attack1 from
                // EnemyList.
                enemyManager.AutoCommandSelect();
                _battleStep = BattleSteps.Move;
                
                goto case BattleSteps.Move;
            
            case BattleSteps.Move:
                yield return MoveStep();

                // Reaching FloorEnd here means the player stepped on stairs and accepted the
                // descent, so the remaining enemy actions are skipped.
                if (RequireBreakBattleStep || _gamePhase == GamePhases.FloorEnd)
                    yield break;
                
                goto case BattleSteps.Attack2;
            
            case BattleSteps.Attack2:
                yield return Attack2Step();

                // The turn ends normally only when no break was requested during Attack2.
                if (!RequireBreakBattleStep)
                    _gamePhase = GamePhases.TurnEnd;
                break;
        }
    }

    /// <summary>
    /// Resets the player and every enemy to Accept. An enemy left at EsecutionEnd from the last
    /// turn would otherwise be skipped by Attack2Step.
    /// </summary>
    private void StartPhase()
    {
        _gamePhase = GamePhases.Main;
        
        // メイン入力
        player.CommandState           = Player.CommandStates.Accept;
        player.Unit.CommandState = Actor.CommandStates.Accept;
        
        foreach (var enemy in enemyManager.EnemyList)
            enemy.CommandState = Actor.CommandStates.Accept;
    }

    private void EndPhase()
    {
        // Every battler's result is cleared before state turns are counted down and the turn is
        // saved.
        player.Unit.Result.Clear();

        foreach (var enemy in enemyManager.EnemyList)
            enemy.Result.Clear();
        
        UpdateStateTurn(GamePhases.TurnEnd);

        UpdateRestartData();
    }

    private IEnumerator GameEndPhase()
    {
        // The screen shown depends on HasDefeatedLastBoss. The step and phase are written to the
        // snapshot before the screens run, so quitting during them resumes here through Init.
        yield return TransitionEffects.Instance.
            FadeOutCoroutine(0.15f);
        SoundManager.Instance.StopBGM();
        
        yield return new WaitForSeconds(0.5f);

        if (player.HasDefeatedLastBoss)
            _gameEndSteps = GameEndSteps.GameClear;
        
        else
            _gameEndSteps = GameEndSteps.GameOver;

        _restartData.gameEndSteps = _gameEndSteps;
        _restartData.gamePhases = _gamePhase;
        
        // GameClearEvent switches the step to GameOver when it finishes, so a clear is also
        // followed by the result screen. A game over shows only the result screen.
        if (_gameEndSteps == GameEndSteps.GameClear)
            yield return GameClearEvent();

        if (_gameEndSteps == GameEndSteps.GameOver)
            yield return GameOverEvent();
        
        SoundManager.Instance.Stop();
        // The title scene loads after the result screen, by which point GameOverEvent has deleted
        // the stored restart data.
        SceneManager.LoadScene("TitleScene");

        yield return null;
    }

    /// <summary>
    /// ゲームクリア処理
    /// </summary>
    public IEnumerator GameClearEvent()
    {
        // Shows the clear panel, plays its music, fades in, waits for UI/Submit, fades out and
        // then removes the panel.
        var clearObject = Instantiate(ClearPrefab, 
            GameObject.Find("Canvas").transform);
        
        SoundManager.Instance.PlayME("クリア");
        
        yield return TransitionEffects.Instance.FadeInCoroutine(0.5f);
        
        yield return new WaitUntil(()=>  
            InputSystem.actions.FindAction("UI/Submit").
                WasPressedThisFrame());
        
        yield return TransitionEffects.Instance.FadeOutCoroutine(0.5f);

        // Switching to GameOver here makes GameEndPhase show the result screen afterward.
        _gameEndSteps = GameEndSteps.GameOver;
        
        Destroy(clearObject);
    }
    
    /// <summary>
    /// ゲームオーバー処理
    /// </summary>
    public IEnumerator GameOverEvent()
    {
        var resltObject = Instantiate(resultPrefab, 
            GameObject.Find("Canvas").transform);
        var resultPanel = resltObject.GetComponent<ResultPanel>();

        // Job box payout: for every job box in the inventory, each floor from FloorNum minus
        // JobBoxDeliveryDistance up to FloorNum adds 5 plus the floor number. Example: floor 10
        // with a distance of 2 sums floors 8, 9 and 10 into 13 + 14 + 15 = 42.
        var gold = 0;
        if (player.IsCarryingJobBox)
        {
            foreach (Item item in player.Unit.InventoryItem().Values)
            {
                if (((UseItemParameter)item.BaseParameter).Category == UseItemCategory.JobBox)
                {
                    for (int i = FloorNum - player.JobBoxDeliveryDistance; 
                         i <= FloorNum; i++)
                        gold += 5 + i;
                }
            }
        }
        
        // MakeScore runs before the payout is added to Coins. The payout still counts toward the
        // total coins written below.
        resultPanel.MakeScore(player);
        player.Unit.Coins += gold;
        
        resultPanel.UpdateResultMassage(FloorNum, player);

        SoundManager.Instance.PlayME("ゲームオーバー");

        yield return TransitionEffects.Instance.FadeInCoroutine(0.1f);
        
        yield return new WaitUntil(()=>  
            InputSystem.actions.FindAction("UI/Submit").
                WasPressedThisFrame());
        
        SoundManager.Instance.PlaySE("セレクト1");
        yield return new WaitForSeconds(0.1f);
        
        yield return TransitionEffects.Instance.FadeOutCoroutine(0.15f);

        var saveData = new QuickSave();

        int totalGold = 0;
        // A missing TotalCoins entry counts as 0. The run's coins are added and the total is
        // clamped to 0 to 999, so 950 stored plus 80 earned saves 999.
        if (!saveData.TryRead("savedata", "TotalCoins", out totalGold))
            totalGold = 0;
        
        totalGold = Mathf.Clamp(totalGold + player.Unit.Coins, 
            0, 999);
        saveData.Write("savedata", "TotalCoins", totalGold);

        // The best score is saved only when it is strictly beaten.
        if (player.PlayRecord.BestScore < resultPanel.Score)
        {
            player.PlayRecord.BestScore = resultPanel.Score;
            player.PlayRecord.SaveBestScore();
        }
        
        // Deleting the stored restart data and nulling the field makes OnApplicationQuit skip
        // saving, so the finished run cannot be resumed.
        saveData.Delete("savedata", "RestartData");
        _restartData = null;
    }

    /// <summary>
    /// 移動ステップ
    /// </summary>
    private IEnumerator MoveStep()
    {
        // Only a Move command starts a one-cell move. The wait below still runs for every command,
        // because enemies may be moving.
        if (player.Unit.Command == BattleCommand.Move)
        {
            player.Unit.StartMove(1);
            player.Unit.SpriteDirect = player.Unit.MoveDirect;
        }
        
        // マップに存在する全キャラ走査
        yield return WaitMoveEnd();

        // Cell effects are checked only when the player moved this turn, in this order: stairs,
        // switch, traps, then items on the floor.
        if (player.Unit.Command != BattleCommand.Move)
            yield break;
        
        // 移動先が階段だったら
        foreach (var stair in objectManager.Staircases.ToArray())
        {
            // Inactive stairs are ignored. A matching active stair ends the step whether or not
            // the descent is accepted.
            if(!stair.IsActive())
                continue;
            
            if (stair.CheckCollision(player.Unit.GridPosition))
            {
                yield return ConfirmNextFloor();
                yield break;
            }
        }
        
        // スイッチオン
        foreach (var sw in objectManager.Switches.ToArray())
        {
            // Standing on a switch presses it once, and stepping on it again does nothing. In both
            // cases, traps and items on that cell are not checked.
            if (sw.CheckCollision(player.Unit.GridPosition))
            {
                if (!sw.IsState)
                {
                    sw.Press();
                    
                    SoundManager.Instance.PlaySE("スイッチ");
                    WindowManager.Instance.BattleLogShow("スイッチをおした");
                    yield return new WaitForSeconds(0.2f);
                }

                yield break;
            }
        }
        
        // トラップ
        foreach (var trap in objectManager.Traps.ToArray())
        {
            if (trap.CheckCollision(player.Unit.GridPosition))
            {
                // An active trap other than the warp trap is skipped when Random.Range(0, 100)
                // lands in 0 to 79, so it fires 20 percent of the time. Inactive traps and the
                // warp trap always fire. Every trap on the cell is checked, because firing one
                // does not stop the loop.
                if (trap.IsActive() && trap.BaseParameter.Name != "ワープ" 
                                    && UnityEngine.Random.Range(0, 100) < 80)
                    continue;
                
                // Targets are built before any sound or delay, so the trap's action is ready when
                // StartAction runs it.
                trap.Action.MakeTargets();
                
                WindowManager.Instance.BattleLogShow(
                    trap.BaseParameter.Name + "のトラップ!!");
                
                if (trap.BaseParameter.Name == "まものしょうかん")
                {
                    SoundManager.Instance.PlaySE("モンスタートラップ");
                    yield return new WaitForSeconds(
                        SoundManager.Instance.SEPlayTime("モンスタートラップ"));
                }
                else if (trap.BaseParameter.Name == "かいてんばん")
                {
                    player.Unit.Rotation(5f, 0.3f);
                    SoundManager.Instance.PlaySE("回転板");
                    yield return new WaitForSeconds(
                        SoundManager.Instance.SEPlayTime("回転板"));
                }
                
                yield return new WaitForSeconds(0.65f);
                // StartAction removes the trap after it acts, which is why the loop walks the
                // array copy.
                yield return StartAction(trap);
            }
        }
        
        // 落ちてるアイテム獲得
        foreach (var dropItem in objectManager.DropItems.ToArray())
        {
            if (dropItem.CheckCollision(player.Unit.GridPosition))
            {
                // アイテムゲット
                if (player.Unit.GainItem(dropItem.Item))
                {
                    SoundManager.Instance.PlaySE("アイテム獲得3");
                    
                    var name = dropItem.Item.BaseParameter.Name;
                    
                    WindowManager.Instance.BattleLogShow(
                        name + "をてにいれた!");
                    // An item is removed only when GainItem accepted it. Otherwise it stays on the
                    // floor.
                    objectManager.RemoveAt(GameObjectType.DropItem, 
                        dropItem);
                }
            }
        }
    }

    private IEnumerator WaitMoveEnd()
    {
        while (true)
        {
            // Yields one frame at a time while the player or any enemy reports IsMoving, and
            // returns on the first frame where none does.
            var isMoving = player.Unit.IsMoving;
            
            if (!isMoving)
            {
                foreach (var enemy in enemyManager.EnemyList)
                {
                    if (!enemy.IsMoving)
                        continue;
                    
                    isMoving = true;
                    break;
                }
            }

            if (isMoving)
            {
                yield return null;
                continue;
            }
            
            break;
        }
    }

    /// <summary>
    /// プレイヤーとの攻撃判定を行い、攻撃してくる敵と攻撃
    /// </summary>
    private IEnumerator AttackStep()
    {
        // The player's action resolves first. If it ended the battle, no counters are taken.
        yield return StartAction(player.Unit);

        if (RequireBreakBattleStep)
            yield break;
        
        // 攻撃してくる敵と攻撃
        foreach (var enemy in enemyManager.EnemyList.ToList())
        {
            // Only enemies that the player hit with a direct attack get a counter: each chooses an
            // action and acts at once if it picks Action. The list is copied because StartAction
            // removes dead enemies from EnemyList.
            if (!enemy.Result.IsSourcePlayCharacter() || !enemy.Result.IsDirectAttack)
                continue;

            enemy.AutoActionSelect();
            
            if (enemy.Command != BattleCommand.Action)
                continue;
            
            yield return StartAction(enemy);
            
            if (RequireBreakBattleStep)
                break;
        }
    }

    /// <summary>
    /// 残りの敵の攻撃処理
    /// </summary>
    private IEnumerator Attack2Step()
    {
        // 状態変化、死亡
        foreach (var enemy in enemyManager.EnemyList.ToList())
        {
            // MakeTargets runs first for every enemy, and an enemy with no target is skipped.
            // Enemies already at EsecutionEnd, such as those that countered in AttackStep, do not
            // act twice.
            if (!enemy.Action.MakeTargets())
                continue;
            
            if (enemy.Command != BattleCommand.Action)
                continue;
            
            if (enemy.CommandState == Actor.CommandStates.EsecutionEnd)
                continue;
            
            yield return StartAction(enemy);
            
            if(RequireBreakBattleStep)
                break;
        }
    }

    /// <summary>
    /// アクション開始（バトラー用）
    /// </summary>
    private IEnumerator StartAction(Battler subject)
    {
        // A battler's action runs in this order: animation and sound, the effect through
        // InvokeAction, weapon wear for the player, deaths through StateBasedAction, the log
        // message, removal of dead enemies, and finally a wait for sounds to end before the
        // subject is marked EsecutionEnd.
        subject.SpriteDirect = subject.Action.EffectDirect;

        if (subject.Action.ActionType == ActionType.Attack)
        {
            if (subject.Action.IsDirectAttack())
            {
                // The camera is locked on the player only during the player's own direct attacks,
                // and it is unlocked after the animation.
                if (subject.GetType() == typeof(PlayCharacter))
                    CameraManager.LockCamera(player.Unit.transform.position);
                
                subject.Animator.SetTrigger("Attack");
                
                // Animator.Update(0) applies the Attack trigger at once, so
                // GetCurrentAnimatorStateInfo on layer 1 reports the new state's length for the
                // wait.
                subject.Animator.Update(0);
                
                SoundManager.Instance.PlaySE("アタック");

                var length = subject.Animator.
                    GetCurrentAnimatorStateInfo(1).length;
                yield return new WaitForSeconds(length);

                subject.SetGridPosition(subject.GridPosition);
                
                CameraManager.UnlockCamera();
            }
        }
        else if (subject.Action.ActionType == ActionType.Item)
        {
            var itemParam = itemData.UseItems.Find(
                x=> x.ID == subject.Action.ActionID);
            // Scrolls wait 1 second after their sound. Potions and food wait 0.1 seconds and play
            // a sound only when they are instant.
            if (itemParam.Category == UseItemCategory.Scroll)
            {
                SoundManager.Instance.PlaySE("呪文");
                yield return new WaitForSeconds(1.0f);
            }
            else if (itemParam.Category == UseItemCategory.Potion 
                     || itemParam.Category == UseItemCategory.Food)
            {
                if (itemParam.Type == ItemType.Instant) 
                {
                    SoundManager.Instance.PlaySE("アイテム獲得2");
                }
                
                yield return new WaitForSeconds(0.1f);
            }
            
            // 回復や封土アイテムを消耗させる
            if (subject.GetType() == typeof(PlayCharacter))
            {
                // Non-instant items used by the player are consumed here, before their effect
                // runs. In this file, instant items become actions straight from a treasure box
                // without passing through GainItem.
                if(itemParam.Type != ItemType.Instant)
                    player.Unit.ConsumeUseItem();
            }
        }
        
        yield return InvokeAction(subject.Action);
        
        // 攻撃したら装備武器の力量を減らす
        if (subject.GetType() == typeof(PlayCharacter) 
            && subject.Action.IsAttack())
        {
            ((PlayCharacter)subject).DecrementEquipWeapon();
        }
        
        // Weapon wear is applied only to the player's attacks, and only after the effect has been
        // applied. Deaths are settled after that.
        yield return StateBasedAction();

        // 結果メッセージ表示
        if (!RequireBreakBattleStep && !player.Unit.IsDeathState())
        {
            // The message is skipped when a break was requested or the player is dead, because
            // StateBasedAction has already handled those endings.
            WindowManager.Instance.BattleLogShow(
                MakeActionResultMassage(subject.Action));
        }
        
        // 死亡している敵を削除
        RemoveBattler();

        // Waiting for sound effects to finish keeps consecutive actions from overlapping their
        // sounds.
        yield return new WaitUntil(() =>
            !SoundManager.Instance.IsPlayingSE());
        
        subject.CommandState = Actor.CommandStates.EsecutionEnd;
    }
    
    /// <summary>
    /// アクション開始（トラップ用）
    /// </summary>
    private IEnumerator StartAction(Trap subject)
    {
        // The trap is removed right after its effect and before deaths are settled, so each trap
        // acts once.
        yield return InvokeAction(subject.Action);
        objectManager.RemoveAt(GameObjectType.Trap, subject);
        
        yield return StateBasedAction();

        if (!player.Unit.IsDeathState())
            WindowManager.Instance.BattleLogShow(
                MakeActionResultMassage(subject.Action));
        
        yield return new WaitUntil(() =>
            !SoundManager.Instance.IsPlayingSE());
        
        subject.CommandState = Actor.CommandStates.EsecutionEnd;
    }
    
    /// <summary>
    /// アクション開始（石像用）
    /// </summary>
    private IEnumerator StartAction(Statue subject)
    {
        // The statue's skill always targets the player. After the message, the Die animation plays
        // on layer 0, and the statue is removed once that animation's length has elapsed.
        subject.Aciton.SetTarget(player.Unit);
        
        yield return InvokeAction(subject.Aciton);
        
        WindowManager.Instance.BattleLogShow(
            MakeActionResultMassage(subject.Aciton));

        subject.Animator.SetTrigger("Die");
        subject.Animator.Update(0);
        
        var length = subject.Animator.
            GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(length);
        
        objectManager.RemoveAt(GameObjectType.Statue, subject);
        
        yield return new WaitUntil(() =>
            !SoundManager.Instance.IsPlayingSE());
        
        subject.CommandState = Actor.CommandStates.EsecutionEnd;
    }

    /// <summary>
    /// アクション実行
    /// </summary>
    private IEnumerator InvokeAction(GameAction action)
    {
        // エフェクトアニメーション開始
        if (action.GetAnimationID() != 0)
        {
            // The battle effect plays only for a nonzero animation ID. Damage is applied when
            // BattleEffectAnimationDamageWait returns, so hit timing follows the animation.
            effectManager.PlayBattleEffect(action.GetAnimationID(), 
                action.Targets);
            
            yield return effectManager.BattleEffectAnimationDamageWait(
                action.GetAnimationID());
        }

        // ダメージ適応
        yield return ApplyDamage(action);

        var useEffects = new List<UseEffect>();
        
        // Bullet actions carry no use effects here. Normal activation uses all of the action's
        // effects, while Random picks one with Random.Range(0, Count), so three effects give index
        // 0, 1 or 2 with equal chance.
        if (action.ActionType != ActionType.Bullet)
        {
            if (action.GetActivateParameter().UEActivationType 
                == UEActivationType.Normal)
                useEffects = action.UseEffects;
            
            else if (action.GetActivateParameter()
                .UEActivationType == UEActivationType.Random)
            {
                // ランダムで一個選ぶ
                var id = UnityEngine.Random.Range(0, 
                    action.UseEffects.Count());
                useEffects.Add(action.UseEffects[id]);
            }
        }

        // UseEffect
        yield return InvokeUseEffect(action, useEffects);
        
        // Waits for the battle effect to finish, so the next action does not start while it is
        // still on screen.
        yield return new WaitUntil(()=> !effectManager.IsBattleEffectPlayed());
    }

    /// <summary>
    /// ダメージ適応
    /// </summary>
    private IEnumerator ApplyDamage(GameAction action)
    {
        // A damage popup is shown for each target, and a single 0.5 second pause follows if any
        // popup appeared.
        var wasDamagePop = false;
        
        // 対象キャラ完全防御アクション
        foreach (var target in action.Targets)
        {
            // ダメージ計算済み
            // 死亡系アイテムは > ダメージ算出により防御
            // プレイキャラ特例
            
            if (target.GetType() == typeof(PlayCharacter))
            {
                // For the player, damage is calculated in advance to see whether the hit is
                // lethal; HP 6 against 6 damage gives 0, which counts. The first inventory item
                // from slot 1 that has a lethal-damage active skill then runs that skill, is
                // consumed, and marks the hit as protected, so Apply is skipped.
                int damage = action.MakeDamage(target, 
                    action.GetDamageParameter());
                
                ((Battler) target).Result.HasLethalDamage = 
                    ((Battler) target).HP - damage <= 0;
                
                if (((Battler) target).Result.HasLethalDamage)
                {
                    for (int i = 1; i < ((PlayCharacter) target).Inventory.Length; ++i)
                    {
                        if (((PlayCharacter) target).Inventory[i] == null)
                            continue;
                        
                        int count = PassiveEffect.FindPassives(
                            ((UseItem)((PlayCharacter)target).Inventory[i]).
                            Passives(), PassiveEffectType.ActiveSkill, 
                            PassiveEffectTrigger.LethalDamage).Count;
                        
                        // 致死ダメージ防御スキルを持っている場合
                        if (count >= 1)
                        {
                            yield return InvokePassiveEffect((Battler)target,
                                ((UseItem)((PlayCharacter)target).Inventory[i]).
                                Passives(),
                                PassiveEffectType.ActiveSkill, 
                                PassiveEffectTrigger.LethalDamage);
                            
                            ((PlayCharacter)target).ConsumeItem(i);
                            ((Battler) target).Result.HasProtected = true;
                            break;
                        }
                    }
                }
                
                // HasProtected is read for every player hit, whether or not the hit was lethal.
                if (((Battler)target).Result.HasProtected)
                    continue;
            }

            // Apply writes the outcome into the target's Result. A popup follows only for actions
            // whose damage type is not None.
            action.Apply(target);
            
            // ダメージ、GainExpを代入
            var result = ((Battler) target).Result;
            
            if (action.GetDamageType() != DamageType.None)
            {
                effectManager.DamagePopUp(result.Damage, target.transform.position);
                wasDamagePop = true;
            }
        }

        // ダメージ後の効果アイテムが通常攻撃出ない場合
        if (action.Subject.GetType().IsSubclassOf(typeof(Battler)))
        {
            var subject = (Battler) action.Subject;
            
            // Recoil passives run on the attacker only when the subject is a battler, the action
            // is an attack, and it hit.
            if (action.IsAttack() && subject.Result.IsHit())
            {
                // ダメージ後の更新
                yield return InvokePassiveEffect(subject, 
                    subject.AllPassives(), 
                    PassiveEffectType.RecoilDamage, 
                    PassiveEffectTrigger.Attack);
            }
        }

        if (wasDamagePop)
            yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// UseEffect反映
    /// </summary>
    private IEnumerator InvokeUseEffect(GameAction action, 
        List<UseEffect> useEffects)
    {
        // 回復系アイテム
        foreach (Actor target in action.Targets)
        {
            // 完全防御判定
            if (action.IsDirectAttack() && ((Battler)target).Result.HasGuard)
                continue;
            
            // Effects are applied in fixed passes over all targets. The first pass handles
            // recovery and stat or state changes, the second Crush, Melt, PushOut and Freeze, the
            // third GetItem, Pass and BlackPass, and the fourth stealing and warping; active
            // skills, shots and summons come last. Targets that guarded a direct attack are
            // skipped in the first three passes only.
            foreach (var useEffect in useEffects)
            {
                switch (useEffect.Type)
                {
                    case UseEffectType.Recovery:
                        action.ApplyUseEffect(target, useEffect);

                        // きんのかぶから他にアイテムあれば焼死体生成
                        // 肉を投げてきた場合は適応しない
                        if (target.GetType() == typeof(PlayCharacter))
                        {
                            // This needs a nonzero ExcessDamage, an Item action and a food item.
                            // Only the first matching inventory item from slot 1 fires, and it is
                            // then consumed.
                            if (((Battler)target).Result.ExcessDamage != 0
                                && action.ActionType == ActionType.Item
                                && itemData.GetUseItem(action.ActionID).Category
                                    == UseItemCategory.Food)
                            {
                                var inventory = ((PlayCharacter)target).Inventory;
                                for (var i = 1; i < inventory.Length; ++i)
                                {
                                    if (inventory[i] == null)
                                        continue;
                                        
                                    if (PassiveEffect.FindPassives(
                                            ((UseItem)inventory[i]).Passives(), 
                                            PassiveEffectType.MaxHpUpExcessRecovery, 
                                            PassiveEffectTrigger.ExcessRecovery).
                                            Count >= 1)
                                    {
                                        yield return InvokePassiveEffect(
                                            ((Battler)target), 
                                            ((UseItem)inventory[i]).Passives(), 
                                            PassiveEffectType.MaxHpUpExcessRecovery, 
                                            PassiveEffectTrigger.ExcessRecovery);
                                        
                                        ((PlayCharacter)target).ConsumeItem(i);
                                        break;
                                    }
                                }
                            }
                        }

                        break;
                    case UseEffectType.Revival:
                    case UseEffectType.AddState:
                    case UseEffectType.PowerUp:
                    case UseEffectType.MaxHpUp:
                    case UseEffectType.MaxHpDown:
                    case UseEffectType.GetShield:
                        action.ApplyUseEffect(target, useEffect);
                        break;
                }
            }
        }
        
        // 自身の目の前への敵配置
        foreach (Actor target in action.Targets)
        {
            if (action.IsDirectAttack() && ((Battler)target).Result.HasGuard)
                continue;
            
            // 自身(this)のアクションに設定
            foreach (var useEffect in useEffects)
            {
                switch (useEffect.Type)
                {
                    case UseEffectType.Crush:
                    case UseEffectType.Melt:
                    case UseEffectType.PushOut:
                    case UseEffectType.Freeze:
                        action.ApplyUseEffect(target, useEffect);
                        break;
                }
            }
        }

        foreach (Actor target in action.Targets)
        {
            if (action.IsDirectAttack() && ((Battler)target).Result.HasGuard)
                continue;
            
            foreach (var useEffect in useEffects)
            {
                switch (useEffect.Type)
                {
                    case UseEffectType.GetItem:
                    case UseEffectType.Pass:
                    case UseEffectType.BlackPass:
                        action.ApplyUseEffect(target, useEffect);
                        break;
                }
            }
        }
        
        // ワープアイテム
        foreach (var target in action.Targets)
        {
            foreach ( var useEffect in useEffects)
            {
                // Steal effects are applied in the same pass as warps. Unlike the passes above,
                // this one does not skip guarded targets.
                if (useEffect.Type == UseEffectType.StealMoney
                    || useEffect.Type == UseEffectType.StealItem)
                {
                    action.ApplyUseEffect(target, useEffect);
                    continue;
                }
                
                if (useEffect.Type != UseEffectType.Warp)
                    continue;
                
                SoundManager.Instance.PlaySE("アイテム獲得2");
                yield return StartCoroutine(target.BlinkCorutine(3, 0.2f));

                // 消滅処理
                target.IsVisible = false;
                
                // 残り半分のエリアに出現させる
                var mapSearcher = new MapSearcher();
                // The placeable area is built with a third of the map height, using integer
                // division, so a map 30 tiles high passes 10.
                mapSearcher.BuildPlaceableArea(target, 
                    autoTilemap.Height / 3);
                
                Vector2Int targetPos;
                int id;
                // Tiles are drawn at random until Place succeeds. A tile that can't be used is
                // dropped; once none is left, the target stays where it was.
                do
                {
                    id = UnityEngine.Random.Range(0, 
                        mapSearcher.TargetArea.Count);
                    targetPos = mapSearcher.TargetArea[id];
                } while (!target.Place((Vector3Int)targetPos)
                    && mapSearcher.TargetArea.Remove(targetPos) && mapSearcher.TargetArea.Count > 0);

                // This pause uses real time, so Time.timeScale does not affect it.
                yield return new WaitForSecondsRealtime(0.2f);
                
                // 出現処理
                target.IsVisible = true;
                yield return StartCoroutine(target.BlinkCorutine(3, 0.2f));
            }
        }
        
        // ActiveSkillを取得
        var activeSkills = UseEffect.FindUseEffects(useEffects,
            UseEffectType.ActiveSkill);
        foreach (var activeSkill in activeSkills)
        {
            // ApplyUseEffect on the subject comes first and AddAction is read afterwards. Each
            // skill runs as a nested InvokeAction.
            action.ApplyUseEffect(action.Subject, activeSkill);
            yield return InvokeAction(action.AddAction);
        }
        
        // 弾の射出処理
        // 一度によ弾をはじかれると操作性を保てないのでそれ以外は処理しない
        var shotEffects = UseEffect.FindUseEffects(useEffects, UseEffectType.Shot);
        foreach (var shotEffect in shotEffects)
        {
            // Only Front and TwoSide ranges fire bullets. If no bullets exist, the wait below ends
            // at once, because 0 dead bullets equals a count of 0.
            if (action.GetRangeParameter().Type == RangeType.Front)
                bulletManager.FrontShot(shotEffect.Value, action);
            
            else if (action.GetRangeParameter().Type == RangeType.TwoSide)
                bulletManager.SideShot(shotEffect.Value, action);
            
            // 撃った弾が消えるのを待つ
            while (true)
            {
                var destCnt = 0;
                foreach (var bullet in bulletManager.Bullets)
                {
                    if (bullet.IsDead)
                        destCnt++;
                }
                
                // The loop ends only when every listed bullet reports IsDead, checking once per
                // frame.
                if (bulletManager.Bullets.Count == destCnt)
                    break;
                
                yield return null;
            }
            
            // 反射した分で消えなかった弾を削除する
            var bullets = bulletManager.Bullets.ToArray();
            for (int i = 0; i < bullets.Length; i++)
            {
                var bullet = bullets[i];
                // After all bullets have stopped, each bullet's own action runs in turn and the
                // bullet is destroyed. The list is pruned afterwards, because Destroy takes effect
                // later in the frame.
                yield return InvokeAction(bullet.Action);
                Destroy(bullet.gameObject); 
            }
            
            // 残った弾リストを空にする
            bulletManager.Bullets.RemoveAll(x => x == null || x.IsDead);
        }
        
        // 敵生成リスト
        List<Actor> monsterSummonActors = 
            new List<Actor>();
        // モンスター召喚処理
        var monsterSummonEffects = UseEffect.FindUseEffects(useEffects,
            UseEffectType.MonsterSummon);
        
        foreach (var monsterSummonEffect in monsterSummonEffects)
        {
            var mapSearcher = new MapSearcher();
            var range = action.GetRangeParameter();
            var pos = (Vector2Int)action.Subject.GridPosition;
            
            // 範囲の下限から検索し場所が空いていたら処理開始
            // 自分を中心として上限まで広げていく
            for (var i = range.MinDistance; i <= range.MaxDistance; i++)
            {
                // The search widens one step at a time from MinDistance. With MinDistance 1 and
                // MaxDistance 3, it tries outer limits 1, 2 and 3 and places a single enemy of id
                // Value in the first band that has a free cell. If no band has one, nothing is
                // summoned.
                mapSearcher.BulidPlaceableAroundArea(ActorType.Enemy, pos, 
                    range.MinDistance, i);
                
                if (mapSearcher.TargetArea.Count < 1)
                    continue;
                
                monsterSummonActors.AddRange(enemyManager.Place(
                    mapSearcher.TargetArea, 1, monsterSummonEffect.Value));
                
                break;
            }
        }
        
        // One system effect is played for all the enemies summoned by this action together.
        if (monsterSummonActors.Count > 0)
            effectManager.PlaySystemEffect(2, monsterSummonActors);
        
        yield return null;
    }

    /// <summary>
    /// パッシブエフェクト反映
    /// </summary>
    private IEnumerator InvokePassiveEffect(Battler subject, 
        List<PassiveEffect> passives, PassiveEffectType type, 
        PassiveEffectTrigger trigger)
    {
        // Filters passives by type and trigger, then applies each one to the subject. RecoilDamage
        // then shows the subject's own positive damage and records the subject as its own source.
        // ActiveSkill runs one new skill action per passive, using the passive's Value as the
        // skill ID, through InvokeAction. Other types are only applied.
        var passiveEffects = PassiveEffect.FindPassives(
            passives, type, trigger);

        // すべてのパッシブスキルで効果トリガー共通処理
        if (passiveEffects.Count == 0)
            yield break;
        
        foreach (var passiveEffect in passiveEffects)
            subject.Action.ApplyPassiveEffect(subject, passiveEffect);
        
        switch (type)
        {
            case PassiveEffectType.RecoilDamage:
                if (subject.Result.Damage <= 0) 
                    break;
                
                subject.Result.Source = subject;
                effectManager.DamagePopUp(subject.Result.Damage, 
                    subject.transform.position);
                break;
            
            case PassiveEffectType.ActiveSkill:
                foreach (var passive in passiveEffects)
                {
                    var action = new GameAction(subject);
                    action.SetAction(ActionType.Skill, passive.Value);
                    action.MakeTargets();
                    yield return InvokeAction(action);
                }
                break;
        }
    }
    
    /// <summary>
    /// 結果メッセージ生成
    /// </summary>
    private List<string> MakeActionResultMassage(GameAction action)
    {
        // Builds the log lines in a fixed order: drain, target results, the player's new states,
        // kills and stat gains, revival, weapon break, curse damage when the player acted, and
        // freezing.
        var result = new List<string>();

        if (action.GetDamageParameter().Type == DamageType.Drain)
        {
            // A negative Damage on the subject's result means HP was gained, the same sign that
            // recovery uses below.
            if (((Battler) action.Subject).Result.Damage < 0)
            {
                var beName = ((Battler) action.Subject).BaseParameter.Name;
                result.Add(beName + "はHPをすいとった!");
            }
        }
        
        result.AddRange(MakeActionResultTargetMassage(action));
        result.AddRange(MakeResultStateMassage(player.Unit));
        result.AddRange(MakeResultKilledMassage());
        
        var acResult = player.Unit.Result;

        // Index 0 of the player's AddState produces the revival line.
        if (acResult.AddState[0])
            result.Add("ふっかつした!");

        if (acResult.IsWeaponBroken)
        {
            result.Add("ブキがこわれた");
            // The flag is cleared once it has been reported, so the weapon break appears in only
            // one message.
            acResult.IsWeaponBroken = false;
        }
        
        if(action.Subject.GetType() == typeof(PlayCharacter))
        {
            if(acResult.Damage > 0)
                result.Add("ノロイ　HP-" + acResult.Damage);
            else if (acResult.Damage < 0 && acResult.HasRegenerate)
                result.Add("ノロイ　HP+" + (-acResult.Damage));
        }

        foreach (var enemy in enemyManager.EnemyList)
        {
            // One freeze line is added no matter how many enemies were frozen.
            if (enemy.Result.AddState[Battler.GetFrozenStateID()])
            {
                result.Add("こおりづけにした!");
                break;
            }
        }

        return result;
    }

    private List<string> MakeActionResultTargetMassage(GameAction action)
    {
        var result = new List<string>();
        
        // Only the first target whose type derives from Battler is reported; IsSubclassOf is false
        // for Battler itself. An empty target list, or no such target, yields no lines.
        var targetActors = action.AllTargets();
        if (targetActors.Count == 0)
            return result;
        
        //対象者
        var target = (Battler) targetActors.Find(x =>
            x.GetType().IsSubclassOf(typeof(Battler)));

        if (target == null)
            return result;

        if (target.Result.HasGuard)
            result.Add("ガードした!");

        if (target.Result.HasProtected)
            result.Add("ダメージをふせいだ!");

        if (target.Result.ProtectState[Battler.GetConfusionStateID()])
            result.Add("こんらんをガードした!");

        if (target.GetType() == typeof(PlayCharacter))
        {
            if (action.UseEffects.Find(
                    x=> x.Type == UseEffectType.Recovery) != null)
            {
                if (target.Result.HasRecovery)
                {
                    // Recovery is stored as negative damage. Damage of -12 reads as 12 recovered,
                    // and 0 reports that nothing was recovered.
                    var value = -target.Result.Damage;
                    if (value == 0)
                        result.Add("かいふくできなかった!");
                    else
                        result.Add("HPが" + value + "かいふくした");
                }
                
                else if (target.Result.Damage == 0)
                    result.Add("かいふくできなかった!");
            }

            // The max HP line appears only for Attack actions. The sign of the change chooses
            // between the raised and lowered wording.
            if (target.Result.MaxHp != 0 && action.ActionType == ActionType.Attack)
            {
                if (target.Result.MaxHp > 0)
                    result.Add("さいだいHPがあがった!");

                else
                    result.Add("さいだいHPがさがった!");
            }

            if (target.Result.WeaponATK != 0)
            {
                if (target.Result.WeaponATK > 0)
                    result.Add("ぶきのATKがあがった!");

                else
                    result.Add("ぶきのATKがさがった!");
            }

            if (target.Result.WeaponDCY != 0)
            {
                if (target.Result.WeaponDCY > 0)
                    result.Add("ぶきのDCYがあがった!");

                else
                    result.Add("ぶきのDCYがさがった!");
            }

            if (target.Result.Coin != 0)
            {
                // Stolen coins appear as a negative Coin and are shown as positive, so -30 becomes
                // 30. A coin change without a StealMoney effect is not reported.
                if(action.UseEffects.Any(
                       x=> x.Type == UseEffectType.StealMoney))
                    result.Add((target.Result.Coin * -1) + "Gぬすまれた!");
            }

            if (target.Result.GainItemID != 0)
            {
                // A GainItemID of 0 means nothing was gained. Otherwise, the name is looked up
                // among the use items.
                var name = itemData.UseItems.Find(x => 
                    x.ID == target.Result.GainItemID).Name;
                result.Add(name + "をてにいれた!");
            }

            if (target.Result.HasfoundStairs)
                result.Add("かいだんをはっけんした!");

            if (target.Result.HasfoundTrap)
                result.Add("トラップをはっけんした!");

            if (target.Result.Shield >= 1)
                result.Add("シールドを" + target.Result.Shield 
                                         + "かくとくした!");
            
            if (target.Result.IsItemStolen)
                result.Add("アイテムをぬすまれた!");

            if (target.Result.IsItemStealFailed)
            {
                var beName = ((Battler) target.Result.Source)
                    .BaseParameter.Name;
                result.Add(beName + "のぬすみ!");
                result.Add("しかしなにももっていなかった!");
            }
        }

        return result;
    }
    
    /// <summary>
    /// 状態名前取得処理
    /// </summary>
    private List<string> MakeResultStateMassage(Battler battler)
    {
        var result = new List<string>();
        
        // Walks the state IDs above the death state up to the end of States. For each state newly
        // added by this action, it adds the duration with a floor or turn suffix taken from
        // StateData, followed by each of the state's passive messages; for example, a
        // floor-lasting state with Turn 3 adds 3フロア.
        for (var i = Battler.GetDeathStateID() + 1; 
             i < battler.States.Length; ++i)
        {
            if (battler.Result.AddState[i])
            {
                // 状態データからデータ取得
                var turn = stateData[i].Turn;
                
                // 状態名
                if (stateData[i].LastsType == StateLastsType.Floor)
                    result.Add(turn + "フロア");
                else
                    result.Add(turn + "ターン");
                
                // パッシブメッセージ
                foreach(var passive in stateData[i].Passives)
                    result.Add(passive.GetMessage());
            }
        }
        
        return result;
    }
    
    /// <summary>
    /// 倒された名前取得処理
    /// </summary>
    private List<string> MakeResultKilledMassage()
    {
        var result = new List<string>();
        
        // Counts the enemies that gained the death state in this action with the player as source.
        // Two or more give one generic line, and exactly one is named.
        var killedEnemys = enemyManager.EnemyList.
            FindAll(x => x.Result.AddState[Battler.GetDeathStateID()])
            .FindAll(x => x.Result.IsSourcePlayCharacter());

        if (killedEnemys.Count == 0)
            return result;

        if (killedEnemys.Count > 1)
            result.Add("まものをたおした!");
        else if (killedEnemys.Count == 1)
        {
            var enemyParam = (EnemyParameter)killedEnemys[0].BaseParameter;
            result.Add(enemyParam.Name + "をたおした!");
        }
        
        // Stat gains recorded by DeathAction are joined with と in the order max HP, ATK, DCY, so
        // gains in max HP and ATK read さいだいHPとATKがあがった!. With no gain and MaxHP under 99, a
        // no-increase line is added; at 99 or above, nothing is added.
        var resultMassage = "";
        var pResult = player.Unit.Result;
        if (pResult.MaxHp > 0)
            resultMassage += "さいだいHP";

        if (pResult.AttackPower > 0)
        {
            if (resultMassage != "")
                resultMassage += "と";
            
            resultMassage += "ATK";
        }

        if (pResult.Durability > 0)
        {
            if (resultMassage != "")
                resultMassage += "と";
            
            resultMassage += "DCY";
        }

        // 内容はなにか画一化
        if (resultMassage != "")
        {
            result.Add(resultMassage + "があがった!");
        }
        // 99なのは切りのいい数字という感覚的な問題
        else if (player.Unit.MaxHP < 99)
        {
            result.Add("さいだいHPはふえなかった");
        }
        
        return result;
    }

    /// <summary>
    /// ギブアップ確認
    /// </summary>
    private IEnumerator ConfirmGiveup()
    {
        SoundManager.Instance.PlaySE("セレクト1");
        
        string text = "\n\nギブアップしますか?";
        // The confirm coroutine runs nested, and its Current is then read as the choice. Accepting
        // records the give-up on both the player and the snapshot and ends the game. Declining
        // reopens input.
        var confirm = WindowManager.instance.AnimatedConfirmCoroutine(
            text, "はい", " いいえ");
        yield return confirm;

        if ((bool) confirm.Current)
        {
            player.IsGiveUp = true;
            _restartData.isGiveUp = player.IsGiveUp;
            _gamePhase = GamePhases.GameEnd;
        }
        else
            player.CommandState = Player.CommandStates.Accept;
    }

    /// <summary>
    /// 次の階確認
    /// </summary>
    private IEnumerator ConfirmNextFloor()
    {
        var text = "\n\nかいだんをおりますか?";
        
        var confirm = WindowManager.Instance.AnimatedConfirmCoroutine(
            text, "はい", " いいえ");
        yield return confirm;

        // Accepting sets FloorEnd, which BattlePhase checks right after MoveStep. Declining leaves
        // the phase unchanged, so the battle goes on to Attack2.
        if ((bool) confirm.Current)
        {
            SoundManager.Instance.PlaySE("階段");
            _gamePhase = GamePhases.FloorEnd;
        }
    }
    
    /// <summary>
    /// 宝箱を開ける確認
    /// </summary>
    private IEnumerator ConfirmOpenTreasureBox()
    {
        // The actor in front is assumed to be a TreasureBox. A box that is already open resets
        // both command states to Accept and asks nothing.
        var treasureBox = (TreasureBox)player.Unit.FrontActor;

        if (treasureBox.IsOpen)
        {
            player.CommandState = Player.CommandStates.Accept;
            player.Unit.CommandState = Actor.CommandStates.Accept;
            
            yield break;
        }

        // The label defaults to アイテム and is replaced for weapons and for food, potion, scroll and
        // charm use items. Any other category keeps the default.
        var kind = "アイテム";

        if (treasureBox.Item.GetType() == typeof(WeaponItem))
        {
            kind = "ぶき";
        }
        else
        {
            var useItem = (UseItemParameter)treasureBox.Item.BaseParameter;

            if (useItem.Category == UseItemCategory.Food)
            {
                kind = "たべもの";
            }
            else if (useItem.Category == UseItemCategory.Potion)
            {
                kind = "ポーション";
            }
            else if (useItem.Category == UseItemCategory.Scroll)
            {
                kind = "まきもの";
            }
            else if(useItem.Category == UseItemCategory.Charm)
            {
                kind = "おまもり";
            }
        }
        
        var text = "\n" + kind + "のようだ\n\nたからばこをあけますか?";
        
        var confirm = WindowManager.Instance.AnimatedConfirmCoroutine(
            text, "はい", " いいえ");
        yield return confirm;

        if ((bool)confirm.Current)
        {
            // Accepting moves to Event, and MainCoroutine then runs StartOpenTreasureBox.
            _gamePhase = GamePhases.Event;
        }
        else
        {
            player.CommandState = Player.CommandStates.Accept;
            player.Unit.CommandState = Actor.CommandStates.Accept;
        }

        yield return null;
    }

    /// <summary>
    /// 宝箱開ける
    /// </summary>
    IEnumerator StartOpenTreasureBox()
    {
        var TreasureBox = (TreasureBox)player.Unit.FrontActor;
        
        TreasureBox.Open();

        // The full-inventory check applies only to non-instant use items. When IsUseItemEmpty is
        // false, the box is closed again and the turn still passes on through enemy movement from
        // CommandSelect.
        if (TreasureBox.Item.GetType() == typeof(UseItem) && 
            ((UseItemParameter)TreasureBox.Item.BaseParameter).Type != 
            ItemType.Instant && 
            !player.Unit.IsUseItemEmpty())
        {
            WindowManager.instance.BattleLogShow("アイテムがいっぱいだ!");

            yield return new WaitForSeconds(2.0f);

            TreasureBox.Close();
            
            GamePhase = GamePhases.Battle;
            _battleStep = BattleSteps.CommandSelect;
            yield break;
        }
        
        // /アイテム入手演出/
        TreasureBox.StartItemPopUp();

        SoundManager.Instance.PlaySE("アイテム獲得2", 30f);
        
        // 入手演出 + ポップアップ再生
        yield return new WaitForSeconds(1.2f);

        var playCharacter = player.Unit;
        
        // アイテムを入手
        if (TreasureBox.Item.GetType() == typeof(WeaponItem))
        {
            // A weapon replaces whatever is in slot 0. The equip message lists the new weapon's
            // passives.
            playCharacter.DiscardItem(0);
            playCharacter.GainItem(TreasureBox.Item);
            
            GamePhase = GamePhases.Battle;
            _battleStep = BattleSteps.CommandSelect;
            
            // ぶきが壊れた時用にメッセージ型にしている
            var msgList = new List<string>();
            msgList.Add(TreasureBox.Item.BaseParameter.Name 
                        + "をそうび");
            // パッシブスキルの有無でメッセージ表示
            foreach (var passive in playCharacter.EquipWeapon().Passives())
            {
                msgList.Add(passive.GetMessage());
            }
            WindowManager.Instance.BattleLogShow(msgList);
        }
        else if (TreasureBox.Item.GetType() == typeof(UseItem))
        {
            if (((UseItemParameter) TreasureBox.Item.BaseParameter).Type ==
                ItemType.Instant)
            {
                // An instant item is not stored. It becomes the player's action, the battle starts
                // at Attack1 so it takes effect this turn, and the item is marked discovered.
                playCharacter.Action.SetAction(ActionType.Item, 
                    TreasureBox.Item.BaseParameter.ID);
                playCharacter.Action.MakeTargets();

                playCharacter.Command = BattleCommand.Action;
            
                GamePhase = GamePhases.Battle;
                _battleStep = BattleSteps.Attack1;
                
                // その場で使うので発見済みかつどのような効果か
                // 示すなど対策を講じました。あるとあとの発見の喜びが
                // 失われるのでおそらくは発見済みでの使用はあると考えます
                player.PlayRecord.UpdateDiscovered(
                    PlayRecord.DiscoveredItemName.Item, 
                    TreasureBox.Item.BaseParameter.ID, true);
            }
            else
            {
                playCharacter.GainItem(TreasureBox.Item);

                GamePhase = GamePhases.Battle;
                _battleStep = BattleSteps.CommandSelect;
            }
        }

        yield return null;
    }

    private IEnumerator ConfirmPrayStatue()
    {
        var statue = (Statue)player.Unit.FrontActor;

        var name = statue.BaseParameter.Name;
        // The skill name shown comes from the skill entry for the statue's SkillID.
        var skillName = skillData[statue.BaseParameter.SkillID].Name;

        var text = "\n" + name + "のぞうがある\n";

        // 1機所持金に比例して値段がつり上がる
        // 所持金 / x
        // ゲーム終盤にかけアイテムを使わず手放すと所持金が増え、
        // 100にするとお祈りを強制できるようになるのでバランス調整は必要
        // (現状の方法だと99Gで対応できるようになってる)
        int cost = 1 + Mathf.Clamp(player.Unit.Coins / 15, 0, 99); 
        // The quoted cost is 1 plus the coins divided by 15, using integer division, with the
        // quotient capped at 99. So 100 coins give 7, 0 coins give 1, and 1485 coins or more give
        // 100.
        text += "\n" + cost + "Gで" + skillName + "をうけますか?";

        var confirm = WindowManager.Instance.AnimatedConfirmCoroutine(
            text, "はい", " いいえ");
        yield return confirm;
        
        if ((bool)confirm.Current)
        {
            _gamePhase = GamePhases.Event;
        }
        else
        {
            player.CommandState = Player.CommandStates.Accept;
            player.Unit.CommandState = Actor.CommandStates.Accept;
        }

        yield return null;
    }
    
    private IEnumerator StartPrayStatue()
    {
        var statue = (Statue)player.Unit.FrontActor;
        
        // 石像のスキルを実行
        yield return StartAction(statue);
        
        // The cost is calculated again after the statue's skill has run, from the coins held at
        // that point. It is deducted through CountGainCoin with a negative amount.
        int cost = 1 + Mathf.Clamp(player.Unit.Coins / 15, 0, 99);
        player.Unit.CountGainCoin(-cost);

        GamePhase = GamePhases.Battle;
        _battleStep = BattleSteps.CommandSelect;

        yield return null;
    }

    private IEnumerator CofirmContinue()
    {
        // The answer is stored in IsContinued, which FloorEndPhase reads to choose between the
        // support event and the game end.
        var confirm = WindowManager.Instance.ConfirmTLCoroutine(5);
        yield return confirm;
        
        if((bool) confirm.Current)
            player.IsContinued = true;
        else
            player.IsContinued = false;
        
        yield return null;
    }

    /// <summary>
    /// サポートイベント
    /// </summary>
    private IEnumerator SupportEventCoroutine()
    {
        // When the player already has a weapon and IsUseItemEmpty is false, there is nothing to
        // give, so the screen just fades out.
        if (!player.Unit.IsUseItemEmpty() 
            && (player.Unit.IsEquipWeapon()))
        {
            yield return TransitionEffects.Instance.FadeOutCoroutine(0.5f);
            yield break;
        }
        
        var candidateIDs = new List<int>();
        // Weapon gifts are candidates only when no weapon is equipped. Other gifts are candidates
        // only when IsUseItemEmpty is true.
        foreach (var data in supportData.List)
        {
            if (data.giveItem.Category == ItemCategory.Weapon)
            {
                if (!player.Unit.IsEquipWeapon())
                    candidateIDs.Add(data.ID);
            }
            else if (player.Unit.IsUseItemEmpty())
                candidateIDs.Add(data.ID);
        }

        // One time in four, when Random.Range(0, 100) is below 25, the last candidate is chosen.
        // Otherwise Random.Range(0, Count - 1) excludes the last index, so with four candidates it
        // picks 0, 1 or 2.
        var supportID = -1;

        // 確定系
        if (UnityEngine.Random.Range(0, 100) < 25)
            supportID = candidateIDs[candidateIDs.Count - 1];
        else
            supportID = candidateIDs[UnityEngine.Random.Range(
                    0, candidateIDs.Count - 1)];
        // The chosen ID is saved at once, so quitting before the continue finishes lets Init
        // regrant the item through RestartCotinueEvent.
        _restartData.continueSupportID = supportData[supportID].ID;
        
        var giveItemTag = supportData[supportID].giveItem;
        var item = Item.Create(giveItemTag.Category, giveItemTag.ID);
        
        // アクター生成
        var support = objectManager.CreateClone(
            objectManager.ActorPrefab, "Actor");
        // The support actor starts six cells to the right of the player and walks five cells left,
        // ending beside the player. WaitUntil returns as soon as IsGridMoving is true.
        var pos = player.Unit.GridPosition + new Vector3Int(6, 0, 0);
        support.SetGridPosition(pos);
        support.Init();
        // 移動スピードを変更する
        
        support.Animator.runtimeAnimatorController = 
            supportData[supportID].AnimatorOVController;
        
        var spriteRenderer = support.GetComponent<SpriteRenderer>();
        spriteRenderer.sortingLayerName = "Player";
        support.MoveSpeed = 3;
        support.HasThroughable = true;
        support.SpriteDirect = Direct.Left;
        support.GridMove(Direct.Left, 5);
        yield return new WaitUntil(()=> support.IsGridMoving);
        
        yield return new WaitForSeconds(0.2f);
        
        // エフェクトを出す
        SoundManager.Instance.PlaySE("宝箱");
        effectManager.ItemPopUp(item.BaseParameter.Icon, 
            player.Unit.transform.position);

        SoundManager.Instance.PlaySE("アイテム獲得2", 30f);
        
        // 入手演出 + ポップアップ再生
        yield return new WaitForSeconds(1.2f);
        
        // The item is given after the popup delay. A job box also sets IsCarryingJobBox on both
        // the player and the snapshot.
        player.Unit.GainItem(item);
        
        if (giveItemTag.Category == ItemCategory.UseItem
            && ItemData.GetUseItem(giveItemTag.ID).Category 
            == UseItemCategory.JobBox)
        {
            player.IsCarryingJobBox = true;
            _restartData.isCarryingJobBox = player.IsCarryingJobBox;
        }

        // The support actor is destroyed only after the fade-out, so it stays visible until the
        // screen is covered.
        yield return TransitionEffects.Instance.FadeOutCoroutine(0.5f);
        
        // アクターをクリーンアップ
        Destroy(support.gameObject);
    }
    
    /// <summary>
    /// アイテムを使うか確認する選択肢
    /// </summary>
    private IEnumerator ConfirmUseItem()
    {
        var pc = player.Unit;
        var item = (UseItem)pc.SelectItem();

        // With no item selected, the coroutine returns without changing the command states.
        if (item == null)
            yield break;
        
        // The description is laid out one text line at a time, with blank lines between. A
        // one-line text gets an extra leading newline so the buttons sit lower; for example, A
        // becomes \n\nA\n.
        var itemArray = item.BaseParameter.Text.Split("\n");
        var text = "";
        
        // 説明が一行ならyesのマスを１段下げる
        if (itemArray.Length == 1)
        {
            text = "\n";
        }
        
        foreach (var msg in itemArray)
            text += "\n" + msg + "\n";

        var yesText = "";
        
        // An item that CanUse rejects can still be thrown away, so the same dialog offers either
        // つかう or すてる.
        if (item.CanUse()) 
            yesText = "\u3000つかう";
        else
            yesText = "\u3000すてる";
        
        var confirm = WindowManager.Instance.AnimatedConfirmCoroutine(
            text, yesText, "\u3000やめる");
        yield return  confirm;
        
        if ((bool) confirm.Current)
        {
            if (item.CanUse())
            {
                // Using the item starts the battle at Attack1, so it acts this turn. The UI
                // selection is then cleared.
                pc.Action.SetAction(ActionType.Item, item.BaseParameter.ID);
                pc.Action.MakeTargets();

                pc.Command = BattleCommand.Action;

                GamePhase = GamePhases.Battle;
                _battleStep = BattleSteps.Attack1;
        
                // イベントシステムの選択を解除する
                // 使用した消費アイテムがボタンUIとなっているため実行する
                EventSystem.current.SetSelectedGameObject(null);
            }
            else
            {
                // The inventory index is SelectItemIndex plus 1, because use items start at slot
                // 1. A successful discard uses up the turn but enters at CommandSelect, so the
                // player takes no action. A refused discard logs すてられない and reopens input.
                if (pc.DiscardItem(pc.SelectItemIndex + 1))
                {
                    pc.Command = BattleCommand.Action;

                    GamePhase = GamePhases.Battle;
                    _battleStep = BattleSteps.CommandSelect;
            
                    EventSystem.current.SetSelectedGameObject(null);
                }
                else
                {
                    WindowManager.Instance.BattleLogShow("すてられない");
                    player.CommandState = Player.CommandStates.Accept;
                    pc.CommandState = Actor.CommandStates.Accept;
                }
            }
        }
        else
        {
            // 選択肢窓をが閉じられた後はコマンドを受け付けるように変更する
            player.CommandState = Player.CommandStates.Accept;
            pc.CommandState = Actor.CommandStates.Accept;
        }
    }

    /// <summary>
    /// 死亡判定処理
    /// </summary>
    private IEnumerator StateBasedAction()
    {
        // 状態変化で倒される
        yield return DeathAction(player.Unit);

        // Deaths are settled for the player first, then for each enemy, using a copy of EnemyList.
        foreach (var enemy in enemyManager.EnemyList.ToList())
            yield return DeathAction(enemy);

        // 装備武器を失う
        if (player.Unit.IsEquipWeapon()
            && player.Unit.EquipWeapon() != null)
            player.Unit.BreakEquipWeapon();
            
        // 死亡判定
        if (player.Unit.IsDeathState())
        {
            // The snapshot is saved before the three-second pause and again after all items are
            // discarded, so quitting during the pause keeps a save that still lists the items.
            UpdateRestartData();
            
            yield return new WaitForSeconds(3.0f);
            
            // 全てのアイテム喪失させる
            player.Unit.InventoryItem();
            player.Unit.DiscardAllItem();
            
            UpdateRestartData();
            
            // Setting the break request together with FloorEnd stops the remaining battle steps
            // and sends control to FloorEndPhase for the continue decision.
            RequireBreakBattleStep = true;
            GamePhase = GamePhases.FloorEnd;
        }
        else if (enemyManager.HasDiedLastBoss()) // ボスわ倒した
        {
            // When the last boss dies, every remaining enemy gets the death state and the Die
            // animation. The game then ends as a clear after three seconds.
            foreach (var enemy in enemyManager.EnemyList.ToList())
            {
                enemy.AddState(Battler.GetDeathStateID());
                enemy.Animator.SetTrigger("Die");
            }
            yield return new WaitForSeconds(3.0f);

            player.HasDefeatedLastBoss = true;
            RequireBreakBattleStep = true;
            
            GamePhase = GamePhases.GameEnd;
        }
    }
    
    private void RemoveBattler()
    {
        // 死亡している敵キャラを消す
        foreach (var enemy in enemyManager.EnemyList)
        {
            // Dead enemies are destroyed and then removed from the list. Null entries are dropped
            // too, because destroyed objects compare equal to null.
            if (enemy.IsDeathState())
                Destroy(enemy.gameObject);
        }

        // 死亡している敵キャラを空にする
        enemyManager.EnemyList.RemoveAll(x => x == null || x.IsDeathState());
    }
    
    /// <summary>
    /// 死亡アクション
    /// </summary>
    /// <returns></returns>
    private IEnumerator DeathAction(Battler subject)
    {
        // Only HP of exactly 0 counts as death here, and all states are removed first. If the
        // player holds, in slot 1 or later, an item with a Revive-on-death passive, the death
        // animation plays, that passive revives the player, the item is used up, and the method
        // returns without adding the death state.
        if (subject.HP == 0)
        {
            subject.RemoveAllState();

            var stateID = Battler.GetDeathStateID();
            
            // プレイヤーの場合は特別剪定
            if (subject.GetType() == typeof(PlayCharacter))
            {
                // 復活アイテムがあるかどうか
                for (var i = 1; i < ((PlayCharacter) subject).Inventory.Length; ++i)
                {
                    var item = ((PlayCharacter) subject).Inventory[i];
                    if (item == null)
                        continue;

                    var passives = ((UseItemParameter) item
                        .BaseParameter).PassiveEffects;
                        
                    if (PassiveEffect.FindPassives(
                        passives, 
                        PassiveEffectType.Revive, 
                        PassiveEffectTrigger.Death).Count >= 1)
                    {
                        subject.Animator.Play("Death");
                        yield return new WaitForSeconds(1.0f);

                        // 場合復活効果
                        yield return InvokePassiveEffect(subject, passives, 
                            PassiveEffectType.Revive, 
                            PassiveEffectTrigger.Death);
            
                        ((PlayCharacter)subject).ConsumeItem(i);
                        subject.Animator.Play("Move");
                        
                        yield break;
                    }
                }
            }

            // 死亡セット
            if (subject.GetType() == typeof(PlayCharacter))
            {
                // Player death stops the music, records the death state in both Result and the
                // state list, and blacks out the view.
                SoundManager.Instance.StopBGM();
                
                subject.Result.SetAddState(stateID);
                subject.AddState(stateID);
                subject.Animator.SetTrigger("Die");
                player.Visibility.Blackout();
                
                SoundManager.Instance.PlaySE("死亡2");
            }
            else if (subject.GetType() == typeof(Enemy))
            {
                var enemy = (Enemy) subject;
                // ダメージ後の更新
                // 死んだら経験値追加
                var result = subject.Result;

                // ラストボスが時洞れるときはこのフェイズはスルーする
                if (player.Unit.IsDeathState() && enemy.IsLastBoss())
                {
                    // While the player is dead, a last boss at 0 HP is set back to 1 HP and stays
                    // alive.
                    subject.HP = 1;
                    yield break;
                }

                result.SetAddState(stateID);
                subject.AddState(stateID);

                // 死ぬ際にBossDeathは特別演出
                if (enemy.IsBoss() && !enemyManager.hasBoss())
                {
                    // IsBossDead is raised and the music stops when this death leaves hasBoss
                    // reporting no boss.
                    enemyManager.IsBossDead = true;
                    SoundManager.Instance.StopBGM();
                }
                
                if (enemy.IsLastBoss())
                {
                    // The last boss waits for its system effect to finish before playing its death
                    // animation directly. Other enemies use the Die trigger.
                    effectManager.PlaySystemEffect(3, enemy.transform.position,
                        true);
                    yield return new WaitUntil(()
                        => !effectManager.IsEffectPlayed());
                    subject.Animator.Play("Death");
                }
                else
                    subject.Animator.SetTrigger("Die");

                // プレイヤー死亡時に倒す技マイナスだったら厄介になりそう
                // プレイヤー死亡時は獲得ブロック
                if(player.Unit.IsDeathState())
                    yield break;
                
                // 経験値獲得
                if (result.IsSourcePlayCharacter())
                {
                    // Rewards go only to kills made by the player: the regenerate-on-knockdown
                    // passive, the enemy's coins, and experience. MaxHP grows only while it is
                    // under 99 before the gain, so 98 plus 5 gives 103. ATK and DCY gains are
                    // exclusive, and ATK takes precedence when both flags are set.
                    var playCharacter = (PlayCharacter) result.Source;

                    yield return InvokePassiveEffect(playCharacter, 
                        playCharacter.AllPassives(), 
                        PassiveEffectType.Regenerate, 
                        PassiveEffectTrigger.KnockDown);
        
                    // 経験値だけ敵を倒す演出部分が終了してから
                    effectManager.PlaySystemEffect(1, subject.transform.position,
                        true);

                    yield return new WaitForSeconds(0.8f);

                    // 所持金
                    var enemyParam = (EnemyParameter)((Enemy)subject).BaseParameter;
                    playCharacter.CountGainCoin(enemyParam.Coin);
                    player.EarnedCoins += enemyParam.Coin;
                    
                    // Exp設定
                    // 99のは切りのいい数字という感覚的な問題
                    if ((enemyParam.ExpTypes & ExperienceTypes.MaxHP) 
                        == ExperienceTypes.MaxHP
                        && playCharacter.MaxHP < 99)
                    {
                        playCharacter.MaxHP += enemyParam.Exp;
                        playCharacter.Result.MaxHp += enemyParam.Exp;
                    }
                        
                    if ((enemyParam.ExpTypes & ExperienceTypes.AttackPower) 
                        == ExperienceTypes.AttackPower)
                    {
                        // ATKやDCYの場合、すでにhpは回復されているため
                        // 回復量の表示をしない処理のためResult.Attackも足す
                        playCharacter.AttackPower += enemyParam.Exp;
                        playCharacter.Result.AttackPower += enemyParam.Exp;
                    }
                    else if ((enemyParam.ExpTypes & ExperienceTypes.Durability) 
                             == ExperienceTypes.Durability)
                    {
                        playCharacter.GainDurability(enemyParam.Exp);
                        playCharacter.Result.Durability += enemyParam.Exp;
                    }

                    // The defeated enemy is marked discovered in the play record.
                    player.PlayRecord.UpdateDiscovered(
                        PlayRecord.DiscoveredItemName.Enemy, 
                        enemyParam.ID, true);
                }
                
                // 50階のボス撃破後、倒した位置に階段を置いてマジックサークルにする
                if (FloorNum == 50 && enemy.IsBoss())
                {
                    objectManager.PlaceStairs(enemy.GridPosition);
                    objectManager.Staircases[0].ChangeToMagicCircle();
                }

                if (enemy.HasDropItem())
                {
                    // A drop is raffled from the enemy's drop list. Weapons always drop. The use
                    // item with ID 4 is withheld when the player has a halo, and ID 29 is marked
                    // discovered as soon as it is raffled, before it is picked up.
                    var dropItem = ItemDropParameter.RaffleItem(
                        ((EnemyParameter)enemy.BaseParameter).DropItems);
                        
                    // 武具ならきほんてきにドロップする
                    bool isActive = true;
                    Item item = null;
                    if (dropItem.Category == ItemCategory.Weapon)
                        item = new WeaponItem(dropItem.ID);
                    else
                    {
                        // 宗教遺物があるならモチモチはドロップしない
                        if(dropItem.ID == 4 && player.Unit.HasHalo())
                            isActive = false;
                        else
                            isActive = true;
                        
                        // モノモノはならもの発見済みに更新
                        if (dropItem.ID == 29)
                        {
                            player.PlayRecord.UpdateDiscovered(
                                PlayRecord.DiscoveredItemName.Item, 
                                dropItem.ID, true);
                        }
                    }

                    if (isActive)
                    {
                        if (item == null)
                            item = new UseItem(dropItem.ID);
                        // The drop is placed on the cell where the enemy died.
                        objectManager.PlaceDropItem(enemy.GridPosition, item);
                    }
                }
                
                // ダメージ後の効果
                // 爆発
                yield return InvokePassiveEffect(subject, subject.AllPassives(), 
                    PassiveEffectType.ActiveSkill, 
                    PassiveEffectTrigger.Death);
                
                // ボスが死ぬる。かつ、ラストバトルじゃない
                if (!player.Unit.IsDeathState() && !enemy.IsLastBoss() 
                                                && enemy.IsBoss())
                {
                    // PlayBGM is called with 1 after a boss that is not the last boss dies while
                    // the player is alive. Death-triggered active skills on the enemy run just
                    // before this, for any kill, including kills not made by the player.
                    SoundManager.Instance.PlayBGM(1);
                }
            }
        }
    }

    /// <summary>
    /// 負け引継ぎイベント
    /// </summary>
    public void ContinueEvent()
    {
        // Revives the player at full MaxHP, clears visibility and turns the unit to face down.
        // Coins are then halved, with the deduction capped at 999, so 45 coins lose 22 and keep
        // 23. One continue is used up, and continueSupportID returns to 0, so Init no longer
        // treats the save as a pending continue.
        player.Unit.Revival(player.Unit.MaxHP);
        player.Visibility.Clear();
        // プレイヤーの向きを初期化するのも必要
        player.Unit.SpriteDirect = Direct.Down;
        
        // 所持金を半分にする
        player.Unit.Coins -= Mathf.Clamp(player.Unit.Coins / 2, 0, 999);
        
        player.IsContinued = false;
        player.ContinueCount--;
        
        _restartData.continueSupportID = 0;
    }

    /// <summary>
    /// 途中でやめた時のイベント
    /// </summary>
    public void RestartCotinueEvent()
    {
        // リスタートデータ中の番号をピックアップ
        int supportID = _restartData.continueSupportID;
        
        // Grants the saved support item again and sets the job box flag when the item is one, then
        // runs the normal continue. Init calls MakeFloor after this.
        var item = Item.Create(
            supportData[supportID].giveItem.Category, 
            supportData[supportID].giveItem.ID);
        player.Unit.GainItem(item);
        
        var giveItemTag = supportData[supportID].giveItem;
        if (giveItemTag.Category == ItemCategory.UseItem
            && ItemData.GetUseItem(giveItemTag.ID).Category 
            == UseItemCategory.JobBox)
        {
            player.IsCarryingJobBox = true;
            _restartData.isCarryingJobBox = player.IsCarryingJobBox;
        }
        
        ContinueEvent();
    }
}
