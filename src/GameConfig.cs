/*
 * Runs the settings screen in three phases. Init blocks UI input, prepares the tabs and opens the
 * first one. MainCoroutine then handles whichever phase is current. In Start it fades in, unblocks
 * input and moves to Main. After EndScene sets End, it saves the sound and key settings, fades to
 * white and returns to the select scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;

public class GameConfig : GameLoop
{
    [SerializeField]
    private ConfigTabContentsChanger _tabContentsChanger;
    public ConfigTabContentsChanger TabContentsChanger { get => _tabContentsChanger; set => _tabContentsChanger = value; }
    /// <summary>
    /// Current stage of the screen. MainCoroutine acts only on Start and End, so Main does nothing
    /// until EndScene is called.
    /// </summary>
    public enum MenuPhase
    {
        Start,
        Main,
        End
    }
    public enum TabContentsKind
    {
        /// <summary>
        /// 音量変更
        /// </summary>
        Sound,

        /// <summary>
        /// キーコンフィグ
        /// </summary>
        KeyConfig,

        /// <summary>
        /// 説明
        /// </summary>
        Explanation,
        
        /// <summary>
        /// セレクト画面へ戻る
        /// </summary>
        Back
    }

    [System.Serializable]
    public class ConfigTabContentsChanger : TabContentsChanger<Contents, TabContentsKind>
    {
    }

    private MenuPhase _phase;

    public MenuPhase Phase { get => _phase; set => _phase = value; }

    public override void Init()
    {
        base.Init();
        PrefabSceneManager<SelectSceneManager.SelectScenesKind>.instance.BlockUI();

        TabContentsChanger.Init();
        // Index 0 is Sound, the first member of TabContentsKind.
        TabContentsChanger.Select(0);

        _phase = MenuPhase.Start;
    }

    protected override IEnumerator MainCoroutine()
    {
        switch (_phase)
        {
            case MenuPhase.Start:
                //スタートの待機(場面切り替え)
                yield return new WaitForSeconds(0.25f);
                yield return TransitionEffects.Instance.FadeInCoroutine(0.1f);
                // Input stays blocked from Init until the fade-in finishes, so the tabs cannot be
                // used during the transition.
                PrefabSceneManager<SelectSceneManager.SelectScenesKind>.instance.UnBlockUI();

                _phase = MenuPhase.Main;
                break;

            case MenuPhase.End:
                //設定保存
                SaveConfigData();

                yield return new WaitForSeconds(0.1f);
                yield return TransitionEffects.Instance.FadeOutCoroutine(0.15f, TransitionEffects.WhiteColor);
                PrefabSceneManager<SelectSceneManager.SelectScenesKind>.Instance.SelectScene(SelectSceneManager.SelectScenesKind.Select);
                break;
        }
        yield return null;
    }

    public void SelectTabContentsBack()
    {
        // Jumps straight to the Back tab by its enum value, 3.
        TabContentsChanger.Select((int)TabContentsKind.Back);
    }

    public void EndScene()
    {
        _phase = MenuPhase.End;
        // Stops tab switching and blocks input, so nothing changes while the End phase saves and
        // fades out.
        TabContentsChanger.IsSelectChangeActive = false;
        

        PrefabSceneManager<SelectSceneManager.SelectScenesKind>.instance.BlockUI();
    }


    public void SaveConfigData()
    {
        string jsonText = SoundManager.Instance.SaveOverridesAsJson();

        // Sound settings are always written. Key bindings are merged into the same JSON only when
        // at least one binding is overridden.
        if (InputActionUtility.HasOverrideInputAction(UnityEngine.InputSystem.InputSystem.actions))
        {
            //キーコンフィグに変更があれば、保存
            string keyJsonText = UnityEngine.InputSystem.InputSystem.actions.SaveBindingOverridesAsJson();
            jsonText = JsonUtility.ToMerge(jsonText, keyJsonText);
        }

        JsonUtility.Save(jsonText, "config.json", "persistentDataPath");
    }
}
