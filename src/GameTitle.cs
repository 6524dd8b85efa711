/*
 * Title screen: shows the best score loaded by PlayRecord, fades in with the title music, and on
 * Submit fades out to white and loads SelectScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class GameTitle : GameLoop
{
    public enum TitlePhase{
        Start,
        Main,
        End,
    }

    TitlePhase _phase;

    [SerializeField] private TMPro.TextMeshProUGUI scoreTmp;
    public TMPro.TextMeshProUGUI ScoreTmp{ get{ return scoreTmp; } set{ scoreTmp = value; }}
    
    public override void Init()
    {
        QualitySettings.vSyncCount = 1; // 垂直同期をオン
        // Unity ignores targetFrameRate while vSyncCount is not zero, so with this setting the
        // display refresh sets the pace.
        Application.targetFrameRate = 60; // 60FPSで動作
        base.Init();
        //ベストスコアをローカルから更新
        PlayRecord playRecord = new PlayRecord();
        playRecord.LoadBestScore();
        // Four digits with leading zeros: a best score of 42 shows as 0042, and a score above 9999
        // shows all its digits.
        scoreTmp.text = playRecord.BestScore.ToString("0000");

        _phase = TitlePhase.Start;
       
    }
    protected override IEnumerator MainCoroutine()
    {
      switch (this._phase)
            {
                case TitlePhase.Start: yield return null; 
                    // A realtime wait, so the delay still passes if Time.timeScale is zero.
                    yield return new WaitForSecondsRealtime(0.2f); 
                    SoundManager.Instance.PlayBGM("タイトル");
                    yield return TransitionEffects.Instance.FadeInCoroutine(0.1f);
                    _phase = TitlePhase.Main; 
                    break;
                case TitlePhase.Main:
                    if (InputSystem.actions.FindAction("UI/Submit").WasPressedThisFrame()) {
                        SoundManager.Instance.PlaySE("セレクト1");
                        _phase = TitlePhase.End;
                    }
                    break;
                case TitlePhase.End:
                    yield return new WaitForSeconds(0.1f); 
                    yield return TransitionEffects.Instance.FadeOutCoroutine(0.15f,TransitionEffects.WhiteColor);
                    // Loaded synchronously while the screen is still white from the fade-out.
                    SceneManager.LoadScene("SelectScene");
                    break;
            }
            yield return null;
    }
}
