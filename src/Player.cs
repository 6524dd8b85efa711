/*
 * Holds one run's player-side state (continues, coins earned on the floor, job box delivery,
 * give-up and last-boss flags) and turns Input System actions into commands for itself and for the
 * spawned play character. Init must run first: it finds the camera, tilemap and status panel in
 * the scene, creates the character once from the prefab and builds the visibility overlay.
 * InputCommand acts only while both this object and the character are in Accept, and checks the
 * actions in a fixed priority. It then calls SetCommand, which moves the state out of Accept, so
 * further input is ignored until CommandState is set back to Accept.
 */
using System;
using System.Collections.Generic;
using Game.Data;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    //　カメラオブジェクト
    Camera mainCam;
    //　オートマッピングコンポーネント
    AutoTilemap autoTilemap;
    //　ステータス表示UIパネルコンポーネント
    StatusPanel statusPanel;
    [SerializeField] Game.Data.PlayCharacterData playCharaData;
    [SerializeField] GameObject playCharacterPrefab; // プレイヤーのプレハブオブジェクト
    [SerializeField] GameObject waitFrameEffect; // 待機ターン時の枠のエフェクトオブジェクト
    PlayRecord _playRecord; // プレイレコード
    bool _isGiveUp;         // あきらめてリトライしたか
    int _continueCount;     // コンテニュー可能回数
    bool _isContinued;      // コンテニュー判定
    bool _hasDefeatedLastBoss; // 最終ボスから攻撃を受けて敗北したか
    int _earnedcoins; // フロアごとのコイン取得数
    bool _isCarryingJobBox;    // 仕事の箱を搬送中か
    int _jobBoxDeliveryDistance; // 搬送距離
    /// <summary>
    /// Typed as Battler but created from playCharacterPrefab. Unit and the casts below assume the
    /// prefab's Battler is a PlayCharacter; otherwise the cast throws InvalidCastException.
    /// </summary>
    Battler unit; // ユニットのインスタンス
    // 視界情報
    PlayerVisibility _visibility;
    // プレイヤーの状態
    public enum CommandStates
    {
        Accept,         // 入力受付状態
        EsecutionWait,  // 実行(ターン経過しない)
        EsecutionStay,  // 実行(同じ位置にとどまる)
        Esecution,      // 実行中
        EsecutionEnd,   // 実行終了
        Cancel,         // キャンセル入力
    }
    // プレイヤーのコマンド
    public enum Commands
    {
        None,
        /// <summary>
        /// Walk has the same value as Action, so a switch over Commands cannot list both as
        /// separate cases.
        /// </summary>
        Action, Walk = Action,  // 歩く
        Wait,                   // 待機
        Attack,                 // 攻撃
        Item,                   // アイテム
        Open,                   // 宝箱
        Pray,                   // 祈祷像
        Giveup,                 // あきらめる
    }
    CommandStates _commandState; // コマンドの状態
    Commands _command; // コマンド

    bool _isKeyInput; // キーボード入力フラグ

    // ステータス表示UIパネルコンポーネント
    public StatusPanel StatusPanel
    {
        get { return statusPanel; }
    }
    public GameObject PlayCharacterPrefab
    {
        get { return playCharacterPrefab; }
        set { playCharacterPrefab = value; }
    }
    public GameObject WaitFrameEffect
    {
        get { return waitFrameEffect; }
        set { waitFrameEffect = value; }
    }
    public PlayRecord PlayRecord
    {
        get { return _playRecord; }
        set { _playRecord = value; }
    }
    public bool IsGiveUp
    {
        get { return _isGiveUp; }
        set { _isGiveUp = value; }
    }
    public int ContinueCount
    {
        get { return _continueCount; }
        set {  _continueCount = value; }
    }
    public bool IsContinued
    {
        get { return _isContinued; }
        set { _isContinued = value; }
    }
    // コンティニューチェック
    public bool CanContinue() { if (_continueCount > 0) return true; return false; }
    public bool HasDefeatedLastBoss
    {
        get { return _hasDefeatedLastBoss; }
        set { _hasDefeatedLastBoss = value; }
    }
    public int EarnedCoins
    {
        get { return _earnedcoins; }
        set { _earnedcoins = value; }
    }
    public bool IsCarryingJobBox
    {
        get { return _isCarryingJobBox; }
        set { _isCarryingJobBox = value; }
    }
    public int JobBoxDeliveryDistance
    {
        get { return _jobBoxDeliveryDistance; }
        set { _jobBoxDeliveryDistance = value; }
    }

    // プレイキャラクターのインスタンス
    public PlayCharacter Unit
    {
        get { return (PlayCharacter)unit; }
    }
    // 視界情報
    public PlayerVisibility Visibility
    {
        get { return _visibility; }
        set { _visibility = value; }
    }
    // ステータスパネルのアイテム欄が選択されているか
    public bool IsSelectedItem
    {
        // True only when the EventSystem's current selection is exactly one of the panel's item
        // toggles; a selected child of a toggle does not count. Returns false before Init has
        // found the panel.
        get
        {
            if (!statusPanel) { return false; }
            foreach(Toggle item in statusPanel.ButtonItems)
            {
                if(EventSystem.current.currentSelectedGameObject == item.gameObject)
                {
                    return true;
                }
            }
            return false;
        }
    }
    // プレイヤーの状態のプロパティ
    public CommandStates CommandState
    {
        get { return _commandState;}
        set { _commandState = value; }
    }
    // コマンドのプロパティ
    public Commands Command
    {
        get { return _command;}
        set { _command = value; }
    }
    // コマンドセット関数
    public void SetCommand(Commands command)
    {
        // The command is always stored, but the state only moves from Accept to Esecution. In any
        // other state it is left alone, so a command set during execution does not restart the
        // cycle.
        _command = command;
        if (_commandState == CommandStates.Accept)
        {
            _commandState = CommandStates.Esecution;
        }
    }
    // キーボード入力フラグのプロパティ
    public bool IsKeyInput
    {
        get { return _isKeyInput; }
        set { _isKeyInput = value; }
    }

    /* 初期化 */
    public void Init()
    {
        mainCam = Camera.main;
        // Lookups go by object name. A missing "Grid" or "Panel" makes Find return null, and the
        // GetComponent call then throws NullReferenceException.
        autoTilemap = GameObject.Find("Grid").GetComponent<AutoTilemap>();
        statusPanel = GameObject.Find("Panel").GetComponent<StatusPanel>();
        _continueCount = 1; // コンテニュー可能回数
        IsCarryingJobBox = false;
        // プレイヤーキャラクターの初期化
        if(unit == null)
        {
            // The character is created only when none exists. A later Init keeps the same
            // character and its coins, while the continue count and the job box flag are reset.
            var inst = Instantiate(playCharacterPrefab, transform);
            unit = inst.GetComponent<Battler>();
            unit.BaseParameter = playCharaData.Parameter;
            unit.Init();
            ((PlayCharacter)unit).Coins = 0;
        }
        // 視界情報の初期化
        ScreenEffects visibilityCanvas = transform.Find("ScreenEffects").GetComponent<ScreenEffects>();
        // A new PlayerVisibility is built on every call, and it runs its own Init against the
        // ScreenEffects child.
        _visibility= new PlayerVisibility(visibilityCanvas);

        _isKeyInput = true;//キーボード入力を受け付ける
    }

    // 購入したアイテムを手に入れていない時にアイテム取得
    public void GainBoughttem()
    {
        // Each purchased entry whose Stock is false is granted as a new item. The saved list is
        // then deleted even if the read failed, so each purchase is granted at most once.
        var saveData = new QuickSave();
        List<ShopItem> load;
        if (saveData.TryRead("savedata", "ShopItems", out load))
        {
            foreach (var item in load)
            {
                if (!item.Stock)
                {
                    ((PlayCharacter)unit).GainItem(Item.Create(item.ItemTag.Category, item.ItemTag.ID));
                }
            }
        }
        saveData.Delete("savedata", "ShopItems");
    }
        
    void Awake()
    {

    }
    void Update()
    {
    }
    void LateUpdate()
    {
        // カメラをプレイヤーに合わせて動かす
        if (mainCam)
        {
            // LateUpdate runs after every Update of the frame, so the camera follows the position
            // reached this frame.
            mainCam.GetComponent<CameraManager>().UpdateCamera();
        }
    }
    void OnEnable() { }
    void OnDisable() { }

    // ステータスパネルのアイテムが選択された時のイベント関数
    public void SelectItemEvent(BaseEventData eventData)
    {
        switch (_commandState)
        {
            default: break;
        }
    }

    // 入力コマンド
    public void InputCommand()
    {
        // Checks run in priority order: give-up, item slot, wait, item use, then move. The first
        // one that applies normally ends the method, so one command is issued per frame.
        if (_commandState != CommandStates.Accept) { return; }
        if(unit.CommandState == Actor.CommandStates.Accept)
        {
            // 諦める
            if (InputSystem.actions.FindAction("Player/Pose").WasPressedThisFrame())
            {
                SetCommand(Commands.Giveup);
                waitFrameEffect.SetActive(false);
                return;
            }
            // アイテム欄のアイテム選択
            if (InputSystem.actions.FindAction("Player/SelectItem").WasPerformedThisFrame())
            {
                // 現在アイテム欄を選択していて、アイテムを持っている場合はアイテムを切り替える
                if (IsSelectedItem)
                {
                    SingletonDontDestroy<SoundManager>.Instance.PlaySE("セレクト1");
                    // Cycling tries the two other slots after the current one, wrapping with % 3;
                    // SelectItemIndex 0–2 maps to Inventory[1..3]. Example: from index 2 it tries
                    // slot 0, then slot 1, and keeps the first non-empty one. If both are empty
                    // the selection stays.
                    for (int i = 1; i < 3; i++)
                    {
                        int nextIndex = (((PlayCharacter)unit).SelectItemIndex + i) % 3;
                        if (((PlayCharacter)unit).Inventory[1 + nextIndex] != null)
                        {
                            ((PlayCharacter)unit).SelectItemIndex = nextIndex;
                            break;
                        }
                    }
                }
                // アイテム欄を選択する
                else
                {
                    //持っているアイテムが使えるものか
                    if (!((PlayCharacter)unit).HasUseItem()) { return; }
                    SingletonDontDestroy<SoundManager>.Instance.PlaySE("セレクト1");
                    // 一番最初のアイテムを指定する
                    for (int index = 0; index < 3; index++)
                    {
                        // Picks the lowest non-empty slot. HasUseItem has already returned early
                        // when nothing usable is held.
                        if (((PlayCharacter)unit).Inventory[1 + index] != null)
                        {
                            ((PlayCharacter)unit).SelectItemIndex = index;
                            break;
                        }
                    }
                }
                return;
            }

            // 待機
            bool pushWait = InputSystem.actions.FindAction("Player/WaitHold").WasPerformedThisFrame();
            // Read before StartWaitAnimation can show the frame, so isWait reflects a hold begun
            // on an earlier frame. While that frame is visible, item use and move input are
            // ignored.
            bool isWait = waitFrameEffect.activeSelf;
            if (pushWait)
            {
                StartWaitAnimation(); // 待機ターン枠の表示
                unit.SetCommand(BattleCommand.Wait);
                SetCommand(Commands.Wait);
                return;
            }
            // 待機ターン枠が表示されているならば移動やアクションの入力はしない
            if (isWait) { return; }
            // アイテムの使用
            if(InputSystem.actions.FindAction("Player/UseItem").WasPressedThisFrame() && IsSelectedItem)
            {
                if (((PlayCharacter)unit).SelectItem() is UseItem == false) { return; } // 選択したアイテムが使用アイテムではないならば何もしない
                SetCommand(Commands.Item);
                unit.SetCommand(BattleCommand.Action);
                return;
            }
            // 移動
            if (InputSystem.actions.FindAction("Player/Move").IsPressed())
            {
                // 混乱状態ならばランダムに移動
                if (unit.IsConfused())
                {
                    // While confused, ConfuseAction picks the command. A Move finishes here; other
                    // results continue to the facing checks below, using the direction
                    // ConfuseAction left.
                    unit.ConfuseAction();
                    if (unit.Command == BattleCommand.Move)
                    {
                        SetCommand(Commands.Action);
                        return;
                    }
                    else if(unit.Command == BattleCommand.None)
                    {
                        SetCommand(Commands.Wait);
                    }
                }
                else // プレイヤー入力による移動・攻撃
                {
                    Vector2 input = InputSystem.actions.FindAction("Player/Move").ReadValue<Vector2>();
                    // The input vector only sets the facing. What the step does is decided from
                    // that facing below.
                    unit.SpriteDirect = Actor.GetDirection(input);
                }
                // 進行方向の確認
                unit.Action.SetAttack();
                // Facing checks in order: a target from MakeTargets beats a treasure box, a box
                // beats a statue, and a statue beats moving. So whenever a target is found, the
                // step becomes the Action command rather than a move.
                if (unit.Action.MakeTargets())
                {
                    Unit.SetCommand(BattleCommand.Action);
                    SetCommand(Commands.Action);
                }
                else if(unit.OpenTreasureBox(unit.SpriteDirect))
                {
                    Unit.SetCommand(BattleCommand.Open);
                    SetCommand(Commands.Open);
                }
                else if(unit.PrayStatue(unit.SpriteDirect))
                {
                    Unit.SetCommand(BattleCommand.Pray);
                    SetCommand(Commands.Pray);
                }
                else if (unit.ReserveMove(unit.SpriteDirect))
                {
                    Unit.SetCommand(BattleCommand.Move);
                    SetCommand(Commands.Action);
                }
                else { unit.CommandState = Actor.CommandStates.Cancel; }
                // Whether the cancel was set just above or by one of the calls, both the character
                // and this object return to Accept, so input is taken again on a later frame.
                if (unit.CommandState == Actor.CommandStates.Cancel)
                {
                    unit.CommandState = Actor.CommandStates.Accept;
                    _commandState = CommandStates.Accept;
                }
            }
        }
    }

    // 待機の入力時にワイプのアニメーションを開始する
    void StartWaitAnimation()
    {
        // ユニットの座標にワイプオブジェクトを表示
        waitFrameEffect.transform.position = new Vector3(unit.transform.position.x - 8, unit.transform.position.y + 8);
        // The frame sits at a fixed offset of -8 x and +8 y world units from the character, then
        // is shown and its Start animation played.
        waitFrameEffect.SetActive(true);
        waitFrameEffect.GetComponent<Animator>().Play("Start");

        // アニメーション終了まで待機
        StartCoroutine(new WaitUntil(() =>
        {
            // キーを離したら表示を消す
            if (InputSystem.actions.FindAction("Player/WaitHold").WasReleasedThisFrame())
            {
                // The WaitUntil predicate runs once per frame. Releasing the key hides the frame
                // and ends the coroutine, and a frame hidden elsewhere also ends it, so the
                // frame's active state marks a wait hold as ongoing.
                waitFrameEffect.SetActive(false);
                return true;
            }
            // 消えたということは終了アニメーションへ切り替わっている為、処理を抜ける
            if (!waitFrameEffect.activeSelf)
            {
                return true;
            }
            return false;
        }));
    }

}
