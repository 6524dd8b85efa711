/// <summary>
/// ダメージを受けられるもの（Battler）
/// </summary>
public interface IDamageable
{
    void Damage(int value);
}
