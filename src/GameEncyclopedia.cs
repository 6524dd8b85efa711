/*
 * Runs the encyclopedia screen with the same phase sequence as the settings screen. Init blocks
 * input, fills each tab's view and opens the first tab. In Start, MainCoroutine fades in and
 * unblocks input. After EndScene, it fades to white and returns to the select scene. Unlike the
 * settings screen, nothing is saved on exit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

public class GameEncyclopedia : GameLoop
{
    public enum Phase
    {
        Start,
        Main,
        End
    }
    private Phase _phase;

    public enum TabContentsKind
    {
        /// <summary>
        /// 武器
        /// </summary>
        Weapon,

        /// <summary>
        /// アイテム
        /// </summary>
        Item,

        /// <summary>
        /// 敵
        /// </summary>
        Enemy
    }

    [SerializeField]
    private ConfigTabContentsChanger _tabContentsChanger;
    [System.Serializable]
    public class ConfigTabContentsChanger : TabContentsChanger<EncyclopediaContents, TabContentsKind>
    {
    }

    public ConfigTabContentsChanger TabContentsChanger { get => _tabContentsChanger; set => _tabContentsChanger = value; }

    public override void Init()
    {
        base.Init();
        PrefabSceneManager<SelectSceneManager.SelectScenesKind>.instance.BlockUI();

        // Each view is given its tab's kind before the changer is initialised and a tab is
        // selected, so the Weapon, Item or Enemy entries are in place when first shown.
        foreach (var content in TabContentsChanger.Contents)
        {
            content.View.SetContentsItem(content.Kind);
        }

        TabContentsChanger.Init();
        TabContentsChanger.Select(0);

        _phase = Phase.Start;
    }

    protected override IEnumerator MainCoroutine()
    {
        switch (_phase)
        {
            case Phase.Start:
                //スタートの待機(場面切り替え)
                yield return new WaitForSeconds(0.3f);
                yield return TransitionEffects.Instance.FadeInCoroutine(0.1f);
                PrefabSceneManager<SelectSceneManager.SelectScenesKind>.instance.UnBlockUI();

                _phase = Phase.Main;
                break;

            case Phase.End:
                yield return new WaitForSeconds(0.1f);
                yield return TransitionEffects.Instance.FadeOutCoroutine(0.15f, TransitionEffects.WhiteColor);
                PrefabSceneManager<SelectSceneManager.SelectScenesKind>.Instance.SelectScene(SelectSceneManager.SelectScenesKind.Select);
                break;
        }
        yield return null;
    }

    public void EndScene()
    {
        // Ending is accepted only in Main, so a request during the opening fade, or a repeated
        // call after End, is ignored.
        if (_phase == Phase.Main)
        {
            _phase = Phase.End;
            TabContentsChanger.IsSelectChangeActive = false;

            PrefabSceneManager<SelectSceneManager.SelectScenesKind>.instance.BlockUI();
        }
    }
}
