/// <summary>
/// ボタンの Animator ステート名。nameof で "FadeIn"/"FadeOut" として使う。
/// </summary>
public enum Estate
{
    FadeIn,
    FadeOut,
}
