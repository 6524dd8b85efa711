/*
 * Creates fade overlay Images from a prefab under a Canvas and drives their Fade component. Awake
 * calls Init, which starts an empty list and binds the Canvas to the object named "Main Camera".
 * AddImage instantiates an inactive copy and tracks it; DestroyImage removes and destroys it.
 * FadeIn and FadeOut only start the Fade. The coroutine versions also wait until Fade.IsAnimation
 * turns false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenEffects : MonoBehaviour
{
    //Canvas
    [SerializeField]
    private Canvas canvas;
    
    //フェードに使用するImage
    private List<Image> _images;

    //Imageのプレハブ
    [SerializeField]
    private GameObject _fadeImagePrefab;

    //プロパティ--------------------------
    public Canvas Canvas
    {
        get { return canvas; }
        set { canvas = value; }
    }

    public List<Image> Images
    {
        get { return _images; }
        set { _images = value; }
    }

    public GameObject FadeImagePrefab
    {
        get { return _fadeImagePrefab; }
        set { _fadeImagePrefab = value; }
    }
    //-------------------------------------

    public void Awake()
    {
        Init();
    }

    public void Init()
    {
        // A later call starts a new empty list; images created earlier stay in the scene but are
        // no longer tracked.
        _images = new List<Image>();
        UpdateCanvasCamera();
    }

    /// <summary>
    /// Canvasのソートレイヤー指定
    /// </summary>
    /// <param name="sortingLayerName">ソートレイヤー名</param>
    public void SettingCanvas(string sortingLayerName)
    {
        // The name must be a sorting layer defined in the project.
        canvas.sortingLayerName = sortingLayerName;
    }

    /// <summary>
    /// キャンバスにカメラの参照を再更新する
    /// </summary>
    public void UpdateCanvasCamera()
    {
        // Needs an active GameObject named "Main Camera" with a Camera; call again after the
        // camera changes.
        canvas.worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
    }

    public Image AddImage()
    {
        // The prefab needs an Image on its root and a Fade on the same object for the fade
        // methods.
        Image fadeImageObj = Instantiate(_fadeImagePrefab, canvas.transform).GetComponent<Image>();
        // Added inactive; nothing in this class activates it.
        fadeImageObj.gameObject.SetActive(false);
        _images.Add(fadeImageObj);
    
        return fadeImageObj;
    }

    public void DestroyImage(Image image)
    {
        _images.Remove(image);
        // Destroys the GameObject created in AddImage, with its Image.
        Destroy(image.gameObject);
    }

    //コルーチンは以下の関数を使って呼び出す ------------------------↓

    /// <summary>
    /// フェードアウトのコルーチン
    /// </summary>
    /// <param name="playTime">再生時間</param>
    /// <param name="image">フェードに使用するImagecomponent</param>
    public IEnumerator FadeOutCorutine(float playTime, Image image)
    {
        FadeOut(playTime,image);
        // Yielding the inner enumerator makes Unity run it as a nested coroutine, so this returns
        // only when the fade ends.
        yield return FadeAnimationWait(image.GetComponent<Fade>());
    }
    
    /// <summary>
    /// フェードインのコルーチン
    /// </summary>
    /// <param name="playTime">再生時間</param>
    /// <param name="image">フェードに使用するImagecomponent</param>
    public IEnumerator FadeInCorutine(float playTime, Image image)
    {
        FadeIn(playTime, image);
        yield return FadeAnimationWait(image.GetComponent<Fade>());
    }

    //--------------------------------------------------------------↑

    /// <summary>
    /// フェードアウト
    /// </summary>
    /// <param name="playTime">再生時間</param>
    /// <param name="image">フェードに使用するImagecomponent</param>
    public void FadeOut(float playTime, Image image)
    {
        // The Fade must sit on the image's own GameObject.
        image.GetComponent<Fade>().FadeOut(playTime);
    }

    /// <summary>
    /// フェードイン
    /// </summary>
    /// <param name="playTime">再生時間</param>
    /// <param name="image">フェードに使用するImagecomponent</param>
    public void FadeIn(float playTime, Image image)
    {
        image.GetComponent<Fade>().FadeIn(playTime);
    }

    /// <summary>
    /// フェードを終了するまで待つ
    /// </summary>
    /// <param name="fade">フェードを含んだImageのfadeコンポーネント</param>
    private IEnumerator FadeAnimationWait(Fade fade)
    {
        //アニメーションが終わるまでループ
        yield return new WaitUntil(() => !fade.IsAnimation );
    }
}
