/// <summary>
/// 向き。値はテンキーの配置（2=下, 4=左, 6=右, 8=上）で、MapSearcher や GameAction は
/// int の 2,4,6,8 から (Direct) で作る。セーブデータにも int で残る。
/// </summary>
public enum Direct
{
    LeftDown = 1,
    Down = 2,
    RightDown = 3,
    Left = 4,
    Right = 6,
    LeftUp = 7,
    Up = 8,
    RightUp = 9,
}
