/*
 * A persistent fade overlay: one Image with a Fade component on its own Canvas. Awake runs the
 * singleton check, then Init, which caches the Fade and binds the Canvas to "Main Camera" and the
 * "Transition" sorting layer. UpdateSceneLoad must run again after a scene load brings a new
 * camera. FadeIn acts only while the Fade is active and FadeOut only while it is not. The
 * coroutine versions then wait until the Fade stops animating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TransitionEffects : SingletonDontDestroy<TransitionEffects>
{
    //Canvas
    [SerializeField]
    private Canvas canvas;

    //フェードに使用するImage
    [SerializeField]
    private Image image;
    private Fade _fade;
    
    //プロパティ--------------------------
    public Canvas Canvas
    {
        get { return canvas; }
        set { canvas = value; }
    }

    public Image Image
    {
        get { return image; }
        set { image = value; }
    }

    //コルーチンは以下の関数を使って呼び出す ------------------------↓

    /// <summary>
    /// フェードオブジェクトを現在のカメラの参照に更新する
    /// </summary>
    public void UpdateSceneLoad()
    {
        canvas.worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        // "Transition" must be a sorting layer defined in the project.
        canvas.sortingLayerName = "Transition";
    }

    /// <summary>
    /// 指定した再生時間分フェードインのコルーチン
    /// </summary>
    /// <param name="playTime">再生時間</param>
    public IEnumerator FadeInCoroutine(float playTime)
    {
        FadeIn(playTime);
        yield return FadeAnimationWait();
    }

    /// <summary>
    /// 指定した再生時間分フェードアウトのコルーチン
    /// </summary>
    /// <param name="playTime">再生時間</param>
    public IEnumerator FadeOutCoroutine(float playTime)
    {
        FadeOut(playTime);
        yield return FadeAnimationWait();
    }
    
    
    /// <summary>
    /// 指定した色と再生時間分フェードアウトのコルーチン
    /// </summary>
    /// <param name="playTime">再生時間</param>
    public IEnumerator FadeOutCoroutine(float playTime, Color32 color)
    {
        // The color stays on the image for later fades until changed.
        image.color = color;
        FadeOut(playTime);
        yield return FadeAnimationWait();
    }

    //--------------------------------------------------------------↑
    public void Blackout()
    {
        image.color = BlackColor;
        // Zero duration, and without the IsActive guard, so the screen is recolored and covered
        // even when it already is.
        _fade.FadeOut(0);

    }

    public void Whiteout()
    {
        image.color = WhiteColor;
        _fade.FadeOut(0);
    }

    //--------------------------------------------------------------↑
    public static readonly Color32 BlackColor = new Color32(37,51,51,255);
    public static readonly Color32 WhiteColor = new Color32(229,242,204,255);

    private void FadeIn(float playTime)
    {
        // The guards make repeated calls do nothing; FadeOutCoroutine on a covered screen then
        // only waits for any running animation.
        if (!_fade.IsActive)
            return;
        _fade.FadeIn(playTime);
    }

    private void FadeOut(float playTime)
    {
        if(_fade.IsActive)
            return;
        // Needs Init to have cached _fade first.
        _fade.FadeOut(playTime);
    }

    /// <summary>
    /// フェードを終了するまで待つ
    /// </summary>
    private IEnumerator FadeAnimationWait()
    {
        //アニメーションが終わるまでループ
        yield return new WaitUntil(() => !_fade.IsAnimation );
    }

    /// <summary>
    /// Fade初期化
    /// </summary>
    public void Init()
    {
        _fade = image.GetComponent<Fade>();
        UpdateSceneLoad();
    }
    
    //継承定義⭐----------------
    public override void Awake()
    {
        // A duplicate's destroy is deferred, so Init still runs on it before it is destroyed.
        base.Awake();
        //このスクリプトが追加されたタイミングですぐに初期化
        Init();
    }
}
