namespace Game.Data
{
    /// <summary>
    /// GameMain のフェーズ。GameEnd が既定値 0 だと新しい RestartData が終了扱いになるので 1 から。
    /// セーブデータに int で残る。
    /// </summary>
    public enum GamePhases
    {
        OpeningRoll = 1,
        FloorStart,
        TurnStart,
        Main,
        Event,
        Battle,
        TurnEnd,
        FloorEnd,
        GameEnd,
    }

    /// <summary>
    /// バトラーのコマンド。None はまだ選んでいない状態（既定値）。
    /// </summary>
    public enum BattleCommand
    {
        None,
        Move,
        Wait,
        Action,
        Open,
        Pray,
    }

    /// <summary>
    /// アクションの種類（攻撃、スキル、アイテム使用、弾）
    /// </summary>
    public enum ActionType
    {
        Attack,
        Skill,
        Item,
        Bullet,
    }

    /// <summary>
    /// アクターの種類。既定の表示順と通行可否を決める。
    /// </summary>
    public enum ActorType
    {
        PlayCharacter,
        Enemy,
        Stairs,
        Switch,
        TreasureBox,
        Statue,
        Trap,
        DropItem,
    }

    /// <summary>
    /// マップに置くオブジェクトの種類。名前はプレハブのコンポーネントのクラス名と同じで、
    /// GameObjectManager.CreateClone が ToString() で GetComponent する。
    /// </summary>
    public enum GameObjectType
    {
        Stairs,
        Switch,
        TreasureBox,
        Trap,
        Statue,
        DropItem,
    }
}
