/// <summary>
/// 回復できるもの（Battler）
/// </summary>
public interface IRecoveryable
{
    void Recovery(int value);
}
