using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the Image on this object by its alpha only, so the Image's colour is kept.
/// FadeOut covers (alpha 0 to 1, the object shown) and FadeIn uncovers (alpha to 0, then hidden).
/// Update drives the fade, and FadeOut shows the object first, so it also works on an object that
/// starts inactive; a FadeIn on a hidden object has nothing to uncover and ends at once.
/// </summary>
public class Fade : MonoBehaviour
{
    // 再生時間と経過時間
    private float _playTime;
    private float _time;

    // 開始と終了のアルファ値
    private float _startAlpha;
    private float _endAlpha;

    private bool _isAnimation;
    private bool _isFadeIn;

    /// <summary>
    /// フェード中か
    /// </summary>
    public bool IsAnimation
    {
        get { return _isAnimation; }
    }

    /// <summary>
    /// 覆っているか（FadeOutの開始からFadeInの開始まで）
    /// </summary>
    public bool IsActive
    {
        get { return gameObject.activeSelf && !_isFadeIn; }
    }

    /// <summary>
    /// フェードアウト（画面を覆う）
    /// </summary>
    /// <param name="time">再生時間（秒）</param>
    public void FadeOut(float time)
    {
        _isFadeIn = false;
        gameObject.SetActive(true);
        StartFade(time, 0.0f, 1.0f);
    }

    /// <summary>
    /// フェードイン（覆いを外す）
    /// </summary>
    /// <param name="time">再生時間（秒）</param>
    public void FadeIn(float time)
    {
        if (!gameObject.activeSelf)
            time = 0.0f;
        _isFadeIn = true;
        StartFade(time, GetComponent<Image>().color.a, 0.0f);
    }

    void Update()
    {
        if (!_isAnimation)
            return;

        _time += Time.deltaTime;
        if (_time >= _playTime)
            EndFade();
        else
            SetAlpha(Mathf.Lerp(_startAlpha, _endAlpha, _time / _playTime));
    }

    private void StartFade(float time, float startAlpha, float endAlpha)
    {
        _playTime = time;
        _time = 0.0f;
        _startAlpha = startAlpha;
        _endAlpha = endAlpha;
        _isAnimation = true;
        SetAlpha(startAlpha);

        // A zero play time finishes in this call.
        if (time <= 0.0f)
            EndFade();
    }

    private void EndFade()
    {
        _isAnimation = false;
        SetAlpha(_endAlpha);

        // The uncovered image is hidden until the next FadeOut.
        if (_isFadeIn)
        {
            _isFadeIn = false;
            gameObject.SetActive(false);
        }
    }

    private void SetAlpha(float alpha)
    {
        var image = GetComponent<Image>();
        var color = image.color;
        color.a = alpha;
        image.color = color;
    }
}
