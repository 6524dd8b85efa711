/*
 * A singleton component that owns a PrefabSceneChanger through a nested serializable subclass
 * edited in the Inspector. Start gives the changer this Canvas and calls Init, which instantiates
 * the first registered scene. SelectScene forwards an enum choice to the changer. BlockUI and
 * UnBlockUI toggle the CanvasGroup's interactability and raycast blocking together.
 */
using System;
using UnityEngine;

/// <summary>
/// プレハブシーンの変更コンポーネント。
/// Unityの標準機能のSceneの仕組みは採用せず、プレハブの差し替えで同じキャンバス上で
/// 情報共有をスムーズに行う。
/// </summary>
/// <typeparam name="TKind">シーンの種類を定義したEnum値</typeparam>
public class PrefabSceneManager<TKind> : Singleton<PrefabSceneManager<TKind>> where TKind : Enum
{
    /// <summary>
    /// プレハブ単位でシーンを変更したい場合はこちらを使用
    /// インスペクター権であらかじめプレハブを登録しておく必要あり
    /// </summary>
    [Serializable]
    public class PrefabSelectSceneManager : PrefabSceneChanger<TKind>
    {
        
    }

    
    [SerializeField]
    private PrefabSelectSceneManager _prefabSceneChanger;

    //描画するCanvas
    [SerializeField]
    private Canvas canvas;

    //ブロックするUIのCanvasGroup
    [SerializeField]
    private CanvasGroup canvasGroup;

    //プロパティ--------------------------
    public PrefabSelectSceneManager PrefabSceneChanger
    {
        get { return _prefabSceneChanger; }
        set { _prefabSceneChanger = value; }
    }

    public Canvas Canvas
    {
        get { return canvas; }
        set { canvas = value; }
    }

    public CanvasGroup CanvasGroup
    {
        get { return canvasGroup; }
        set { canvasGroup = value; }
    }
    //-------------------------------------

    public virtual void Start()
    {
        // The Canvas is set first because Init instantiates the first prefab under it.
        _prefabSceneChanger.Canvas = canvas;
        _prefabSceneChanger.Init();
    }

    private void Update()
    {
    }
    
    /// <summary>
    /// シーンの変更
    /// </summary>
    public void SelectScene(TKind kind)
    {
        _prefabSceneChanger.Select(kind);
    }

    public void BlockUI()
    {
        canvasGroup.interactable = false;
        // With blocksRaycasts off, pointer events pass through this group's elements instead of
        // hitting them.
        canvasGroup.blocksRaycasts = false;
    }

    public void UnBlockUI()
    {
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }
}
