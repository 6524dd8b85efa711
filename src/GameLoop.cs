using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

/// <summary>
/// Base of the scene controllers. Start calls Init once, after every Awake of the scene, then
/// MainCoroutine runs pass after pass for the component's life; each pass handles the current phase
/// once and the next pass starts when it ends.
/// </summary>
public class GameLoop : Singleton<GameLoop>
{
    /// <summary>
    /// 初期化
    /// </summary>
    public virtual void Init()
    {
        // The kept transition canvas still refers to the previous scene's camera.
        TransitionEffects.Instance.UpdateSceneLoad();

        // 設定画面で保存した設定の読み込み（GameConfig.SaveConfigDataが書く）
        var json = JsonUtility.Load("config.json");
        if (json != "")
        {
            SoundManager.Instance.LoadOverrideData(json);
            InputActionUtility.LoadOverrideInputAction(InputSystem.actions, "config.json");
        }

        // UIのナビゲーション音（EventSystemに付いている場合）
        if (EventSystem.current && EventSystem.current.TryGetComponent(out UINavigationSoundController navigationSound))
            navigationSound.RegisterNavigateAction(InputSystem.actions.FindAction("UI/Navigate"));
    }

    /// <summary>
    /// メインループの1回分
    /// </summary>
    protected virtual IEnumerator MainCoroutine()
    {
        yield break;
    }

    void Start()
    {
        Init();
        StartCoroutine(LoopCoroutine());
    }

    private IEnumerator LoopCoroutine()
    {
        while (true)
        {
            int frame = Time.frameCount;
            yield return MainCoroutine();
            // A pass that took no frame waits for the next one, so it does not run twice in a frame.
            if (frame == Time.frameCount)
                yield return null;
        }
    }
}
